/*
 * View model over one ValidationM: Text, Tooltip and IconKey read and write straight through to
 * the model, so the model keeps the state and each setter raises PropertyChanged even when the
 * value is unchanged.
 */
using BRIVOVEX.Core.MVPVM.Models;
using GalaSoft.MvvmLight;

namespace BRIVOVEX.Core.MVPVM.ViewModels
{
    public class ValidationVM : ViewModelBase
    {
        private ValidationM _validationM;

        /// <summary>
        /// validationM must not be null, since every property accesses it without a check.
        /// </summary>
        public ValidationVM(ValidationM validationM)
        {
            _validationM = validationM;
        }

        public string Text
        {
            get
            {
                return _validationM.Text;
            }
            set
            {
                _validationM.Text = value;
                RaisePropertyChanged(() => Text);
            }
        }

        public string Tooltip
        {
            get
            {
                return _validationM.Tooltip;
            }
            set
            {
                _validationM.Tooltip = value;
                RaisePropertyChanged(() => Tooltip);
            }
        }

        public string IconKey
        {
            get
            {
                return _validationM.IconKey;
            }
            set
            {
                _validationM.IconKey = value;
                RaisePropertyChanged(() => IconKey);
            }
        }
    }
}
