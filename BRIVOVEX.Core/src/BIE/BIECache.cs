/*
 * Holds static state shared across the whole process: a schema DataSet, a list of gallery items
 * for custom steps and a reference DataSet, all reset through ClearCache.
 */
using System.Collections.Generic;

namespace BRIVOVEX.Core.BIE
{
    //*************************************************
    //Start of settings that can be imported via an imported cache list
    //*************************************************
    public static class BIECache
    {
        /// <summary>
        /// Drops the schema but empties the step list in place, so anyone holding that list sees it
        /// cleared; reference data is left as it is.
        /// </summary>
        public static void ClearCache()
        {
            BIESchema = null;
            if (_customSteps != null)
                _customSteps.Clear();
        }

        public static System.Data.DataSet BIESchema { get; set; }

        public static List<Telerik.Windows.Controls.Diagrams.Extensions.GalleryItem> CustomSteps
        {
            get
            {
                // Created on first read, and again after null is assigned, so callers always get a
                // list.
                if (_customSteps == null)
                    _customSteps = new List<Telerik.Windows.Controls.Diagrams.Extensions.GalleryItem>();
                return _customSteps;
            }
            set
            {
                _customSteps = value;
            }
        }
        private static List<Telerik.Windows.Controls.Diagrams.Extensions.GalleryItem> _customSteps = null;


        public static System.Data.DataSet ReferenceData
        {
            get
            {
                if (_referenceData == null)
                    _referenceData = new System.Data.DataSet();
                return _referenceData;
            }
            set
            {
                _referenceData = value;
            }
        }
        private static System.Data.DataSet _referenceData = null;
    }
}
