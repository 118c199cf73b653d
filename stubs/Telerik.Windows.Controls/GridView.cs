// Stand-in for Telerik UI for WPF, written from the calls this program makes (BRIVOVEX).
// Not Telerik's code: only the types and members that BRIVOVEX's C# and XAML use, on plain WPF bases.
//
// The grid is a DataGrid. Where BRIVOVEX uses a Telerik-typed member whose name a DataGrid member
// already has, the stand-in hides the DataGrid one with `new` and keeps both in step:
//   Columns       GridViewColumnCollection (indexer by UniqueName, AddRange) <-> DataGrid.Columns
//   SelectedItems ObservableCollection<object> (CollectionChanged, LINQ)     <-> DataGrid.SelectedItems
//   SelectionMode System.Windows.Controls.SelectionMode                      -> DataGridSelectionMode
//   SelectionChanged EventHandler<SelectionChangeEventArgs>                  <- Selector.SelectionChanged

using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Security;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Threading;
using Telerik.Windows.Controls.GridView;
using Telerik.Windows.Data;

namespace Telerik.Windows.Controls
{
    /// <summary>
    /// The grid declared in XAML and used in code. Everything but the two exports lives on
    /// <see cref="GridViewDataControl"/>, which BRIVOVEX also casts to.
    /// </summary>
    public class RadGridView : GridViewDataControl
    {
        /// <summary>The rows as SpreadsheetML (Excel 2003 XML): a header row, then one row per item, visible columns only.</summary>
        public string ToExcelML()
        {
            var xml = new StringBuilder();
            xml.AppendLine("<?xml version=\"1.0\"?>");
            xml.AppendLine("<Workbook xmlns=\"urn:schemas-microsoft-com:office:spreadsheet\" xmlns:ss=\"urn:schemas-microsoft-com:office:spreadsheet\">");
            xml.AppendLine("<Worksheet ss:Name=\"Sheet1\"><Table>");
            foreach (var row in ExportRows())
            {
                xml.Append("<Row>");
                foreach (var cell in row)
                    xml.Append("<Cell><Data ss:Type=\"String\">").Append(SecurityElement.Escape(cell)).Append("</Data></Cell>");
                xml.AppendLine("</Row>");
            }
            xml.AppendLine("</Table></Worksheet></Workbook>");
            return xml.ToString();
        }

        /// <summary>The rows as comma-separated values: a header line, then one line per item, visible columns only.</summary>
        public string ToCsv()
        {
            var csv = new StringBuilder();
            foreach (var row in ExportRows())
                csv.AppendLine(string.Join(",", row.Select(Quote)));
            return csv.ToString();
        }

        private static string Quote(string value)
        {
            if (value.IndexOfAny(new[] { ',', '"', '\r', '\n' }) < 0)
                return value;
            return "\"" + value.Replace("\"", "\"\"") + "\"";
        }

        private IEnumerable<List<string>> ExportRows()
        {
            var columns = Columns.OfType<GridViewDataColumn>().Where(c => c.IsVisible).OrderBy(c => c.DisplayIndex).ToList();
            yield return columns.Select(c => Convert.ToString(c.Header, CultureInfo.CurrentCulture) ?? "").ToList();
            foreach (object item in Items)
            {
                if (item == CollectionView.NewItemPlaceholder)
                    continue;
                yield return columns.Select(c => Convert.ToString(ReadMember(item, MemberPathOf(c)), CultureInfo.CurrentCulture) ?? "").ToList();
            }
        }

        private static object ReadMember(object item, string path)
        {
            if (item == null || string.IsNullOrEmpty(path))
                return null;
            path = path.Trim('[', ']');
            var rowView = item as System.Data.DataRowView;
            if (rowView != null)
                return rowView.Row.Table.Columns.Contains(path) ? rowView[path] : null;
            var property = TypeDescriptor.GetProperties(item)[path];
            return property == null ? null : property.GetValue(item);
        }
    }

    /// <summary>Event data of RadGridView.SelectionChanged; BRIVOVEX reads the grid, not the event data.</summary>
    public class SelectionChangeEventArgs : EventArgs
    {
    }

