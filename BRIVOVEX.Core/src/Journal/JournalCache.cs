/*
 * Loads the journal reference data from the IJournal service on first access, keeps that one
 * instance in a static field, and gives every caller a DataSet copy, so changes made to a returned
 * set do not reach the cached original.
 */
using Telerik.Windows.Documents.FormatProviders.Rtf;
//Core
using BRIVOVEX.Core;
using BRIVOVEX.Core.DataManager;
using BRIVOVEX.Core.Utility;
using BRIVOVEX.Core.Journal;
//WPF
using Telerik.Windows.Controls.Diagrams;
using System.Windows.Controls.Primitives;
using Telerik.Windows.Controls.GridView;

namespace BRIVOVEX.Core.Journal
{
    public static class JournalCache
    {
        private static dsdJournalReference _ref = null;
        public static dsdJournalReference ReferenceData
        {
            get
            {
                // There is no lock and no reset, so the first loaded set is reused for the rest of
                // the process.
                if (_ref == null)
                {
                    IJournal client = WCF.Create<IJournal>();
                    _ref = client.LoadJournalReferenceData(Cache.SessionToken);
                }
                return (dsdJournalReference)_ref.Copy();
            }
        }
    }
}
