/*
 * Keeps a RadGridView's SortDescriptors in step with a notifying collection bound through the
 * attached SortDescriptors property. Setting the property on a grid creates a behavior instance
 * that copies the bound collection into the grid, then listens to CollectionChanged on both sides,
 * and a change on either side replaces the other side's contents wholesale. Each handler
 * unsubscribes before copying and resubscribes after, so the Clear and Add notifications raised by
 * the copy don't bounce back. Unload drops both subscriptions, and Loaded re-copies from the bound
 * collection before restoring them.
 */
using System.Collections;
using System.Collections.Generic;
using System.Windows;
using System.Collections.Specialized;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.GridView;

namespace BRIVOVEX.Core.MVPVM.Searches.Utilities
{
    public class SortDescriptorsBindingBehavior
    {
        #region SortDescriptorsProperty
        /// <summary>
        /// The change callback is what wires everything up.
        /// </summary>
        public static readonly DependencyProperty SortDescriptorsProperty =
            DependencyProperty.RegisterAttached(
                "SortDescriptors",
                typeof(INotifyCollectionChanged),
                typeof(SortDescriptorsBindingBehavior),
                new PropertyMetadata(OnSortDescriptorsPropertyChanged)
            );

        public static void SetSortDescriptors(DependencyObject dependencyObject, INotifyCollectionChanged columns)
        {
            dependencyObject.SetValue(SortDescriptorsProperty, columns);
        }

        public static INotifyCollectionChanged GetSortDescriptors(DependencyObject dependencyObject)
        {
            return (INotifyCollectionChanged)dependencyObject.GetValue(SortDescriptorsProperty);
        }

        private static void OnSortDescriptorsPropertyChanged(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs e)
        {
            var grid = dependencyObject as RadGridView;
            var value = e.NewValue as INotifyCollectionChanged;

            // A target that is not a RadGridView, or a value that does not implement
            // INotifyCollectionChanged, is ignored.
            if (grid != null && value != null)
            {
                var behavior = new SortDescriptorsBindingBehavior(grid, value);

                behavior.Attach();
            }
        }

        #endregion
        private readonly RadGridView _grid = null;
        private readonly INotifyCollectionChanged _sortDescriptors = null;

        public SortDescriptorsBindingBehavior(RadGridView grid, INotifyCollectionChanged sortDescriptors)
        {
            _grid = grid;
            _sortDescriptors = sortDescriptors;
        }
        private void Attach()
        {
            if (_grid != null && _sortDescriptors != null)
            {
                _grid.Unloaded += new RoutedEventHandler(OnGridUnloaded);
                _grid.Loaded += new RoutedEventHandler(OnGridLoaded);
                // The bound collection must also implement IList; otherwise the cast gives null
                // and Transfer copies nothing.
                Transfer(GetSortDescriptors(_grid) as IList, _grid.SortDescriptors);
                // Removing before adding keeps this instance from holding the same handler twice.
                _sortDescriptors.CollectionChanged -= new NotifyCollectionChangedEventHandler(ContextSortDescriptors_CollectionChanged);
                _sortDescriptors.CollectionChanged += new NotifyCollectionChangedEventHandler(ContextSortDescriptors_CollectionChanged);
                (_grid.SortDescriptors as INotifyCollectionChanged).CollectionChanged -= GridSortDescriptors_CollectionChanged;
                (_grid.SortDescriptors as INotifyCollectionChanged).CollectionChanged += GridSortDescriptors_CollectionChanged;
            }
        }
        private void OnGridUnloaded(object sender, RoutedEventArgs e)
        {
            UnsubscribeFromEvents();
        }

        private void OnGridLoaded(object sender, RoutedEventArgs e)
        {
            UnsubscribeFromEvents();
            // Loaded treats the bound collection as the source, so sorts made on the grid while it
            // was unloaded are overwritten.
            Transfer(GetSortDescriptors(_grid) as IList, _grid.SortDescriptors);
            SubscribeToEvents();
        }

        private void ContextSortDescriptors_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            UnsubscribeFromEvents();
            // GetSortDescriptors reads the property's current value rather than the field, so it
            // follows whatever collection is bound now.
            Transfer(GetSortDescriptors(_grid) as IList, _grid.SortDescriptors);
            SubscribeToEvents();
        }
        private void GridSortDescriptors_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            UnsubscribeFromEvents();
            // This is the reverse direction: user sorting on the grid is copied out to the bound
            // collection.
            Transfer(_grid.SortDescriptors, GetSortDescriptors(_grid) as IList);
            SubscribeToEvents();
        }

        private void SubscribeToEvents()
        {
            (_grid.SortDescriptors as INotifyCollectionChanged).CollectionChanged += GridSortDescriptors_CollectionChanged;
            // The null check covers the attached property having been cleared.
            if (GetSortDescriptors(_grid) != null)
            {
                GetSortDescriptors(_grid).CollectionChanged += ContextSortDescriptors_CollectionChanged;
            }
        }
        private void UnsubscribeFromEvents()
        {
            (_grid.SortDescriptors as INotifyCollectionChanged).CollectionChanged -= GridSortDescriptors_CollectionChanged;
            if (GetSortDescriptors(_grid) != null)
            {
                GetSortDescriptors(_grid).CollectionChanged -= ContextSortDescriptors_CollectionChanged;
            }
        }

        /// <summary>
        /// Clears the target and adds each source item in order, sharing the same item objects;
        /// e.g. source [A, B] and target [C] leave target [A, B]. If either list is null, nothing
        /// changes.
        /// </summary>
        public static void Transfer(IList source, IList target)
        {
            if (source == null || target == null)
                return;
            target.Clear();
            foreach (var item in source)
            {
                target.Add(item);
            }
        }
    }



}
