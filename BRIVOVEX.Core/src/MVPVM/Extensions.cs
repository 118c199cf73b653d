/*
 * Helpers for WPF visual trees: a generic upward search for the nearest ancestor of a given type,
 * and an attached Command/CommandParameter pair that runs an ICommand when a control is
 * double-clicked inside a Telerik GridViewRow. Setting the attached Command on a Control hooks its
 * MouseDoubleClick event. The handler then reads both attached values from the sender at click
 * time, so a parameter changed later takes effect on the next double-click.
 */
using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

using Telerik.Windows.Controls;
using Telerik.Windows.Controls.GridView;
using System.Windows.Media;

namespace BRIVOVEX.Core.MVPVM
{
    /// <summary>
    /// A bag of extenstions for DataGridRow visualTree serach.
    /// </summary>
    public static class Extensions
    {
        /// <summary>
        /// Walks up with VisualTreeHelper.GetParent starting from the child's parent, so the child
        /// itself is never returned even if it is a T; returns null when the root is reached
        /// without a match.
        /// </summary>
        public static T FindParent<T>(this DependencyObject child) where T : DependencyObject
        {
            //get parent item
            DependencyObject parentObject = VisualTreeHelper.GetParent(child);

            //we've reached the end of the tree
            if (parentObject == null) return null;

            //check if the parent matches the type we're looking for
            T parent = parentObject as T;
            if (parent != null)
            {
                return parent;
            }
            else
            {
                //use recursion to proceed with next level
                return FindParent<T>(parentObject);
            }
        } 
    }

    public static class GridMouseDoubleClick
    {
        /// <summary>
        /// Registering with CommandChanged means that assigning this attached value is what
        /// subscribes or unsubscribes the double-click handler.
        /// </summary>
        public static DependencyProperty CommandProperty = DependencyProperty.RegisterAttached("Command", typeof(ICommand), typeof(GridMouseDoubleClick), new UIPropertyMetadata(new PropertyChangedCallback(CommandChanged)));
        public static DependencyProperty CommandParameterProperty = DependencyProperty.RegisterAttached("CommandParameter", typeof(object), typeof(GridMouseDoubleClick), new UIPropertyMetadata(null));

        public static void SetCommand(DependencyObject target, ICommand value)
        {
            target.SetValue(CommandProperty, value);
        }

        public static void SetCommandParameter(DependencyObject target, Object value)
        {
            target.SetValue(CommandParameterProperty, value);
        }

        public static object GetCommandParameter(DependencyObject target)
        {
            return target.GetValue(CommandParameterProperty);
        }

        private static void CommandChanged(DependencyObject target, DependencyPropertyChangedEventArgs e)
        {
            Control control = target as Control;
            if (control != null)
            {
                // Only the null-to-command and command-to-null transitions touch the event.
                // Replacing one command with another keeps the single subscription, and the
                // handler picks up the new value. Targets that are not a Control are ignored.
                if (e.NewValue != null && e.OldValue == null)
                {
                    control.MouseDoubleClick += OnMouseDoubleClick;
                }
                else if (e.NewValue == null && e.OldValue != null)
                {
                    control.MouseDoubleClick -= OnMouseDoubleClick;
                }
            }
        }

        private static void OnMouseDoubleClick(object sender, RoutedEventArgs e)
        {
            var frameworkElement = e.OriginalSource as FrameworkElement;
            // Double-clicks on headers or empty grid space do nothing: the command runs only when
            // the clicked element sits inside a GridViewRow, as found by Telerik's ParentOfType.
            if (frameworkElement.ParentOfType<GridViewRow>() != null)
            {
                Control control = sender as Control;
                ICommand command = (ICommand)control.GetValue(CommandProperty);
                object commandParameter = control.GetValue(CommandParameterProperty);

                // CanExecute is checked with the same parameter that Execute then receives.
                if (command.CanExecute(commandParameter))
                {
                    command.Execute(commandParameter);
                }
            }
        }
    }
}
