/*
 * Handles right-clicks and edit-search messages for a tree of search groups. A static class
 * handler catches mouse-down on every RadTreeViewItem in the application: a right-click expands a
 * parent node or selects a leaf, then marks the event handled. When the control's DataContext
 * moves from one GroupVM to another, it drops its message registrations tokened by the old group's
 * menu items and registers for the new group's. A NotificationMessage<EditSearchVM> sent with one
 * of those menu items as token reaches ProcessNotificationMessage, which opens an EditSearch
 * dialog or asks before deleting.
 */
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Animation;
using Telerik.Windows.Controls;
using GalaSoft.MvvmLight.Messaging;

namespace BRIVOVEX.Core.MVPVM.Searches
{
    /// <summary>
    /// Interaction logic for GroupTreeView.xaml
    /// </summary>
    public partial class GroupTreeView : UserControl
    {
        public GroupTreeView()
        {
            InitializeComponent();



        }
        /// <summary>
        /// Runs once for the type, so the handler is registered only once however many controls are
        /// created; with handledEventsToo false it skips mouse-downs already marked handled.
        /// </summary>
        static GroupTreeView()
        {
            EventManager.RegisterClassHandler(typeof(RadTreeViewItem), Mouse.MouseDownEvent,  
                    new MouseButtonEventHandler(OnTreeViewItemMouseDown), false);

        }
        /// <summary>
        /// Applies to tree items anywhere in the application, not only inside this control, and
        /// expects each item's DataContext to be a TreeViewVM.
        /// </summary>
        public static void OnTreeViewItemMouseDown(object sender, MouseButtonEventArgs e)
        {
            if (!(sender is RadTreeViewItem))
                return;

            RadTreeViewItem item = sender as RadTreeViewItem;

            TreeViewVM vm = (TreeViewVM)item.DataContext;

            // Only right clicks are acted on; left and middle clicks pass through untouched.
            if (e.RightButton == System.Windows.Input.MouseButtonState.Pressed)
            {
                if (vm.IsParent)
                    item.IsExpanded = true;
                else
                    item.IsSelected = true;
                // Marking the event handled stops later handlers that ignore handled events from
                // reacting to the same right-click.
                e.Handled = true;
            }
        }

        /// <summary>
        /// Registrations use each menu item as token, so this control only hears messages sent for
        /// its current group's menu items; unregistering the old set first keeps a previous group's
        /// messages from still opening dialogs here.
        /// </summary>
        private void UserControl_DataContextChanged(object sender, System.Windows.DependencyPropertyChangedEventArgs e)
        {
            if (e.OldValue != null)
            {
                //Remove the registrations for the menu items of the previous group
                foreach (MenuItemVM reportVM in (e.OldValue as GroupVM).MenuItems)
                    Messenger.Default.Unregister<GalaSoft.MvvmLight.Messaging.NotificationMessage<EditSearchVM>>(this, reportVM);
            }
            if (e.NewValue != null)
            {
                //Register to search notification messages of the new group's menu items
                foreach (MenuItemVM reportVM in (e.NewValue as GroupVM).MenuItems)
                    Messenger.Default.Register<GalaSoft.MvvmLight.Messaging.NotificationMessage<EditSearchVM>>(this, reportVM, (n) => ProcessNotificationMessage(n.Notification, n.Content));
            }
        }

        /// <summary>
        /// The notification string picks the action; any string other than the four cases does
        /// nothing.
        /// </summary>
        private void ProcessNotificationMessage(string notification, EditSearchVM vm)
        {
            EditSearch editSearch = new EditSearch();
            GroupVM parentVM = (GroupVM)DataContext;
            // Looks up the report's display name by matching AdhocReportName in the current
            // group's menu items; with no match reportName is null and concatenation treats it as
            // empty, e.g. "New  Search".
            string reportName = parentVM.MenuItems.Where(x => x.AdhocReportName == vm.AdhocReportName).Select(y => y.Header).FirstOrDefault();
            string caption = "";

            switch (notification)
            {
                case "CreateSearch":
                    // Example: a menu item with Header "Customers" gives the caption "New
                    // Customers Search".
                    caption = "New " + reportName + " Search";
                    editSearch.DataContext = vm;
                    editSearch.Title = caption;
                    editSearch.WindowStartupLocation = WindowStartupLocation.CenterScreen;
                    // ShowDialog blocks until the window closes, so one message finishes before
                    // the next is handled.
                    editSearch.ShowDialog();

                    break;
                case "CopySearch":
                    // Uses OrigAdhocTemplateName, the template being copied, e.g. "Copy
                    // Customers/Open Orders Search".
                    caption = "Copy " + reportName + "/" + vm.OrigAdhocTemplateName + " Search";
                    editSearch.DataContext = vm;
                    editSearch.Title = caption;
                    editSearch.WindowStartupLocation = WindowStartupLocation.CenterScreen;
                    editSearch.ShowDialog();

                    break;
                case "EditSearch":
                    caption = "Edit " + reportName + "/" + vm.AdhocTemplateName + " Search";
                    editSearch.DataContext = vm;
                    editSearch.Title = caption;
                    editSearch.WindowStartupLocation = WindowStartupLocation.CenterScreen;
                    editSearch.ShowDialog();

                    break;
                case "DeleteSearch":
                    MessageBoxResult result = MessageBox.Show(string.Format("Are you sure you want to delete the '{0}' Search? ", vm.AdhocTemplateName),
                                                              string.Format("Delete '{0}' Search?", vm.AdhocTemplateName),
                                                              MessageBoxButton.OKCancel,
                                                              MessageBoxImage.Question);

                    // Only OK deletes; Cancel or closing the box leaves the template alone.
                    if (result == MessageBoxResult.OK)
                        vm.TreeVM.DeleteSearchTemplate();

                    break;
            }//switch

        }
    }
}
