/*
 * A WPF dialog lets the user pick one build of a named build definition, and value converters turn
 * module keys and deployment IDs into display text. A caller sets BuildDefinitionName before the
 * window loads. On Loaded, the dialog asks the deployment service for that definition's builds and
 * binds the list to the cvsBuildList collection view. Double-click or Select stores the chosen row
 * in SelectedBuild, sets DialogResult to true and switches to a wait cursor; Cancel sets it to
 * false. The converters search lists returned by Helpers3 and work one way only.
 */
#pragma warning disable 1591

namespace BRIVOVEX.Core.Deployment.Admin {
    
    
    /// <summary>
    /// BuildSelection
    /// </summary>
    public partial class BuildSelection : System.Windows.Window, System.Windows.Markup.IComponentConnector {
        
        /// <summary>
        /// Read once, in the Loaded handler, so it must be assigned before the window is shown.
        /// </summary>
        public string BuildDefinitionName { get; set; }
        
        /// <summary>
        /// Stays at whatever value it held if the dialog is cancelled or closed without a choice.
        /// </summary>
        public BuildInfo SelectedBuild { get; set; }
        
        public BuildSelection() {
            InitializeComponent();
            this.Loaded += BuildSelection_Loaded;
        }
        
        private void BuildSelection_Loaded(object sender, System.Windows.RoutedEventArgs e) {
            // Unsubscribing first means the service call runs at most once, even if Loaded fires
            // again for this window.
            this.Loaded -= BuildSelection_Loaded;
            // The call runs synchronously on the UI thread, so the window does not respond until
            // it returns, and any exception from it is not caught here.
            BRIVOVEX.Core.Deployment.IDeployment3 c = BRIVOVEX.Core.Utility.WCF.Create<BRIVOVEX.Core.Deployment.IDeployment3>();
            System.Collections.Generic.List<BuildInfo> builds = c.GetBuildInfo(BRIVOVEX.Core.Utility.Cache.SessionToken, BuildDefinitionName);
            ((System.Windows.Data.CollectionViewSource)this.FindResource("cvsBuildList")).Source = builds;
        }
        
        private void grdBuildList_MouseDoubleClick(object sender, System.Windows.Input.MouseButtonEventArgs e) {
            // A double-click on the header or empty grid space with nothing selected leaves the
            // dialog open and unchanged.
            if (grdBuildList.SelectedItem == null) return;
            DialogResult = true;
            SelectedBuild = (BuildInfo)grdBuildList.SelectedItem;
            // The wait cursor stays in effect after the dialog closes until some other code clears
            // Mouse.OverrideCursor.
            System.Windows.Input.Mouse.OverrideCursor = System.Windows.Input.Cursors.Wait;
        }
        
        private void Select_Click(object sender, System.Windows.RoutedEventArgs e) {
            // The Select button requires a row to be selected; the double-click handler ignores
            // the click when no row is selected.
            if ((grdBuildList.SelectedItems.Count > 0) == false) {
                BRIVOVEX.Core.Utility.MsgBox.MsgBox.Show("You must select one item from the list of available builds to continue.", "Missing Build Selection", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Hand);
                return;
            }
            DialogResult = true;
            SelectedBuild = (BuildInfo)grdBuildList.SelectedItem;
            System.Windows.Input.Mouse.OverrideCursor = System.Windows.Input.Cursors.Wait;
            Close();
        }
        
        private void Cancel_Click(object sender, System.Windows.RoutedEventArgs e) {
            DialogResult = false;
            Close();
        }
    }
}

namespace BRIVOVEX.Core.Deployment {
    using System;
    
    
    /// <summary>
    /// ReleaseData
    /// </summary>
    [System.Runtime.Serialization.DataContractAttribute()]
    public class ReleaseData {
        
        /// <summary>
        /// Serialized together as one WCF data contract, so the release dataset travels with its
        /// lock token and validation results.
        /// </summary>
        [System.Runtime.Serialization.DataMemberAttribute()]
        public BRIVOVEX.Core.Deployment.dsdRelease Data;
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string LockToken = "";
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public BRIVOVEX.Core.Validations.ValidationCollection Validation;
    }
}

namespace BRIVOVEX.Core.Deployment.Converters {
    
    /// <summary>
    /// ModuleKeyToModuleInfo
    /// </summary>
    [System.Windows.Data.ValueConversionAttribute(typeof(long), typeof(string))]
    public class ModuleKeyToModuleInfo : System.Windows.Data.IValueConverter {
        
