/*
 * View model for a list of validation entries with one selected entry. The collection is created
 * once in the constructor and its setter is private, so consumers change its items rather than
 * replacing it, and bound lists update through ObservableCollection notifications.
 */
using System.Collections.ObjectModel;
using GalaSoft.MvvmLight;

namespace BRIVOVEX.Core.MVPVM.ViewModels
{
    public class ValidationControlVM : ViewModelBase
    {
        private ValidationVM _selectedItem;
        private ObservableCollection<ValidationVM> _validations;

        public ValidationControlVM()
        {
            Validations = new ObservableCollection<ValidationVM>();
        }

        public ObservableCollection<ValidationVM> Validations
        {
            get
            {
                return _validations;
            }
            private set
            {
                _validations = value;
                RaisePropertyChanged(() => Validations);
            }
        }

        public ValidationVM SelectedItem
        {
            get
            {
                return _selectedItem;
            }
            set
            {
                // PropertyChanged is raised on every set, even when the value is unchanged.
                _selectedItem = value;
                RaisePropertyChanged(() => SelectedItem);
            }
        }
    }
}
