/*
 * Modal window that shows validation rows through an embedded validation control. A static check
 * opens it only when the data has errors. The mouse override cursor in effect at construction is
 * saved, cleared while the window is shown and restored on closing.
 */
using System.Windows;
using System.Windows.Input;
using System.ComponentModel;
using BRIVOVEX.Core.Manager;
using Telerik.Windows.Controls;

namespace BRIVOVEX.Core.DataManager
{
    /// <summary>
    /// Interaction logic for ValidationDialog.xaml
    /// </summary>
    public partial class ValidationDialog : Window
    {
        #region Variables

        private Cursor _origMouseOverrideCursor = null;

        #endregion

        #region Constructor

        public ValidationDialog()
        {
            InitializeComponent();
            _origMouseOverrideCursor = Mouse.OverrideCursor;
        }

        #endregion

        #region Control Events

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            Mouse.OverrideCursor = null;
        }

        private void Window_Closing(object sender, CancelEventArgs e)
        {
            // Makes the result false rather than null when the window is closed without one, for
            // example through the title bar.
            if (DialogResult == null)
                DialogResult = false;
            Mouse.OverrideCursor = _origMouseOverrideCursor;
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Returns true when there is nothing to check or there are no errors. Otherwise it shows
        /// the dialog modally and returns false once the user closes it, whichever way it was
        /// closed.
        /// </summary>
        public static bool CheckValidations(dsdValidation validationData)
        {
            if (validationData == null)
                return true;
            if (validationData.HasValidationErrors())
            {
                ValidationDialog dlg = new ValidationDialog();
                dlg.SetValidationData(validationData);
                dlg.ShowDialog();
                return false;
            }
            else
            {
                ////No Errors
                return true;
            }
        }

        public void SetValidationData(dsdValidation validationData)
        {
            ctlValidations.SetValidationData(validationData);
        }

        #endregion

        #region Events

        private void cmdCancel_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
            Close();
        }

        #endregion
    }
}
