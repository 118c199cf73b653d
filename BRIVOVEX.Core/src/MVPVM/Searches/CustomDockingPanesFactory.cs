/*
 * Telerik pane factory for a RadDocking whose panes are generated from items. For a GridTabVM it
 * builds a closable, floatable document pane that hosts a new AdhocGrid with the view model as its
 * DataContext, binds selection and header to the view model, and hands the grid back to the view
 * model. Lookup finds a pane by comparing its header text with the view model's AdhocTemplateName,
 * so template names must differ between tabs; with duplicates the first matching pane is used.
 * Other item types are passed to the base factory on creation.
 */
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Documents;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.Docking;
using Telerik.Windows.Controls.GridView;
using BRIVOVEX.Core.MVPVM.ViewModels;

namespace BRIVOVEX.Core.MVPVM.Searches
{
    public class CustomDockingPanesFactory : DockingPanesFactory
    {
        protected override RadPane CreatePaneForItem(object item)
        {
            var vm = item as GridTabVM;
            if (vm != null) 
            {
                RadPane pane = new RadDocumentPane();
                pane.IsActive = true;
                pane.CanUserClose = true;
                pane.CanFloat = true;
                pane.Tag = "Center";
                // Layout serialization identifies this pane by the template name.
                RadDocking.SetSerializationTag(pane, vm.AdhocTemplateName);

                // The AdornerDecorator gives the grid its own adorner layer, and its DataContext
                // lets AdhocGrid inherit the view model.
                var tempdec = new AdornerDecorator();
                tempdec.DataContext = item;
                pane.Content = tempdec;
                tempdec.Child = new AdhocGrid();

                var binIsSelected = new Binding();
                binIsSelected.Source = vm;
                binIsSelected.Path = new PropertyPath("IsSelected");
                binIsSelected.Mode = BindingMode.TwoWay;
                binIsSelected.UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged;
                pane.SetBinding(RadPane.IsSelectedProperty, binIsSelected);

                var binAdhocTemplateName = new Binding();
                binAdhocTemplateName.Source = vm;
                binAdhocTemplateName.Path = new PropertyPath("AdhocTemplateName");
                binAdhocTemplateName.Mode = BindingMode.TwoWay;
                binAdhocTemplateName.UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged;
                // The header follows AdhocTemplateName, which keeps GetPaneFromItem's header
                // comparison in step when the template is renamed.
                pane.SetBinding(RadPane.HeaderProperty, binAdhocTemplateName);

                // The cast returns the AdhocGrid instance created just above.
                vm.ParentGrid = (AdhocGrid)tempdec.Child;

                return pane;
            }
            else
                return base.CreatePaneForItem(item);
        }

        protected override RadPane GetPaneFromItem(RadDocking radDocking, object item)
        {
            var vm = item as GridTabVM;
            if (vm != null)
            {
                // FirstOrDefault yields null when no pane header matches, and null is returned to
                // the caller.
                var pane = radDocking.Panes.Where(p => p.Header.ToString() == vm.AdhocTemplateName).FirstOrDefault();
                if (pane != null)
                    pane.IsSelected = vm.IsSelected;
                return pane;
            }
            else
                return new RadPane();
        }

        protected override void RemovePane(RadPane pane)
        {
            base.RemovePane(pane);
        }
    }
}
