/*
 * Declares a picker window over a dsdDynamicRefPicklistPickerData, with a title and three column
 * toggles. It is launched as a routed event handler and exposes a nullable SelectedRefID.
 */
using System;

namespace BRIVOVEX.Core.RefPicklist
{
    public interface ISupportDynamicPickerWindow
    {
        string Title { get; set; }
        bool ShowCol1 { get; set; }
        bool ShowCol2 { get; set; }
        bool ShowCol3 { get; set; }

        dsdDynamicRefPicklistPickerData Data { get; }
        Nullable<long> SelectedRefID { get; }
        void LaunchWindow(object sender, System.Windows.RoutedEventArgs e);
    }
}
