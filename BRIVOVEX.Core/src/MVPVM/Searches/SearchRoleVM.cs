/*
 * Represents one role key row in an EditSearchVM, keeping the key, its numeric ID and a link to
 * the owning view model. Deleting goes through the parent's DeleteRoleKeyRow with this row, so the
 * parent decides how the row is removed.
 */
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;

namespace BRIVOVEX.Core.MVPVM.Searches
{
    public class SearchRoleVM : ViewModelBase
    {
        long _roleKeyID;
        string _roleKey;
        EditSearchVM _parentVM;

        /// <summary>
        /// RoleKeyID is not set here and stays 0 until assigned.
        /// </summary>
        public SearchRoleVM(string roleKey, EditSearchVM parentVM)
        {
            _roleKey = roleKey;
            _parentVM = parentVM;
        }
        public long RoleKeyID { get { return _roleKeyID; } set { _roleKeyID = value; } }
        public string RoleKey
        {
            get { return _roleKey; }
            set
            {
                _roleKey = value;
                RaisePropertyChanged(() => RoleKey);
            }
        }
        public EditSearchVM ParentVM { get { return _parentVM; } set { _parentVM = value; } }
        RelayCommand _deleteRoleCommand;

        /// <summary>
        /// The command is created on first read and the same instance is returned afterwards, so
        /// every binding shares one command.
        /// </summary>
        public RelayCommand DeleteRoleKeyCommand
        {
            get
            {
                if (_deleteRoleCommand == null)
                {
                    _deleteRoleCommand = new RelayCommand(DeleteRoleKey);
                    return _deleteRoleCommand;
                }
                else
                    return _deleteRoleCommand;
            }
        }
        public void DeleteRoleKey()
        {
            _parentVM.DeleteRoleKeyRow(this);
        }
    }
}
