/*
 * A dialog lets the user choose which default properties appear as value rows. It edits the
 * fabricated dataset the caller passes in, so the caller sees every change. SetDataBindings must
 * run before ShowDialog: it ticks each stored default and binds the list. OK saves the whole
 * dataset through the property service and marks the ticked rows as available. Cancel unticks rows
 * that were not available before the dialog opened, and the caller reads DialogResult.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

using BRIVOVEX.Core.Part;
using BRIVOVEX.Core.Utility;

namespace BRIVOVEX.Core.Profile.Defaults
{
    public partial class ProfileDefaultsFieldSelection : Window
    {
        private CollectionViewSource _cvsColList;
        private dsdFabricatedData _fabData;

        public dsdFabricatedData FabricatedData
        {
            get {
                return _fabData;
            }
        }
        
        public ProfileDefaultsFieldSelection()
        {
            InitializeComponent();

            this._cvsColList = (CollectionViewSource)this.FindResource("cvsColList");
        }

        public void SetDataBindings(ProfileDefaultValuesPayload payload, dsdFabricatedData fabricatedData)
        {
            this._fabData = fabricatedData;

            IPropertyRef propService = WCF.Create<IPropertyRef>();
            dsdPropertyRef data = propService.LoadDefaults(Cache.SessionToken, payload.DatabasePrefix, payload.TableName);

            var propRows = (dsdPropertyRef.PropertyRow[])data.Tables[0].Select();

            // Check checked items based on currently selected fields
            foreach (var prop in propRows)
            {
                // First throws if no available property has the stored name, so every stored
                // default must already be in AvailableProperties before this runs.
                var field = this._fabData.AvailableProperties.Where(p => p.PropertyName.Equals(prop.PropertyName)).First();
                field.IsAvailable = true;
                field.IsSelected = true;
            }

            DataSetHelper.SetDataSource(this._cvsColList, this._fabData.AvailableProperties);
        }

        private void cmdOK_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = true;

            IPropertyRef propService = WCF.Create<IPropertyRef>();
            propService.SaveDefaults(Cache.SessionToken, this._fabData);

            foreach (var field in this._fabData.AvailableProperties.Where(i => i.IsSelected == true))
                field.IsAvailable = true;
            
            this.Close();
        }

        private void cmdCancel_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
            // Restore IsSelected to state before dialog was shown
            foreach (var field in this._fabData.AvailableProperties.Where(i => i.IsSelected == true))
            {
                // A row ticked only in this dialog still has IsAvailable false, which is how it is
                // told apart from rows that were already selected.
                if (!field.IsAvailable)
                    field.IsSelected = false;
            }
            this.Close();
        }

        
    }
}
