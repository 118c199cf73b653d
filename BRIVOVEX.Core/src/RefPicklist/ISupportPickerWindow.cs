/*
 * Has the same shape as the dynamic picker but works over a dsdRefPicklist, with name, description
 * and favorites toggles and a nullable SelectedRefID.
 */
using System;
namespace BRIVOVEX.Core.RefPicklist
{
    public interface ISupportPickerWindow
    {
        string Title { get; set; }
        bool ShowName { get; set; }
        bool ShowDescription { get; set; }
        bool ShowFavorites { get; set; }

        dsdRefPicklist Data { get; }
        Nullable<long> SelectedRefID { get; }
        void LaunchWindow(object sender, System.Windows.RoutedEventArgs e);
    }
}
