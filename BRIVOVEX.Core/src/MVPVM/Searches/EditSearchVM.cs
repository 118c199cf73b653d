using System.Collections.ObjectModel;
using GalaSoft.MvvmLight;

namespace BRIVOVEX.Core.MVPVM.Searches
{
    /// <summary>
    /// The search being created, copied, edited or deleted in the EditSearch dialog: its report, its
    /// template name (and the name it was copied from), its tree node and its role rows.
    /// </summary>
    public class EditSearchVM : ViewModelBase
    {
        private ObservableCollection<SearchRoleVM> _roles = new ObservableCollection<SearchRoleVM>();

        public string AdhocReportName { get; set; }
        public string AdhocTemplateName { get; set; }
        public string OrigAdhocTemplateName { get; set; }
        public TreeViewVM TreeVM { get; set; }

        public ObservableCollection<SearchRoleVM> Roles
        {
            get { return _roles; }
        }

        public void DeleteRoleKeyRow(SearchRoleVM role)
        {
            _roles.Remove(role);
        }
    }
}