    /// <summary>Base of the grid's rows. BRIVOVEX reads Item (RadRowItem.Item) and the row's Control members.</summary>
    public class RadRowItem : DataGridRow
    {
    }

    /// <summary>Declared in XAML with x:Name and Grid.Row only.</summary>
    public class RadDataPager : Control
    {
    }
}

namespace Telerik.Windows.Controls.GridView
{
    /// <summary>
    /// What the grid does with a key, as a list of commands. BRIVOVEX derives from it to drop
    /// everything bound to Enter. The default list holds one command standing for the DataGrid's
    /// own key handling; an empty list means the grid ignores the key and it bubbles on (for
    /// example to a dialog's default button).
    /// </summary>
    public class DefaultKeyboardCommandProvider
    {
        internal static readonly ICommand DataGridKeyHandling = new GridKeyCommand();

        private readonly GridViewDataControl _grid;

        public DefaultKeyboardCommandProvider(GridViewDataControl grid)
        {
            _grid = grid;
        }

        public virtual IEnumerable<ICommand> ProvideCommandsForKey(Key key)
        {
            return new List<ICommand> { DataGridKeyHandling };
        }

        private sealed class GridKeyCommand : ICommand
        {
            public event EventHandler CanExecuteChanged { add { } remove { } }
            public bool CanExecute(object parameter) { return true; }
            public void Execute(object parameter) { }
        }
    }

    /// <summary>A data row of the grid. Item (from DataGridRow), Background, Visibility, Focus(), and IsCurrent.</summary>
    public class GridViewRow : RadRowItem
    {
        public static readonly DependencyProperty IsCurrentProperty =
            DependencyProperty.Register("IsCurrent", typeof(bool), typeof(GridViewRow), new PropertyMetadata(false, OnIsCurrentChanged));

        /// <summary>Setting it to true makes the row's item the grid's CurrentItem.</summary>
        public bool IsCurrent
        {
            get { return (bool)GetValue(IsCurrentProperty); }
            set { SetValue(IsCurrentProperty, value); }
        }

