using BRIVOVEX.Core.AdhocReport;
using BRIVOVEX.Core.Utility;
using GalaSoft.MvvmLight;

namespace BRIVOVEX.Core.MVPVM.Searches
{
    /// <summary>
    /// Hands out the search screens' view models: one grid search shared by every view (its
    /// templates come from the ad hoc report service, or from the design-time service in a
    /// designer), and a new tree node or grid tab on every read.
    /// </summary>
    public static class ViewModelLocator
    {
        private static GridSearchViewModel _gridSearch;

        public static GridSearchViewModel GridSearch
        {
            get
            {
                if (_gridSearch == null)
                {
                    IAdhocReport service = ViewModelBase.IsInDesignModeStatic ? new AdhocReportDesignService() : WCF.Create<IAdhocReport>();
                    _gridSearch = new GridSearchViewModel(service);
                }
                return _gridSearch;
            }
        }

        public static TreeViewVM TreeView
        {
            get { return new TreeViewVM(); }
        }

        public static GridTabVM GridTab
        {
            get { return new GridTabVM(); }
        }
    }
}
