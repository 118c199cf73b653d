/*
 * Lets a view model drive a Telerik RadGridView's columns, group descriptors and sort descriptors
 * through three attached properties, each taking an ObservableCollection of plain definition
 * objects. A fourth attached property sends a row double-click to a named method on the grid's
 * DataContext. When a collection is attached, its callback clears the grid's matching collection,
 * builds one grid object per definition, and then follows Add and Remove notifications from that
 * collection. Sort descriptors look up real grid columns by UniqueName, so they depend on columns
 * already being present, while group descriptors carry only a fresh column holding the UniqueName.
 * A separate ObservableCollection subclass raises its change notifications on the dispatcher of a
 * subscribed UI object, so the collection can be changed from a worker thread.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Animation;
using System.Windows.Threading;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.GridView;
using Telerik.Windows.Data;

namespace BRIVOVEX.Core.MVPVM.Searches.Utilities
{
    /// <summary>
    /// Collection whose change notifications reach subscribers on a UI thread even when the
    /// collection is modified from another thread.
    /// </summary>
    public class MTObservableCollection<T> : ObservableCollection<T>
    {
        /// <summary>
        /// Overriding the event moves subscriptions into this class's own delegate field, which
        /// lets OnCollectionChanged below read and walk the invocation list directly.
        /// </summary>
        public override event NotifyCollectionChangedEventHandler CollectionChanged;

        protected override void OnCollectionChanged(NotifyCollectionChangedEventArgs e)
        {
            // A local copy keeps the null check and the invocation on the same delegate, even if a
            // handler unsubscribes in between.
            NotifyCollectionChangedEventHandler CollectionChanged = this.CollectionChanged;
            if (CollectionChanged != null)
            {
                // Takes the Dispatcher of the first handler whose target is a DispatcherObject,
                // such as a control or view bound to the collection. Handlers on plain objects are
                // skipped in this search, and if none qualify the result is null.
                Dispatcher dispatcher = CollectionChanged.GetInvocationList().Cast<NotifyCollectionChangedEventHandler>().Select(nh => new { nh, dpo = nh.Target as DispatcherObject }).Where(a => a.dpo != null).Select(a => a.dpo.Dispatcher).FirstOrDefault();
                // From a thread without access, the whole call is re-sent synchronously at
                // DataBind priority. On re-entry CheckAccess is true, so the else branch runs and
                // every handler, including those on plain objects, is invoked on that one
                // dispatcher thread. The calling thread blocks until they finish.
                if (dispatcher != null && dispatcher.CheckAccess() == false)
                    dispatcher.Invoke(DispatcherPriority.DataBind, (Action)(() => OnCollectionChanged(e)));
                else
                    foreach (NotifyCollectionChangedEventHandler nh in CollectionChanged.GetInvocationList())
                        nh.Invoke(this, e);
            }
        }
    }

    /// <summary>
    /// Attached property ColumnsCollection that builds a RadGridView's columns from
    /// ColumnDefinition objects and keeps them in step with the collection.
    /// </summary>
    public class RadGridViewColumnsBinding
    {
        public static readonly DependencyProperty ColumnsCollectionProperty = DependencyProperty.RegisterAttached("ColumnsCollection", typeof(ObservableCollection<ColumnDefinition>),
                                                                                                                   typeof(RadGridViewColumnsBinding),
                                                                                                                   new PropertyMetadata(new PropertyChangedCallback(OnColumnsCollectionChanged)));

        /// <summary>
        /// Runs each time the attached value changes. Setting a new collection or null always
        /// empties the grid's columns first, and a value set on an element that is not a
        /// RadGridView is ignored.
        /// </summary>
        private static void OnColumnsCollectionChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {

            var gridView = o as RadGridView;
            if (gridView == null)
                return;

            gridView.Columns.Clear();

            Console.WriteLine("end test");
            if (e.NewValue == null) return;
            // A value that is not an ObservableCollection of ColumnDefinition also stops here,
            // which leaves the grid with no columns.
            var cols = e.NewValue as ObservableCollection<ColumnDefinition>;
            if (cols == null) return;
            // Only Add and Remove are handled. Reset, Replace and Move fall through the switch and
            // leave the grid's columns unchanged.
            cols.CollectionChanged += (sender, arguments) =>
            {
                switch (arguments.Action)
                {
                    case NotifyCollectionChangedAction.Add:
                        foreach (ColumnDefinition colDef in arguments.NewItems)
                        {
                            var col = GetColumn(colDef);
                            gridView.Columns.Add(col);
                            // Set after Add, so the column is already in the grid. The index comes
                            // from the source collection: inserting a definition at position 2
                            // puts the new column at display index 2. Each item of a multi-item
                            // add gets the same starting index.
                            col.DisplayIndex = arguments.NewStartingIndex;
                            // Any property change on the definition copies IsVisible and
                            // UniqueName to the column. The other settings stay as they were when
                            // GetColumn created the column.
                            colDef.PropertyChanged += (s, args) =>
                            {
                                ColumnDefinition cd = s as ColumnDefinition;
                                col.IsVisible = cd.IsVisible;
                                col.UniqueName = cd.UniqueName;
                            };
                        }
                        break;

                    case NotifyCollectionChangedAction.Remove:
                        foreach (ColumnDefinition colDef in arguments.OldItems)
                        {
                            // The lookup uses the definition's current UniqueName. If no grid
                            // column has that name, nothing is removed.
                            var col = gridView.Columns[colDef.UniqueName];
                            if (col != null) gridView.Columns.Remove(col);
                        }
                        break;
                }
            };

            // Initial build for items already in the collection. Here DisplayIndex comes from the
            // definition itself through GetColumn, and it is -1 unless the definition set it.
            foreach (ColumnDefinition colDef in cols)
            {
                var col = GetColumn(colDef);
                gridView.Columns.Add(col);
               
                colDef.PropertyChanged += (s, args) =>
                {
                    ColumnDefinition cd = s as ColumnDefinition;
                    col.IsVisible = cd.IsVisible;
                    col.UniqueName = cd.UniqueName;
                };
            }
        }

        /// <summary>
        /// Copies a definition's settings into a new GridViewDataColumn once. Width, IsRequired and
        /// DataContext are not copied, and later changes other than IsVisible and UniqueName do not
        /// reach the column.
        /// </summary>
        private static GridViewDataColumn GetColumn(ColumnDefinition col)
        {
            GridViewDataColumn newCol = new GridViewDataColumn {
                UniqueName = col.UniqueName, 
                DisplayIndex = col.DisplayIndex,
                CellStyleSelector = col.CellStyleSelector,
                Header = col.Header,
                HeaderCellStyle = col.HeaderCellStyle,
                HeaderTextAlignment = col.HeaderTextAlignment,
                IsFilterable = col.IsFilterable,
                IsGroupable = col.IsGroupable,
                IsReadOnly = col.IsReadOnly, 
                IsResizable = col.IsResizable,
                IsSortable = col.IsSortable,
                IsVisible = col.IsVisible, 
                CellTemplateSelector = col.CellTemplateSelector, 
                ToolTip = col.ToolTip,
                MaxWidth = col.MaxWidth,
                IsEnabled = col.IsEnabled, 
                Tag = col.Tag
            };
            return newCol;
        }

        /// <summary>
        /// Accessor pair that XAML and code use to set and read the attached value. Setting it
        /// triggers OnColumnsCollectionChanged.
        /// </summary>
        public static void SetColumnsCollection(DependencyObject o, ObservableCollection<ColumnDefinition> value)
        {
            o.SetValue(ColumnsCollectionProperty, value);
        }
        public static ObservableCollection<ColumnDefinition> GetColumnsCollection(DependencyObject o)
        {
            return o.GetValue(ColumnsCollectionProperty) as ObservableCollection<ColumnDefinition>;
        }
    }


    /// <summary>
    /// View-model description of one grid column. Properties with backing fields raise
    /// PropertyChanged only when the value actually differs; UniqueName and Tag are plain
    /// auto-properties and raise nothing.
    /// </summary>
    public class ColumnDefinition : ViewModelBase
    {
        /// <summary>
        /// Starts at -1, which GetColumn passes on as the column's DisplayIndex when the caller
        /// never sets it.
        /// </summary>
        private int _displayIndex = -1;
        private string _header;
        private Style _headerCellStyle;
        private bool _isEnabled = true;
        private bool _isResizable;
        private bool _isSortable;
        private bool _isReadOnly;
        private bool _isGroupable;
        private bool _isFilterable;
        private bool _isRequired = false;
        private bool _isVisible = true;
        private TextAlignment _headerTextAlignment;
        private StyleSelector _cellStyleSelector;
        private DataTemplateSelector _cellTemplateSelector;
        /// <summary>
        /// This default of 1000 becomes the column's MaxWidth through GetColumn unless the caller
        /// changes it.
        /// </summary>
        private double _maxWidth = 1000;
        private double _width;
        private object _toolTip;
        private object _dataContext;

        /// <summary>
        /// Has no change notification, so renaming alone does not update the bound column. The next
        /// notified property change on this definition copies the new name across.
        /// </summary>
        public string UniqueName { get; set; }
        /// <summary>
        /// Gets or sets the display index of the rad grid view column
        /// </summary>
        public int DisplayIndex
        {
            get { return _displayIndex; }
            set
            {
                if (_displayIndex != value)
                {
                    _displayIndex = value;
                    OnPropertyChanged("DisplayIndex");
                }

            }
        }


        public bool IsEnabled
        {
            get { return _isEnabled; }
            set { if (_isEnabled != value) { _isEnabled = value; OnPropertyChanged("IsEnabled"); } }
        }
        public bool IsRequired
        {
            get { return _isRequired; }
            set { if (_isRequired != value) { _isRequired = value; OnPropertyChanged("IsRequired"); } }
        }

        public bool IsVisible
        {
            get { return _isVisible; }
            set { if (_isVisible != value) { _isVisible = value; OnPropertyChanged("IsVisible"); } }
        }


        public string Header
        {
            get { return _header; }
            set
            {
                if (_header != value)
                {
                    _header = value;
                    OnPropertyChanged("Header");
                }
            }
        }

        public Style HeaderCellStyle
        {
            get { return _headerCellStyle; }
            set
            {
                if (_headerCellStyle != value)
                {
                    _headerCellStyle = value;
                    OnPropertyChanged("HeaderCellStyle");
                }
            }
        }

        public bool IsResizable
        {
            get { return _isResizable; }
            set
            {
                if (_isResizable != value)
                {
                    _isResizable = value;
                    OnPropertyChanged("IsResizable");
                }
            }
        }

        public bool IsSortable
        {
            get { return _isSortable; }
            set
            {
                if (_isSortable != value)
                {
                    _isSortable = value;
                    OnPropertyChanged("IsSortable");
                }
            }
        }

        public bool IsReadOnly
        {
            get { return _isReadOnly; }
            set
            {
                if (_isReadOnly != value)
                {
                    _isReadOnly = value;
                    OnPropertyChanged("IsReadOnly");
                }
            }
        }

        public bool IsGroupable
        {
            get { return _isGroupable; }
            set
            {
                if (_isGroupable != value)
                {
                   
                    _isGroupable = value;
                    OnPropertyChanged("IsGroupable");
                }
            }
        }

        public bool IsFilterable
        {
            get { return _isFilterable; }
            set
            {
                if (_isFilterable != value)
                {
                    _isFilterable = value;
                  
                    OnPropertyChanged("IsFilterable");
                }
            }
        }

        public TextAlignment HeaderTextAlignment
        {
            get { return _headerTextAlignment; }
            set
            {
                if (_headerTextAlignment != value)
                {
                    _headerTextAlignment = value;
                    OnPropertyChanged("HeaderTextAlignment");
                }
            }
        }

        public StyleSelector CellStyleSelector
        {
            get { return _cellStyleSelector; }
            set
            {
                if (_cellStyleSelector != value)
                {
                    _cellStyleSelector = value;
                    OnPropertyChanged("CellStyleSelector");
                }
            }
        }

        public DataTemplateSelector CellTemplateSelector
        {
            get { return _cellTemplateSelector; }
            set
            {
                if (_cellTemplateSelector != value)
                {
                    _cellTemplateSelector = value;
                    OnPropertyChanged("CellTemplateSelector");
                }
            }
        }

        public double MaxWidth
        {
            get { return _maxWidth; }
            set
            {
                if (_maxWidth != value)
                {
                    _maxWidth = value;
                    OnPropertyChanged("MaxWidth");
                }
            }
        }



        public double Width
        {
            get { return _width; }
            set
            {
                if (_width != value)
                {
                    _width = value;
                    OnPropertyChanged("Width");
                }
            }
        }
        /// <summary>
        /// Compared by reference, so assigning an equal but separately created or boxed value still
        /// raises PropertyChanged.
        /// </summary>
        public object ToolTip
        {
            get
            {
                return _toolTip;
            }
            set
            {
                if (_toolTip != value)
                {
                    _toolTip = value;
                    OnPropertyChanged("ToolTip");
                }
            }
        }
        /// <summary>
        /// Held only on the definition; GetColumn does not pass it to the grid column.
        /// </summary>
        public object DataContext
        {
            get
            {
                return _dataContext;
            }
            set
            {
                if (_dataContext != value)
                {
                    _dataContext = value;
                    OnPropertyChanged("DataContext");
                }
            }
        }
        
        /// <summary>
        /// Copied once to the column's Tag by GetColumn; raises no notification.
        /// </summary>
        public object Tag { get; set; }
    }

    /// <summary>
    /// Attached property GroupsCollection that turns GroupDefinition objects into the grid's
    /// ColumnGroupDescriptors and follows Add and Remove on the collection.
    /// </summary>
    public class RadGridViewGroupsBinding
    {
        public static readonly DependencyProperty GroupsCollectionProperty = DependencyProperty.RegisterAttached("GroupsCollection", typeof(ObservableCollection<GroupDefinition>),
                                                                                                                   typeof(RadGridViewGroupsBinding),
                                                                                                                   new PropertyMetadata(new PropertyChangedCallback(OnGroupsCollectionChanged)));

        /// <summary>
        /// Setting a new collection or null clears the grid's group descriptors first. As with
        /// columns, collection actions other than Add and Remove leave the descriptors unchanged.
        /// </summary>
        private static void OnGroupsCollectionChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            var gridView = o as RadGridView;
            if (gridView == null)
                return;

            gridView.GroupDescriptors.Clear();

           
            if (e.NewValue == null) return;
            // A value of any other type also stops here, after the clear.
            var grps = e.NewValue as ObservableCollection<GroupDefinition>;
            if (grps == null) return;
            grps.CollectionChanged += (sender, arguments) =>
            {
                switch (arguments.Action)
                {
                    case NotifyCollectionChangedAction.Add:
                        foreach (GroupDefinition grpDef in arguments.NewItems)
                        {
                            var grp = GetGroup(grpDef, gridView);
                            gridView.GroupDescriptors.Add(grp);
                        }
                        break;

                    case NotifyCollectionChangedAction.Remove:
                        foreach (GroupDefinition grpDef in arguments.OldItems)
                        {
                            ColumnGroupDescriptor todel = null;
                            // Removes the first descriptor whose column has the same UniqueName as
                            // the removed definition's column, so at most one descriptor goes per
                            // removed item. The loop expects every descriptor in the grid to be a
                            // ColumnGroupDescriptor.
                            foreach (ColumnGroupDescriptor grp in gridView.GroupDescriptors)
                            {
                                if (grpDef.Column.UniqueName == grp.Column.UniqueName)
                                {
                                    todel = grp;
                                    break;
                                }
                            }
                            if (todel != null) gridView.GroupDescriptors.Remove(todel);
                        }
                        break;
                }
            };

            foreach (GroupDefinition grpDef in grps)
            {
                var grp = GetGroup(grpDef, gridView);
                gridView.GroupDescriptors.Add(grp);

                grpDef.PropertyChanged += (s, args) =>
                {
                    GroupDefinition cd = s as GroupDefinition;
                };
            }
        }

        /// <summary>
        /// The descriptor gets a new GridViewDataColumn carrying only the UniqueName, not the
        /// grid's own column. The definition's Column must be non-null here.
        /// </summary>
        private static ColumnGroupDescriptor GetGroup(GroupDefinition grp, RadGridView gridView)
        {
            ColumnGroupDescriptor newGrp = new ColumnGroupDescriptor {
                SortDirection = grp.SortDirection,
                Column = new GridViewDataColumn { UniqueName = grp.Column.UniqueName},
                DisplayContent = grp.DisplayContent

            };
            return newGrp;
        }

        public static void SetGroupsCollection(DependencyObject o, ObservableCollection<GroupDefinition> value)
        {
            o.SetValue(GroupsCollectionProperty, value);
        }
        public static ObservableCollection<GroupDefinition> GetGroupsCollection(DependencyObject o)
        {
            return o.GetValue(GroupsCollectionProperty) as ObservableCollection<GroupDefinition>;
        }
    }

    /// <summary>
    /// Description of one grouping. Each setter raises PropertyChanged on every assignment, even
    /// when the value is unchanged.
    /// </summary>
    public class GroupDefinition : ViewModelBase
    {
        /// <summary>
        /// Nullable; a null value is passed to the descriptor's SortDirection as is.
        /// </summary>
        private ListSortDirection? _sortDirection;
        private ColumnDefinition _column;
        private object _displayContent;

        public ListSortDirection? SortDirection
        {
            get
            {
                return _sortDirection;
            }
            set
            {
                _sortDirection = value;
                OnPropertyChanged("SortDirection");
            }
        }
        public ColumnDefinition Column
        {
            get
            {
                return _column;
            }
            set
            {
                _column = value;
                OnPropertyChanged("Column");
            }
        }
        public object DisplayContent
        {
            get
            {
                return _displayContent;
            }
            set
            {
                _displayContent = value;
                OnPropertyChanged("DisplayContent");
            }
        }

    }

    /// <summary>
    /// Calls a parameterless method, named by the MethodName attached property, on a RadGridView's
    /// DataContext whenever a row is double-clicked.
    /// </summary>
    public sealed class RadGridViewRowDoubleClickHandler : FrameworkElement
    {
        /// <summary>
        /// The instance is not stored anywhere. The lambdas attached to the grid's events keep the
        /// handler alive for as long as the grid holds those subscriptions.
        /// </summary>
        public RadGridViewRowDoubleClickHandler(RadGridView gridView)
        {
            MouseButtonEventHandler handler = (sender, args) =>
            {
                // The name and the DataContext are read at click time, so later changes to either
                // take effect without hooking again. A null DataContext, or a null name passed to
                // GetMethod, makes this throw.
                var methodName = GetMethodName(gridView);
                var dataContextType = gridView.DataContext.GetType();
                // Type.GetMethod finds a public method by name. Overloads sharing that name make
                // it throw AmbiguousMatchException.
                var methodInfo = dataContextType.GetMethod(methodName);

                if (methodInfo == null)
                {
                    throw new MissingMethodException(methodName);
                }

                // Invoked with no arguments, so the target method must take no parameters. Its
                // return value is discarded.
                methodInfo.Invoke(gridView.DataContext, null);
            };

            // The handler is added to and removed from rows as the grid loads and unloads them, so
            // each loaded row holds it once. Removing it on unload stops a reused row from getting
            // a second subscription.
            gridView.RowLoaded += (s, e) => e.Row.MouseDoubleClick += handler;
            gridView.RowUnloaded += (s, e) => e.Row.MouseDoubleClick -= handler;
        }

        public static string GetMethodName(RadGridView gridView)
        {
            return (string)gridView.GetValue(MethodNameProperty);
        }

        public static void SetMethodName(RadGridView gridView, string value)
        {
            gridView.SetValue(MethodNameProperty, value);
        }

        /// <summary>
        /// Marks a grid that already has a handler, so changing MethodName again does not create
        /// another one and fire the method twice per double-click.
        /// </summary>
        private static readonly DependencyProperty IsHookedProperty =
            DependencyProperty.RegisterAttached("IsHooked", typeof(bool), typeof(RadGridViewRowDoubleClickHandler), new PropertyMetadata(false));

        /// <summary>
        /// The first change of MethodName on a grid creates the handler; on other element types the
        /// change is ignored.
        /// </summary>
        public static readonly DependencyProperty MethodNameProperty =
            DependencyProperty.RegisterAttached("MethodName", typeof(string), typeof(RadGridViewRowDoubleClickHandler), new PropertyMetadata(new PropertyChangedCallback((o, e) =>
            {
                var gridView = o as RadGridView;
                if (gridView != null && !(bool)gridView.GetValue(IsHookedProperty))
                {
                    gridView.SetValue(IsHookedProperty, true);
                    new RadGridViewRowDoubleClickHandler(gridView);
                }
            })));
    }

    /// <summary>
    /// Attached property SortsCollection that maps SortDefinition objects to ColumnSortDescriptors,
    /// with the same clear-then-build and Add/Remove handling as the group binding.
    /// </summary>
    public class RadGridViewSortsBinding
    {
        public static readonly DependencyProperty SortsCollectionProperty = DependencyProperty.RegisterAttached("SortsCollection", typeof(ObservableCollection<SortDefinition>),
                                                                                                                   typeof(RadGridViewSortsBinding),
                                                                                                                   new PropertyMetadata(new PropertyChangedCallback(OnSortsCollectionChanged)));

        private static void OnSortsCollectionChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            var gridView = o as RadGridView;
            if (gridView == null)
                return;

            gridView.SortDescriptors.Clear();


            if (e.NewValue == null) return;
            // A value of any other type also stops here, leaving the grid with no sort
            // descriptors.
            var srts = e.NewValue as ObservableCollection<SortDefinition>;
            if (srts == null) return;
            srts.CollectionChanged += (sender, arguments) =>
            {
                switch (arguments.Action)
                {
                    case NotifyCollectionChangedAction.Add:
                        foreach (SortDefinition srtDef in arguments.NewItems)
                        {
                            var srt = GetSort(srtDef, gridView);
                            gridView.SortDescriptors.Add(srt);
                        }
                        break;

                    case NotifyCollectionChangedAction.Remove:
                        foreach (SortDefinition srtDef in arguments.OldItems)
                        {
                            ColumnSortDescriptor todel = null;
                            // Removes the first descriptor whose column UniqueName matches, one
                            // per removed definition. Every descriptor is expected to be a
                            // ColumnSortDescriptor.
                            foreach (ColumnSortDescriptor srt in gridView.SortDescriptors)
                            {
                                if (srtDef.Column.UniqueName == srt.Column.UniqueName)
                                {
                                    todel = srt;
                                    break;
                                }
                            }
                            if (todel != null) gridView.SortDescriptors.Remove(todel);
                        }
                        break;
                }
            };

            foreach (SortDefinition srtDef in srts)
            {
                var srt = GetSort(srtDef, gridView);
                gridView.SortDescriptors.Add(srt);

                srtDef.PropertyChanged += (s, args) =>
                {
                    SortDefinition cd = s as SortDefinition;
                };
            }
        }

        /// <summary>
        /// Unlike groups, the descriptor points at the grid's existing column, looked up by
        /// UniqueName when the descriptor is built. A column with that name must therefore be in
        /// the grid before the sort is added, and it is not looked up again later.
        /// </summary>
        private static ColumnSortDescriptor GetSort(SortDefinition srt, RadGridView gridView)
        {
            ColumnSortDescriptor newSrt = new ColumnSortDescriptor
            {
                SortDirection = srt.SortDirection,
                Column = gridView.Columns[srt.Column.UniqueName]

            };
            return newSrt;
        }

        public static void SetSortsCollection(DependencyObject o, ObservableCollection<SortDefinition> value)
        {
            o.SetValue(SortsCollectionProperty, value);
        }
        public static ObservableCollection<SortDefinition> GetSortsCollection(DependencyObject o)
        {
            return o.GetValue(SortsCollectionProperty) as ObservableCollection<SortDefinition>;
        }
    }


    /// <summary>
    /// Description of one sort. SortDirection defaults to Ascending, the enum's zero value, and
    /// both setters notify on every assignment, even when the value is unchanged.
    /// </summary>
    public class SortDefinition : ViewModelBase
    {
        private ListSortDirection _sortDirection;
        private ColumnDefinition _column;

        public ListSortDirection SortDirection
        {
            get
            {
                return _sortDirection;
            }
            set
            {
                _sortDirection = value;
                OnPropertyChanged("SortDirection");
            }
        }
        public ColumnDefinition Column
        {
            get
            {
                return _column;
            }
            set
            {
                _column = value;
                OnPropertyChanged("Column");
            }
        }

    }
}
