/*
 * Holds two small grid helpers. One is a plain template descriptor whose ToString gives its
 * display name. The other is a data template selector that picks the watch-list cell template only
 * for rows whose watch-list column reads true.
 */
using BRIVOVEX.Core.AdhocReport.Admin;
using System;
using System.Data;
using BRIVOVEX.Core.Utility;
using System.Windows.Controls;
using System.Windows;

namespace BRIVOVEX.Core.AdhocReport.DynamicGrid
  {
  public class TEMPLATEITEM
    {
    public string Name;
    public string Description;
    public string DisplayName;

    public bool IsUserTemplate;
    public bool IsSharedTemplate;
    public bool IsSystemTemplate;

    public override string ToString() { return (DisplayName); }
    }




  public class WatchListCellTemplateSelector : DataTemplateSelector
    {
    public override DataTemplate SelectTemplate(object item, DependencyObject container)
      {
      DataTemplate template = WatchListCellEmptyTemplate;
      DataRowView drv = item as DataRowView;
      if (drv != null)
        {
        // Any casing of "true" matches. Items that are not a DataRowView, and rows with any other
        // value, get the empty template.
        if (drv.Row[Cache.WatchListColumnName].ToString().ToLower() == "true")
          template = WatchListCellTemplate;
        }
      return template;
      }

    public DataTemplate WatchListCellTemplate { get; set; }

    public DataTemplate WatchListCellEmptyTemplate { get; set; }
    }
  }
