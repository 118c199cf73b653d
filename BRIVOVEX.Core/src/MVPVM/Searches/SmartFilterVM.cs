using BRIVOVEX.Core.AdhocReport;
using GalaSoft.MvvmLight;

namespace BRIVOVEX.Core.MVPVM.Searches
{
    /// <summary>
    /// One smart filter of a search template, over its template row.
    /// </summary>
    public class SmartFilterVM : ViewModelBase
    {
        private dsdAdhocReportTemplate.AdhocReportTemplateSmartFilterRow _row;

        public SmartFilterVM(dsdAdhocReportTemplate.AdhocReportTemplateSmartFilterRow row)
        {
            _row = row;
        }

        public string InternalDescription
        {
            get { return _row.InternalDescription; }
        }

        /// <summary>
        /// Takes the filter out of its template; the template's next save removes it on the server.
        /// </summary>
        public void DeleteSearchFilter()
        {
            _row.Delete();
        }
    }
}
