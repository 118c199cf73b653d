/*
 * Dialog window driven by MVVM Light messages. The constructor registers for string notifications
 * carrying a SmartFilterVM, and for disposal messages; Cleanup removes both registrations and runs
 * when the disposing view model is this window's DataContext. The notification registration has no
 * token, so every open instance receives every such message. Each notification either closes the
 * window, opens a modal filter editor, asks before deleting a filter, or applies the advanced
 * filter control; other strings are ignored.
 */
using DevExpress.Xpf.Editors.Filtering;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;

using System.Windows;
using Telerik.Windows.Controls;
using System.Windows.Controls;
using Telerik.Windows.Controls.GridView;

using BRIVOVEX.Core.MVPVM.ViewModels;
using BRIVOVEX.Core.Utility;
using Telerik.Windows.Controls.GridView;

namespace BRIVOVEX.Core.MVPVM.Searches
{
    /// <summary>
    /// Interaction logic for EditSearch.xaml
    /// </summary>
    public partial class EditSearch: Window, GalaSoft.MvvmLight.ICleanup
    {
        public EditSearch()
        {
            InitializeComponent();

            Messenger.Default.Register<GalaSoft.MvvmLight.Messaging.NotificationMessage<SmartFilterVM>>(this, s => NotificationMessageReceived(s.Notification, s.Content));
            Messenger.Default.Register<ViewModelDisposingMessage>(this, m =>
            {
                // Only the disposal of this window's own view model removes the registrations.
                if (m.SenderViewModel == this.DataContext)
                    Cleanup();
            });
        }


        public void Cleanup()
        {
            Messenger.Default.Unregister<GalaSoft.MvvmLight.Messaging.NotificationMessage<SmartFilterVM>>(this);
            Messenger.Default.Unregister<ViewModelDisposingMessage>(this);
        }

        private void NotificationMessageReceived(string notification, SmartFilterVM vm)
        {
            EditSmartFilter win;
            switch (notification)
            {
                case "CloseWindow":
                    this.Close();
                    break;
                case "ShowAddFilter":
                    // Adding and editing both open the same editor on the sent view model.
                    win = new EditSmartFilter { DataContext = vm };
                    win.WindowStartupLocation = WindowStartupLocation.CenterScreen;
                    // ShowDialog blocks until the editor closes, so this handler returns only
                    // after that.
                    win.ShowDialog();
                    break;
                case "ShowEditFilter":
                    win = new EditSmartFilter { DataContext = vm };
                    win.WindowStartupLocation = WindowStartupLocation.CenterScreen;
                    win.ShowDialog();
                    break;
                case "ShowDeleteFilter":
                    var msgResult = MessageBox.Show($"Are you sure you want to delete the '{vm.InternalDescription}' Filter? ", $"Delete '{vm.InternalDescription}' Filter?", MessageBoxButton.OKCancel, MessageBoxImage.Question);
                    // The filter is deleted only on OK; Cancel or closing the box leaves it
                    // unchanged.
                    if (msgResult == MessageBoxResult.OK)
                        vm.DeleteSearchFilter();
                    break;
                case "ApplyAdvancedFilters":
                    // Searches this window's visual tree for the filter control to apply.
                    var filterControl = UIHelper.FindVisualChild<FilterControl>(this);
                    filterControl.ApplyFilter();
                    break;
            }
            
        }

        private void TabSearch_Loaded(object sender, RoutedEventArgs e)
        {
        }
    }
}
