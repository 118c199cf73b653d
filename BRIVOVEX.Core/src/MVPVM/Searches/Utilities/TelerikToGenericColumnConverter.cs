/*
 * One-way converter from an ObservableCollection of GenericGridColumn to a new
 * ObservableCollection of Telerik GridViewDataColumn, one column per item in the same order. Any
 * other input, including null, yields null, and ConvertBack throws.
 */
using BRIVOVEX.Core.MVPVM.Searches.Utilities;
using System;
using System.Collections.ObjectModel;

namespace BRIVOVEX.Core.MVPVM.Searches.Utilities
{
    public class TelerikToGenericColumnConverter : System.Windows.Data.IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value is ObservableCollection<GenericGridColumn>)
            {
                ObservableCollection<GenericGridColumn> genericCols = (ObservableCollection<GenericGridColumn>)value;
                ObservableCollection<Telerik.Windows.Controls.GridViewDataColumn> telerikCols = new ObservableCollection<Telerik.Windows.Controls.GridViewDataColumn>();
                foreach (GenericGridColumn col in genericCols)
                {
                    // Fresh column objects are built on every conversion, so earlier results are
                    // never reused.
                    Telerik.Windows.Controls.GridViewDataColumn telerikCol = new Telerik.Windows.Controls.GridViewDataColumn();
                    // The DataMemberBinding string becomes the binding path, resolved against each
                    // row item.
                    telerikCol.DataMemberBinding = new System.Windows.Data.Binding(col.DataMemberBinding);
                    telerikCol.Tag = col.Tag;
                    telerikCol.UniqueName = col.UniqueName;
                    telerikCol.Header = col.Header;
                    telerikCol.ToolTip = col.ToolTip; 
                    // Visibility and DisplayIndex are copied too, so the new column keeps the
                    // described position and shown state.
                    telerikCol.DataContext = col.DataContext;
                    telerikCol.IsFilterable = col.IsFilterable;
                    telerikCol.IsVisible = col.IsVisible;
                    telerikCol.DisplayIndex = col.DisplayIndex;
                    telerikCols.Add(telerikCol);
                }
                return telerikCols;
            }
            return null;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
