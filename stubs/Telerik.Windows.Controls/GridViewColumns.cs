// Stand-in for Telerik UI for WPF, written from the calls this program makes (BRIVOVEX).
// Not Telerik's code: only the types and members that BRIVOVEX's C# and XAML use, on plain WPF bases.
//
// Grid columns are DataGrid columns, so the stand-in grid (a DataGrid) shows them directly.

using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace Telerik.Windows.Controls
{
    /// <summary>
    /// Base of the grid columns. From DataGridTemplateColumn: Header, Width (XAML "*", "50*", 100),
    /// CellTemplate, CellTemplateSelector, CellStyle, CanUserSort, MinWidth, MaxWidth, IsReadOnly,
    /// DisplayIndex. Added here: the members below, most of them stored only.
    /// </summary>
    public class GridViewColumn : DataGridTemplateColumn
    {
        private string _uniqueName;

        public GridViewColumn()
        {
            IsEnabled = true;
        }

        /// <summary>The key of RadGridView.Columns[string]; defaults to the bound member's path.</summary>
        public string UniqueName
        {
            get { return _uniqueName ?? DefaultUniqueName; }
            set { _uniqueName = value; }
        }

        internal virtual string DefaultUniqueName
        {
            get { return null; }
        }

        /// <summary>Shows or collapses the column.</summary>
        public bool IsVisible
        {
            get { return Visibility == Visibility.Visible; }
            set { Visibility = value ? Visibility.Visible : Visibility.Collapsed; }
        }

        public bool IsResizable
        {
            get { return CanUserResize; }
            set { CanUserResize = value; }
        }

        public bool IsSortable
        {
            get { return CanUserSort; }
            set { CanUserSort = value; }
        }

        /// <summary>Applied as the DataGrid column's HeaderStyle.</summary>
        public Style HeaderCellStyle
        {
            get { return HeaderStyle; }
            set { HeaderStyle = value; }
        }

        public bool CanUserFilter { get; set; }
        public bool IsFilterable { get; set; }
        public bool IsGroupable { get; set; }
        public TextAlignment HeaderTextAlignment { get; set; }
        public StyleSelector CellStyleSelector { get; set; }
        public object ToolTip { get; set; }
        public bool IsEnabled { get; set; }
        public object Tag { get; set; }
        public object DataContext { get; set; }
        public double MinHeight { get; set; }
        public double MaxHeight { get; set; }
    }

    /// <summary>
    /// A column showing one member of the row. XAML: DataMemberBinding, DataType, DataFormatString,
    /// CellTemplate; code: DataMemberBinding, UniqueName and the GridViewColumn members. Without a
    /// CellTemplate the cell is a TextBlock bound through DataMemberBinding (or, when that is not
    /// set, through the UniqueName as a path), and a TextBox while edited.
    /// </summary>
    public class GridViewDataColumn : GridViewColumn
    {
        private Binding _dataMemberBinding;

        public Binding DataMemberBinding
        {
            get { return _dataMemberBinding; }
            set
            {
                _dataMemberBinding = value;
                if (value != null && value.Path != null && string.IsNullOrEmpty(SortMemberPath))
                    SortMemberPath = value.Path.Path;
            }
        }

        /// <summary>
        /// Stored only. Typed object, not Type: AccountLink.xaml writes DataType="System.String", and
        /// WPF's markup compiler rejects that text for a System.Type property (MC3066, type reference).
        /// </summary>
        public object DataType { get; set; }

        /// <summary>A format such as "{0:d}", applied as the binding's StringFormat.</summary>
        public string DataFormatString { get; set; }

        internal override string DefaultUniqueName
        {
            get { return _dataMemberBinding != null && _dataMemberBinding.Path != null ? _dataMemberBinding.Path.Path : null; }
        }

        internal BindingBase CellBinding(BindingMode mode)
        {
            PropertyPath path = _dataMemberBinding != null ? _dataMemberBinding.Path
                : (UniqueName != null ? new PropertyPath(UniqueName) : null);
            if (path == null)
                return null;
            var binding = new Binding { Path = path, Mode = mode };
            if (_dataMemberBinding != null)
            {
                binding.Converter = _dataMemberBinding.Converter;
                binding.ConverterParameter = _dataMemberBinding.ConverterParameter;
                binding.StringFormat = _dataMemberBinding.StringFormat;
                if (_dataMemberBinding.Source != null)
                    binding.Source = _dataMemberBinding.Source;
            }
            if (!string.IsNullOrEmpty(DataFormatString))
                binding.StringFormat = DataFormatString;
            if (mode == BindingMode.TwoWay)
                binding.StringFormat = null;
            return binding;
        }

        protected override FrameworkElement GenerateElement(DataGridCell cell, object dataItem)
        {
            if (CellTemplate != null || CellTemplateSelector != null)
                return base.GenerateElement(cell, dataItem);
            var text = new TextBlock { Margin = new Thickness(2, 0, 2, 0), VerticalAlignment = VerticalAlignment.Center };
            var binding = CellBinding(BindingMode.OneWay);
            if (binding != null)
                text.SetBinding(TextBlock.TextProperty, binding);
            return text;
        }

        protected override FrameworkElement GenerateEditingElement(DataGridCell cell, object dataItem)
        {
            if (CellEditingTemplate != null || CellEditingTemplateSelector != null || CellTemplate != null || CellTemplateSelector != null)
                return base.GenerateEditingElement(cell, dataItem);
            var box = new TextBox();
            var binding = CellBinding(BindingMode.TwoWay);
            if (binding != null)
                box.SetBinding(TextBox.TextProperty, binding);
            return box;
        }
    }

    /// <summary>XAML: Header, DataMemberBinding, x:Name; code sets ItemsSource. Edited with a ComboBox.</summary>
    public class GridViewComboBoxColumn : GridViewDataColumn
    {
        public IEnumerable ItemsSource { get; set; }

        protected override FrameworkElement GenerateEditingElement(DataGridCell cell, object dataItem)
        {
            if (CellEditingTemplate != null || CellTemplate != null)
                return base.GenerateEditingElement(cell, dataItem);
            var combo = new ComboBox { ItemsSource = ItemsSource };
            var binding = CellBinding(BindingMode.TwoWay);
            if (binding != null)
                combo.SetBinding(ComboBox.SelectedItemProperty, binding);
            return combo;
        }
    }

    /// <summary>A check box per row, bound to the row's selection (the picker adds it when multi-select is on).</summary>
    public class GridViewSelectColumn : GridViewColumn
    {
        public GridViewSelectColumn()
        {
            IsReadOnly = true;
            CanUserSort = false;
        }

        protected override FrameworkElement GenerateElement(DataGridCell cell, object dataItem)
        {
            var box = new CheckBox { HorizontalAlignment = HorizontalAlignment.Center, VerticalAlignment = VerticalAlignment.Center };
            box.SetBinding(System.Windows.Controls.Primitives.ToggleButton.IsCheckedProperty, new Binding("IsSelected")
            {
                RelativeSource = new RelativeSource(RelativeSourceMode.FindAncestor, typeof(DataGridRow), 1),
                Mode = BindingMode.TwoWay
            });
            return box;
        }
    }

    /// <summary>The unit kinds BRIVOVEX passes to GridViewLength.</summary>
    public enum GridViewLengthUnitType
    {
        Auto,
        Star
    }

    /// <summary>A column width from code: new GridViewLength(1, Star) or GridViewLength.Auto; converts to DataGridLength.</summary>
    public struct GridViewLength
    {
        private readonly double _value;
        private readonly GridViewLengthUnitType _unitType;

        public GridViewLength(double value, GridViewLengthUnitType unitType)
        {
            _value = value;
            _unitType = unitType;
        }

        public static GridViewLength Auto
        {
            get { return new GridViewLength(1, GridViewLengthUnitType.Auto); }
        }

        public static implicit operator DataGridLength(GridViewLength length)
        {
            return length._unitType == GridViewLengthUnitType.Star
                ? new DataGridLength(length._value, DataGridLengthUnitType.Star)
                : DataGridLength.Auto;
        }
    }

    /// <summary>RadGridView.Columns: Add, AddRange, Remove, Clear, indexers by position and by UniqueName (null when absent), LINQ.</summary>
    public class GridViewColumnCollection : ObservableCollection<GridViewColumn>
    {
        public GridViewColumn this[string uniqueName]
        {
            get { return this.FirstOrDefault(c => c.UniqueName == uniqueName); }
        }

        public void AddRange(IEnumerable<GridViewColumn> columns)
        {
            foreach (var column in columns.ToList())
                Add(column);
        }
    }
}