        public object Convert(object value, System.Type targetType, object parameter, System.Globalization.CultureInfo culture) {
            // The key is matched as text against ModuleKey, even though the attribute declares a
            // long source type.
            string moduleKey = value.ToString();
            if ((string.IsNullOrEmpty(moduleKey) == true)) return "";
            // Each conversion fetches the module list again and returns the first row whose key
            // matches, or null.
            BRIVOVEX.Core.Module.dsdModule.ModuleRow foundRow = System.Linq.Enumerable.FirstOrDefault<BRIVOVEX.Core.Module.dsdModule.ModuleRow>(System.Linq.Enumerable.Where<BRIVOVEX.Core.Module.dsdModule.ModuleRow>(BRIVOVEX.Core.Deployment.Helpers3.GetAllModules().Module, x => x.ModuleKey == moduleKey));
            // For a found row this gives six lines, for example "Dashboard Title: X",
            // "Description: Y", "Permission: P (Requires User Account Link)", "Assembly: A",
            // "Class: *** NONE SPECIFIED ***". The suffix appears only when the link flag is set,
            // and an empty assembly or class shows the placeholder.
            if ((foundRow != null)) return ("Dashboard Title: " + (foundRow.DashboardTitle + ("\r\nDescription: " + (foundRow.Description + ("\r\nPermission: " + (foundRow.PermissionKey + ((foundRow.RequiresUserAccountLink == true) ? " (Requires User Account Link)" : ""))))))) + ("\r\nAssembly: " + (((string.IsNullOrEmpty(foundRow.DashboardAssembly) == false) ? foundRow.DashboardAssembly : "*** NONE SPECIFIED ***") + ("\r\nClass: " + ((string.IsNullOrEmpty(foundRow.DashboardClass) == false) ? foundRow.DashboardClass : "*** NONE SPECIFIED ***"))));
            return "";
        }
        
        /// <summary>
        /// Conversion is display-only; nothing is written back to the source.
        /// </summary>
        public object ConvertBack(object value, System.Type targetType, object parameter, System.Globalization.CultureInfo culture) {
            return null;
        }
    }
    
    /// <summary>
    /// DeploymentIDToDeploymentInfo
    /// </summary>
    [System.Windows.Data.ValueConversionAttribute(typeof(long), typeof(string))]
    public class DeploymentIDToDeploymentInfo : System.Windows.Data.IValueConverter {
        
        public object Convert(object value, System.Type targetType, object parameter, System.Globalization.CultureInfo culture) {
            long deploymentID = 0;
            // A value that does not parse as a long, for example "abc", shows the not-found
            // message, while "0" or "-5" falls through to the blank result below.
            if ((long.TryParse(System.Convert.ToString(value), out deploymentID) == false)) return " *** Deployment Info Not Found ***";
            if ((deploymentID <= 0)) return "";
            BRIVOVEX.Core.Deployment.dsdAvailDeployments3.DeploymentRow foundRow = System.Linq.Enumerable.FirstOrDefault<BRIVOVEX.Core.Deployment.dsdAvailDeployments3.DeploymentRow>(System.Linq.Enumerable.Where<BRIVOVEX.Core.Deployment.dsdAvailDeployments3.DeploymentRow>(BRIVOVEX.Core.Deployment.Helpers3.GetAllDeployments().Deployment, x => x.DeploymentID == deploymentID));
            // The release date uses a 12-hour clock with an AM/PM marker, for example "03/07/2021
            // 02:05:09 PM".
            if ((foundRow != null)) return ("Description: " + (foundRow.Description + ("\r\nVersion: " + (foundRow.Version + ("\r\nIs Active: " + ((foundRow.IsActive == true) ? "TRUE" : "FALSE"))))) + ("\r\nRelease Date: " + foundRow.ReleaseDate.ToString("MM/dd/yyyy hh:mm:ss tt")));
            return "";
        }
        
        public object ConvertBack(object value, System.Type targetType, object parameter, System.Globalization.CultureInfo culture) {
            return null;
        }
    }
    
    /// <summary>
    /// DeploymentIDToIsActive
    /// </summary>
    [System.Windows.Data.ValueConversionAttribute(typeof(long), typeof(string))]
    public class DeploymentIDToIsActive : System.Windows.Data.IValueConverter {
        
        public object Convert(object value, System.Type targetType, object parameter, System.Globalization.CultureInfo culture) {
            long deploymentID = 0;
            // Unlike the info converter, an unparseable value, a non-positive ID and a missing row
            // all give the same "FALSE" text.
            if ((long.TryParse(System.Convert.ToString(value), out deploymentID) == false)) return "FALSE";
            if ((deploymentID <= 0)) return "FALSE";
            BRIVOVEX.Core.Deployment.dsdAvailDeployments3.DeploymentRow foundRow = System.Linq.Enumerable.FirstOrDefault<BRIVOVEX.Core.Deployment.dsdAvailDeployments3.DeploymentRow>(System.Linq.Enumerable.Where<BRIVOVEX.Core.Deployment.dsdAvailDeployments3.DeploymentRow>(BRIVOVEX.Core.Deployment.Helpers3.GetAllDeployments().Deployment, x => x.DeploymentID == deploymentID));
            if ((foundRow != null)) return ((foundRow.IsActive == true) ? "TRUE" : "FALSE");
            return "FALSE";
        }
        
        public object ConvertBack(object value, System.Type targetType, object parameter, System.Globalization.CultureInfo culture) {
            return null;
        }
    }
}

#pragma warning restore 1591