        private static void OnIsCurrentChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var row = (GridViewRow)d;
            var grid = ItemsControl.ItemsControlFromItemContainer(row) as DataGrid;
            if ((bool)e.NewValue && grid != null)
                grid.CurrentItem = row.Item;
        }
    }

    /// <summary>Tested for (and skipped) in a RowLoaded handler. The DataGrid-based stand-in never loads one.</summary>
    public class GridViewHeaderRow : RadRowItem
    {
    }

    /// <summary>Tested for (and skipped) in a RowLoaded handler. The DataGrid-based stand-in never loads one.</summary>
    public class GridViewNewRow : RadRowItem
    {
    }

    /// <summary>Event data of RowLoaded: the row.</summary>
    public class RowLoadedEventArgs : EventArgs
    {
        internal RowLoadedEventArgs(RadRowItem row) { Row = row; }
        public RadRowItem Row { get; private set; }
    }

    /// <summary>Event data of RowUnloaded: the row.</summary>
    public class RowUnloadedEventArgs : EventArgs
    {
        internal RowUnloadedEventArgs(RadRowItem row) { Row = row; }
        public RadRowItem Row { get; private set; }
    }

    /// <summary>Event data of CellLoaded; BRIVOVEX's handlers read nothing from it.</summary>
    public class CellEventArgs : RadRoutedEventArgs
    {
    }

    /// <summary>Event data of DataLoading; BRIVOVEX reads only the sender.</summary>
    public class GridViewDataLoadingEventArgs : EventArgs
    {
    }

    /// <summary>A cell: an item and a column (new GridViewCellInfo(item, column), assigned to CurrentCellInfo).</summary>
    public class GridViewCellInfo
    {
        public GridViewCellInfo(object item, Telerik.Windows.Controls.GridViewColumn column)
        {
            Item = item;
            Column = column;
        }

        internal object Item { get; private set; }
        internal Telerik.Windows.Controls.GridViewColumn Column { get; private set; }
    }

    /// <summary>A sort on one column: Column and SortDirection (read and written).</summary>
    public class ColumnSortDescriptor
    {
        public Telerik.Windows.Controls.GridViewColumn Column { get; set; }
        public ListSortDirection SortDirection { get; set; }
    }

    /// <summary>A grouping by one column: Column, SortDirection, DisplayContent.</summary>
    public class ColumnGroupDescriptor : GroupDescriptorBase
    {
        public Telerik.Windows.Controls.GridViewColumn Column { get; set; }
        public ListSortDirection? SortDirection { get; set; }
    }

    /// <summary>The two values BRIVOVEX's BoolToTelerikDeferredScrolling converter returns.</summary>
    public enum ScrollUpdateMode
    {
        Immediate,
        Deferred
    }

    /// <summary>
    /// The grid (RadGridView derives from it). XAML: ItemsSource, AutoGenerateColumns, IsReadOnly,
    /// SelectionMode, ShowGroupPanel, RowIndicatorVisibility, ShowColumnHeaders, IsFilteringAllowed,
    /// IsSearchingAllowed, CanUserFreezeColumns, ShowSelectionBorder, IsSynchronizedWithCurrentItem,
    /// Columns, and the events MouseDoubleClick, SelectionChanged, RowLoaded, CellLoaded, DataLoading,
    /// DataLoaded, KeyUp, Loaded. Code: the members below plus Items, SelectedItem, CurrentItem, Focus.
    /// </summary>
    public class GridViewDataControl : DataGrid
    {
        public static new readonly DependencyProperty SelectionModeProperty =
            DependencyProperty.Register("SelectionMode", typeof(SelectionMode), typeof(GridViewDataControl), new PropertyMetadata(SelectionMode.Extended, OnSelectionModeChanged));

        public static readonly DependencyProperty ShowGroupPanelProperty =
            DependencyProperty.Register("ShowGroupPanel", typeof(bool), typeof(GridViewDataControl), new PropertyMetadata(true));

        public static readonly DependencyProperty RowIndicatorVisibilityProperty =
            DependencyProperty.Register("RowIndicatorVisibility", typeof(Visibility), typeof(GridViewDataControl), new PropertyMetadata(Visibility.Visible, OnHeadersChanged));

        public static readonly DependencyProperty ShowColumnHeadersProperty =
            DependencyProperty.Register("ShowColumnHeaders", typeof(bool), typeof(GridViewDataControl), new PropertyMetadata(true, OnHeadersChanged));

        public static readonly DependencyProperty IsFilteringAllowedProperty =
            DependencyProperty.Register("IsFilteringAllowed", typeof(bool), typeof(GridViewDataControl), new PropertyMetadata(true));

        public static readonly DependencyProperty IsSearchingAllowedProperty =
            DependencyProperty.Register("IsSearchingAllowed", typeof(bool), typeof(GridViewDataControl), new PropertyMetadata(false));

        public static readonly DependencyProperty CanUserFreezeColumnsProperty =
            DependencyProperty.Register("CanUserFreezeColumns", typeof(bool), typeof(GridViewDataControl), new PropertyMetadata(true));

        public static readonly DependencyProperty ShowSelectionBorderProperty =
            DependencyProperty.Register("ShowSelectionBorder", typeof(bool), typeof(GridViewDataControl), new PropertyMetadata(true));

        private readonly GridViewColumnCollection _columns = new GridViewColumnCollection();
        private readonly ObservableCollection<object> _selectedItems = new ObservableCollection<object>();
        private readonly ObservableCollection<ColumnSortDescriptor> _sortDescriptors = new ObservableCollection<ColumnSortDescriptor>();
        private readonly ObservableCollection<ColumnGroupDescriptor> _groupDescriptors = new ObservableCollection<ColumnGroupDescriptor>();
        private readonly ObservableCollection<FilterDescriptorBase> _filterDescriptors = new ObservableCollection<FilterDescriptorBase>();
        private bool _syncingColumns;
        private bool _syncingSelection;
        private bool _syncingSort;

        public GridViewDataControl()
        {
            // The grid exposes no insert row and deletes nothing on its own.
            CanUserAddRows = false;
            CanUserDeleteRows = false;
            base.SelectionMode = DataGridSelectionMode.Extended;
            _columns.CollectionChanged += OnColumnsChanged;
            base.Columns.CollectionChanged += OnDataGridColumnsChanged;
            _selectedItems.CollectionChanged += OnSelectedItemsChanged;
            _sortDescriptors.CollectionChanged += (s, e) => ApplySortDescriptors();
            _groupDescriptors.CollectionChanged += (s, e) => ApplyGroupDescriptors();
            _filterDescriptors.CollectionChanged += OnFilterDescriptorsChanged;
        }

        public new GridViewColumnCollection Columns
        {
            get { return _columns; }
        }

        public new ObservableCollection<object> SelectedItems
        {
            get { return _selectedItems; }
        }

        /// <summary>Single maps to DataGridSelectionMode.Single; Multiple and Extended to Extended.</summary>
        public new SelectionMode SelectionMode
        {
            get { return (SelectionMode)GetValue(SelectionModeProperty); }
            set { SetValue(SelectionModeProperty, value); }
        }

        /// <summary>Stored; the stand-in has no group panel.</summary>
        public bool ShowGroupPanel
        {
            get { return (bool)GetValue(ShowGroupPanelProperty); }
            set { SetValue(ShowGroupPanelProperty, value); }
        }

        /// <summary>Shows or hides the row headers.</summary>
        public Visibility RowIndicatorVisibility
        {
            get { return (Visibility)GetValue(RowIndicatorVisibilityProperty); }
            set { SetValue(RowIndicatorVisibilityProperty, value); }
        }

        /// <summary>Shows or hides the column headers.</summary>
        public bool ShowColumnHeaders
        {
            get { return (bool)GetValue(ShowColumnHeadersProperty); }
            set { SetValue(ShowColumnHeadersProperty, value); }
        }

        /// <summary>Stored only.</summary>
        public bool IsFilteringAllowed
        {
            get { return (bool)GetValue(IsFilteringAllowedProperty); }
            set { SetValue(IsFilteringAllowedProperty, value); }
        }

        /// <summary>Stored only.</summary>
        public bool IsSearchingAllowed
        {
            get { return (bool)GetValue(IsSearchingAllowedProperty); }
            set { SetValue(IsSearchingAllowedProperty, value); }
        }

        /// <summary>Stored only.</summary>
        public bool CanUserFreezeColumns
        {
            get { return (bool)GetValue(CanUserFreezeColumnsProperty); }
            set { SetValue(CanUserFreezeColumnsProperty, value); }
        }

        /// <summary>Stored only.</summary>
        public bool ShowSelectionBorder
        {
            get { return (bool)GetValue(ShowSelectionBorderProperty); }
            set { SetValue(ShowSelectionBorderProperty, value); }
        }

        /// <summary>Applied to the view's SortDescriptions; header clicks write back here.</summary>
        public ObservableCollection<ColumnSortDescriptor> SortDescriptors
        {
            get { return _sortDescriptors; }
        }

        /// <summary>Applied to the view's GroupDescriptions (by the column's member path).</summary>
        public ObservableCollection<ColumnGroupDescriptor> GroupDescriptors
        {
            get { return _groupDescriptors; }
        }

        /// <summary>
        /// Applied to a DataView source (the grids here show DataViews) as its filter: the rows must
        /// pass every descriptor's RowFilter.
        /// </summary>
        public ObservableCollection<FilterDescriptorBase> FilterDescriptors
        {
            get { return _filterDescriptors; }
        }

        /// <summary>Always null: the stand-in has no nested (hierarchical) grids.</summary>
        public GridViewRow ParentRow
        {
            get { return null; }
        }

        /// <summary>Consulted on every key press; see <see cref="DefaultKeyboardCommandProvider"/>.</summary>
        public DefaultKeyboardCommandProvider KeyboardCommandProvider { get; set; }

        public GridViewCellInfo CurrentCellInfo
        {
            get
            {
                var cell = CurrentCell;
                return cell.IsValid ? new GridViewCellInfo(cell.Item, cell.Column as Telerik.Windows.Controls.GridViewColumn) : null;
            }
            set
            {
                if (value != null && value.Column != null)
                    CurrentCell = new DataGridCellInfo(value.Item, value.Column);
            }
        }

        public new event EventHandler<SelectionChangeEventArgs> SelectionChanged;
        public event EventHandler<RowLoadedEventArgs> RowLoaded;
        public event EventHandler<RowUnloadedEventArgs> RowUnloaded;

        /// <summary>Declared for the XAML that wires it; a DataGrid has no per-cell load signal, so it is not raised.</summary>
        public event EventHandler<CellEventArgs> CellLoaded;

        /// <summary>Raised just before a new ItemsSource is taken.</summary>
        public event EventHandler<GridViewDataLoadingEventArgs> DataLoading;

        /// <summary>Raised once a new ItemsSource has been taken (Items is filled by then).</summary>
        public event EventHandler<EventArgs> DataLoaded;

        /// <summary>Scrolls the item into view, then, once rows are laid out, calls back with its row (or null).</summary>
        public void ScrollIntoViewAsync(object dataItem, Action<FrameworkElement> scrollFinishedCallback)
        {
            if (dataItem != null)
                ScrollIntoView(dataItem);
            Dispatcher.BeginInvoke(DispatcherPriority.Loaded, new Action(() =>
            {
                if (scrollFinishedCallback != null)
                    scrollFinishedCallback(dataItem == null ? null : ItemContainerGenerator.ContainerFromItem(dataItem) as FrameworkElement);
            }));
        }

        internal string MemberPathOf(Telerik.Windows.Controls.GridViewColumn column)
        {
            if (column == null)
                return null;
            var inGrid = column.UniqueName == null ? null : _columns[column.UniqueName];
            var data = (inGrid ?? column) as GridViewDataColumn;
            if (data != null && data.DataMemberBinding != null && data.DataMemberBinding.Path != null)
                return data.DataMemberBinding.Path.Path;
            return !string.IsNullOrEmpty((inGrid ?? column).SortMemberPath) ? (inGrid ?? column).SortMemberPath : column.UniqueName;
        }

        private static void OnSelectionModeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var grid = (GridViewDataControl)d;
            ((DataGrid)grid).SelectionMode = (SelectionMode)e.NewValue == SelectionMode.Single ? DataGridSelectionMode.Single : DataGridSelectionMode.Extended;
        }

        private static void OnHeadersChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var grid = (GridViewDataControl)d;
            var headers = DataGridHeadersVisibility.None;
            if (grid.ShowColumnHeaders)
                headers |= DataGridHeadersVisibility.Column;
            if (grid.RowIndicatorVisibility == Visibility.Visible)
                headers |= DataGridHeadersVisibility.Row;
            grid.HeadersVisibility = headers;
        }

        // ---- columns ----

        private void OnColumnsChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (_syncingColumns)
                return;
            _syncingColumns = true;
            try
            {
                var gridColumns = base.Columns;
                if (e.Action == NotifyCollectionChangedAction.Add)
                {
                    foreach (DataGridColumn column in e.NewItems)
                    {
                        if (column.DisplayIndex > gridColumns.Count)
                            column.DisplayIndex = -1;
                        gridColumns.Add(column);
                    }
                }
                else if (e.Action == NotifyCollectionChangedAction.Remove)
                {
                    foreach (DataGridColumn column in e.OldItems)
                        gridColumns.Remove(column);
                }
                else
                {
                    gridColumns.Clear();
                    foreach (var column in _columns)
                    {
                        column.DisplayIndex = -1;
                        gridColumns.Add(column);
                    }
                }
            }
            finally
            {
                _syncingColumns = false;
            }
        }

        private void OnDataGridColumnsChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Columns the DataGrid generates or drops itself (AutoGenerateColumns).
            if (_syncingColumns)
                return;
            _syncingColumns = true;
            try
            {
                if (e.OldItems != null)
                    foreach (var column in e.OldItems.OfType<Telerik.Windows.Controls.GridViewColumn>())
                        _columns.Remove(column);
                if (e.NewItems != null)
                    foreach (var column in e.NewItems.OfType<Telerik.Windows.Controls.GridViewColumn>())
                        if (!_columns.Contains(column))
                            _columns.Add(column);
                if (e.Action == NotifyCollectionChangedAction.Reset)
                {
                    _columns.Clear();
                    foreach (var column in base.Columns.OfType<Telerik.Windows.Controls.GridViewColumn>())
                        _columns.Add(column);
                }
            }
            finally
            {
                _syncingColumns = false;
            }
        }

        protected override void OnAutoGeneratingColumn(DataGridAutoGeneratingColumnEventArgs e)
        {
            base.OnAutoGeneratingColumn(e);
            if (e.Cancel || e.Column is Telerik.Windows.Controls.GridViewColumn)
                return;
            var bound = e.Column as DataGridBoundColumn;
            e.Column = new GridViewDataColumn
            {
                Header = e.Column.Header,
                UniqueName = e.PropertyName,
                DataMemberBinding = (bound != null ? bound.Binding as Binding : null) ?? new Binding(e.PropertyName),
                SortMemberPath = e.Column.SortMemberPath,
                IsReadOnly = e.Column.IsReadOnly
            };
        }

        // ---- selection ----

        protected override void OnSelectionChanged(SelectionChangedEventArgs e)
        {
            base.OnSelectionChanged(e);
            if (!_syncingSelection)
                CopySelectionFromDataGrid();
            var handler = SelectionChanged;
            if (handler != null)
                handler(this, new SelectionChangeEventArgs());
        }

        private void OnSelectedItemsChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (_syncingSelection)
                return;
            _syncingSelection = true;
            try
            {
                if (base.SelectionMode == DataGridSelectionMode.Single)
                {
                    SelectedItem = _selectedItems.LastOrDefault();
                }
                else
                {
                    IList gridSelection = base.SelectedItems;
                    foreach (object item in gridSelection.Cast<object>().Where(i => !_selectedItems.Contains(i)).ToList())
                        gridSelection.Remove(item);
                    foreach (object item in _selectedItems.Where(i => !gridSelection.Contains(i)).ToList())
                        gridSelection.Add(item);
                }
            }
            finally
            {
                _syncingSelection = false;
            }
            CopySelectionFromDataGrid();
        }

        private void CopySelectionFromDataGrid()
        {
            _syncingSelection = true;
            try
            {
                var gridSelection = base.SelectedItems.Cast<object>().ToList();
                foreach (object item in _selectedItems.Where(i => !gridSelection.Contains(i)).ToList())
                    _selectedItems.Remove(item);
                foreach (object item in gridSelection.Where(i => !_selectedItems.Contains(i)))
                    _selectedItems.Add(item);
            }
            finally
            {
                _syncingSelection = false;
            }
        }

        // ---- rows, data, keys ----

        protected override DependencyObject GetContainerForItemOverride()
        {
            return new GridViewRow();
        }

        protected override bool IsItemItsOwnContainerOverride(object item)
        {
            return item is GridViewRow;
        }

        protected override void OnLoadingRow(DataGridRowEventArgs e)
        {
            base.OnLoadingRow(e);
            var row = e.Row as RadRowItem;
            var handler = RowLoaded;
            if (row != null && handler != null)
                handler(this, new RowLoadedEventArgs(row));
        }

        protected override void OnUnloadingRow(DataGridRowEventArgs e)
        {
            base.OnUnloadingRow(e);
            var row = e.Row as RadRowItem;
            var handler = RowUnloaded;
            if (row != null && handler != null)
                handler(this, new RowUnloadedEventArgs(row));
        }

        protected override void OnItemsSourceChanged(IEnumerable oldValue, IEnumerable newValue)
        {
            var loading = DataLoading;
            if (loading != null)
                loading(this, new GridViewDataLoadingEventArgs());
            base.OnItemsSourceChanged(oldValue, newValue);
            ApplySortDescriptors();
            ApplyGroupDescriptors();
            ApplyFilterDescriptors();
            var loaded = DataLoaded;
            if (loaded != null)
                loaded(this, EventArgs.Empty);
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            var provider = KeyboardCommandProvider;
            if (provider == null)
            {
                base.OnKeyDown(e);
                return;
            }
            foreach (var command in provider.ProvideCommandsForKey(e.Key).ToList())
            {
                if (command == DefaultKeyboardCommandProvider.DataGridKeyHandling)
                    base.OnKeyDown(e);
                else if (command != null && command.CanExecute(null))
                    command.Execute(null);
            }
        }

        // ---- sorting and grouping ----

        private void ApplySortDescriptors()
        {
            if (_syncingSort || !Items.CanSort)
                return;
            _syncingSort = true;
            try
            {
                using (Items.DeferRefresh())
                {
                    Items.SortDescriptions.Clear();
                    foreach (var column in _columns)
                        column.SortDirection = null;
                    foreach (var descriptor in _sortDescriptors)
                    {
                        string path = MemberPathOf(descriptor.Column);
                        if (string.IsNullOrEmpty(path))
                            continue;
                        Items.SortDescriptions.Add(new SortDescription(path, descriptor.SortDirection));
                        var column = descriptor.Column == null || descriptor.Column.UniqueName == null ? null : _columns[descriptor.Column.UniqueName];
                        if (column != null)
                            column.SortDirection = descriptor.SortDirection;
                    }
                }
            }
            finally
            {
                _syncingSort = false;
            }
        }

        protected override void OnSorting(DataGridSortingEventArgs eventArgs)
        {
            base.OnSorting(eventArgs);
            if (_syncingSort)
                return;
            _syncingSort = true;
            try
            {
                _sortDescriptors.Clear();
                foreach (var sort in Items.SortDescriptions)
                {
                    var column = _columns.FirstOrDefault(c => MemberPathOf(c) == sort.PropertyName);
                    if (column != null)
                        _sortDescriptors.Add(new ColumnSortDescriptor { Column = column, SortDirection = sort.Direction });
                }
            }
            finally
            {
                _syncingSort = false;
            }
        }

        // ---- filtering ----

        private void OnFilterDescriptorsChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.OldItems != null)
                foreach (FilterDescriptorBase descriptor in e.OldItems)
                    descriptor.PropertyChanged -= OnFilterDescriptorChanged;
            if (e.NewItems != null)
                foreach (FilterDescriptorBase descriptor in e.NewItems)
                    descriptor.PropertyChanged += OnFilterDescriptorChanged;
            ApplyFilterDescriptors();
        }

        private void OnFilterDescriptorChanged(object sender, PropertyChangedEventArgs e)
        {
            ApplyFilterDescriptors();
        }

        private void ApplyFilterDescriptors()
        {
            var view = ItemsSource == null ? null : CollectionViewSource.GetDefaultView(ItemsSource) as BindingListCollectionView;
            if (view == null || !view.CanCustomFilter || _filterDescriptors.Count == 0)
                return;
            view.CustomFilter = string.Join(" AND ", _filterDescriptors.Select(d => d.RowFilter)
                .Where(f => !string.IsNullOrEmpty(f)).Select(f => "(" + f + ")"));
        }

        private void ApplyGroupDescriptors()
        {
            if (!Items.CanGroup)
                return;
            Items.GroupDescriptions.Clear();
            foreach (var descriptor in _groupDescriptors)
            {
                string path = MemberPathOf(descriptor.Column);
                if (!string.IsNullOrEmpty(path))
                    Items.GroupDescriptions.Add(new PropertyGroupDescription(path));
            }
        }

        /// <summary>
        /// Typed object, as code assigns a DataTable too: a list source (DataTable, DataSet) is
        /// shown through its list (the table's DefaultView).
        /// </summary>
        public new object ItemsSource
        {
            get { return base.ItemsSource; }
            set { base.ItemsSource = value is IListSource ? ((IListSource)value).GetList() : (IEnumerable)value; }
        }
    }
}

namespace Telerik.Windows.Data
{
    /// <summary>
    /// Element type of RadGridView.FilterDescriptors. BRIVOVEX's CustomFilterDescriptor derives from
    /// it: the grid shows the rows that pass RowFilter (a DataView filter expression; "" lets every
    /// row pass) and filters again when the descriptor raises PropertyChanged.
    /// </summary>
    public abstract class FilterDescriptorBase : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        public virtual string RowFilter
        {
            get { return ""; }
        }

        protected void OnPropertyChanged(string propertyName)
        {
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
                handler(this, new PropertyChangedEventArgs(propertyName));
        }
    }

    /// <summary>Base of ColumnGroupDescriptor; BRIVOVEX reads and writes DisplayContent.</summary>
    public abstract class GroupDescriptorBase
    {
        public object DisplayContent { get; set; }
    }
}
