using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.Diagrams;
using Telerik.Windows.Controls.Diagrams.Extensions;
using BRIVOVEX.Core.Utility;
using MsgBox = BRIVOVEX.Core.Utility.MsgBox;
using Telerik.Windows.Diagrams.Core;
using BRIVOVEX.Core.BIE.Steps;
using BRIVOVEX.Core.DataManager;
using System.Collections.Specialized;

namespace BRIVOVEX.Core.BIE
{
    /// <summary>
    /// Interaction logic for DiagramEditor.xaml
    /// </summary>
    public partial class DiagramEditor : Window
    {
        /// <summary>
        /// Stays null until the last deserialized shape has loaded.
        /// </summary>
        private string _originalXML;

        /// <summary>
        /// Data used by diagram steps to input or validate data with.
        /// </summary>
        private dsdSteps _stepsData = null;

        /// <summary>
        /// BIEManager that handles all saving to database.
        /// </summary>
        private BIEManager _manager = null;

        /// <summary>
        /// Used to keep track of window open state so users can't open it more than once.
        /// </summary>
        private ReferenceDataViewer dataViewer = null;

        /// <summary>
        /// Data structure for the validation control to present and manage validation entries.
        /// </summary>
        private dsdValidation _validationData = null;

        // Tracks Shapes that have been loaded so when a case is deleted any flowchart steps found on that case can be removed as well.
        private HashSet<RadDiagramShape> _shapeLoadTracker = new HashSet<RadDiagramShape>();

        /// <summary>
        /// Set by Drop and read by the next Shape_Loaded to tell a dropped shape from a
        /// deserialized one.
        /// </summary>
        private bool _isDiagramDrop = false;

        /// <summary>
        /// User Interface for working with a BIE Diagram
        /// </summary>
        public DiagramEditor()
        {
            InitializeComponent();
            // DiagramConstants is static, so this grid size applies to every diagram in the
            // process.
            DiagramConstants.RoutingGridSize = 60;

            Gallery bieGallery = new Gallery()
            {
                Header = "BIE"
            };
            RadDiagramShape shape = new AuditLogStepShape();
            bieGallery.Items.Add(new GalleryItem("Audit Log", shape));

            shape = new DecisionStepShape();
            bieGallery.Items.Add(new GalleryItem("Decision", shape));

            shape = new LoopStepShape();
            bieGallery.Items.Add(new GalleryItem("Loop", shape));

            shape = new ValidationStepShape();
            bieGallery.Items.Add(new GalleryItem("Validation", shape));

            shape = new StartStepShape();
            bieGallery.Items.Add(new GalleryItem("Start", shape));

            shape = new EndStepShape();
            bieGallery.Items.Add(new GalleryItem("End", shape));

            // Custom steps from the cache follow the built-in shapes in the gallery.
            foreach (GalleryItem user in BIECache.CustomSteps)
            {
                bieGallery.Items.Add(user);
            }

            galleryControl.Items.Add(bieGallery);
        }

        private string _diagramLayoutData;
        public string DiagramLayoutData
        {
            get
            {
                // Serializes the current diagram on every read instead of returning the stored
                // field.
                return diagram.Save();
            }
            set
            {
                _diagramLayoutData = value;
            }
        }

        /// <summary>
        /// Sets the BIEManager used to load and save the diagram.
        /// </summary>
        public void SetManager(BIEManager Manager)
        {
            _manager = Manager;
            // Shapes load from and save into the same dataset the manager saves.
            _stepsData = _manager._payload.Data;
            _validationData = new dsdValidation();
        }

        private void window_Loaded_1(object sender, RoutedEventArgs e)
        {
            // Load the diagram data.
            diagram.Load(_manager.Payload.Data.BIEFlowchart[0].DiagramData);

            // Bind to the Validation Control with the Validation Data.
            ctlValidationControl.SetValidationData(_validationData);

            // Monitor diagram changes so we know when steps were deleted.
            diagram.ItemsChanged += new EventHandler<DiagramItemsChangedEventArgs>(diagram_ItemsChanged);

            // Setup any security settings we may need.
            SetUserControlAccess();
        }

        private void window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // Check if the diagram changed -- Only supports diagram changes atm.
            try
            {
                string newXML = diagram.Save();
                if (newXML != _originalXML)
                {
                    // Validate the Diagram to know if we need to display a window.
                    Validate();

                    // There are validation errors or warnings, ask the
                    //   user if they wish to save.
                    if (_validationData.HasValidationErrors() || _validationData.HasValidationWarnings())
                    {
                        // Show the validation window we got issues saving.
                        ShowValidationWindow();

                        MessageBoxResult result = MsgBox.MsgBox.Show(this, "There are validation errors or warnings, do you wish to save these changes anyway?", "Save Changes", MessageBoxButton.YesNoCancel);
                        switch (result)
                        {
                            // Yes, save the diagram.
                            case MessageBoxResult.Yes:
                                // The XML already saved for the comparison is reused, so what is
                                // stored matches what was checked.
                                _manager.Payload.Data.BIEFlowchart[0].DiagramData = newXML;
                                _manager.Save(true);
                                break;
                            case MessageBoxResult.No:
                                // RejectChanges rolls back every table in the payload, including
                                // step data written by Validate above.
                                _manager.Payload.Data.RejectChanges();
                                break;
                            case MessageBoxResult.Cancel:
                                // Cancelling keeps the window open with the unsaved diagram.
                                e.Cancel = true;
                                break;
                        }

                        // No validation errors, simply save and close
                    }
                    else
                    {
                        _manager.Payload.Data.BIEFlowchart[0].DiagramData = newXML;
                        _manager.Save(true);
                    }
                }
            }
            catch (Exception ex)
            {
                if (MsgBox.MsgBox.Show(this, "The diagram changes could not be saved: " + ex.Message + "\nDo you wish to close without saving?", "Save Changes", MessageBoxButton.YesNo) != MessageBoxResult.Yes)
                    e.Cancel = true;
            }
        }

        private void window_Closed_1(object sender, EventArgs e)
        {
            // The lock stays with the BIEManager: the flowchart viewer that opened this editor is
            // still open, saves with that lock, and releases it when it closes (BIEManager.Close).
        }

        /// <summary>
        /// Load the step data for each shape as the diagram is deserialized.
        /// </summary>
        private void diagram_ShapeDeserialized_1(object sender, ShapeSerializationRoutedEventArgs e)
        {
            ((RadDiagramShape)e.Shape).Loaded += Shape_Loaded;

            // Each step shape fills itself from the row whose GUID equals its Id.
            if (e.Shape is IFlowchartStepUI)
                ((IFlowchartStepUI)e.Shape).LoadStep(_stepsData, e.Shape.Id);

            _shapeLoadTracker.Add((RadDiagramShape)e.Shape);
        }

        private void Shape_Loaded(object sender, RoutedEventArgs e)
        {
            RadDiagramShape shape = (RadDiagramShape)sender;
            // Unsubscribed at once so this logic runs one time per shape, even if the shape is
            // loaded again.
            shape.Loaded -= Shape_Loaded;

            // Make sure only 1 Start step is allowed to be created.
            if (shape is StartStepShape)
            {
                // The count includes this shape, so 2 means a Start already existed and the new
                // one is removed.
                var shapecount = diagram.Shapes.Where(x => x.GetType() == shape.GetType()).Count();
                if (shapecount > 1)
                {
                    MsgBox.MsgBox.Show("Only 1 Start Step is Allowed!");
                    diagram.RemoveShape(shape);
                    _isDiagramDrop = false;
                    return;
                }
            }

            if (shape is IFlowchartStepUI)
            {
                // Only a shape that arrived by drop gets automatic connections. Every step shape
                // is then given a fresh empty dsdBIECase.
                if (_isDiagramDrop) ((IFlowchartStepUI)shape).CreateConnections(diagram, shape);
                ((IFlowchartStepUI)shape).SetData(new dsdBIECase());
            }
            else if (_isDiagramDrop)
            {
                // Dropped non-step shapes get a True and a False outgoing connection.
                BIEHelper.CreateTrueConnection(diagram, shape, "True");
                BIEHelper.CreateFalseConnection(diagram, shape, "False");
            }
            // Reset after every loaded step or non-step shape, so a later load from
            // deserialization does not count as a drop.
            _isDiagramDrop = false;

            // Every deserialized shape waits in the tracker until its Loaded fires, so once the
            // tracker is empty the saved XML becomes the baseline that Closing compares against,
            // including connections made during load.
            if (_shapeLoadTracker.Remove(shape) && _shapeLoadTracker.Count == 0)
                _originalXML = diagram.Save();
        }

        /// <summary>
        /// Save BIE Steps
        /// </summary>
        private void diagram_ShapeSerialized_1(object sender, ShapeSerializationRoutedEventArgs e)
        {
            if (e.Shape is IFlowchartStepUI)
                ((IFlowchartStepUI)e.Shape).SaveStep(_stepsData, e.Shape, (RadDiagram)sender);
        }

        /// <summary>
        /// Detect when a diagram shape was deleted
        /// </summary>
        private void diagram_ItemsChanged(object sender, DiagramItemsChangedEventArgs e)
        {
            if (e.Action == NotifyCollectionChangedAction.Remove)
            {
                // Only step shapes have data rows, so other removed items are ignored.
                var items = e.OldItems.Where(i => i is IFlowchartStepUI);
                foreach (IFlowchartStepUI item in items)
                    DeleteStep(item);
            }
        }

        // Manipulations without a connection are marked as handled.
        private void diagram_ConnectionManipulationStarted_1(object sender, ManipulationRoutedEventArgs e)
        {
            if (e.Connection == null)
                e.Handled = true;
        }

        private void diagram_Drop_1(object sender, DragEventArgs e)
        {
            _isDiagramDrop = true;
        }

        private void diagram_ConnectionSerialized_1(object sender, ConnectionSerializationRoutedEventArgs e)
        {
            Console.WriteLine();
            Console.WriteLine(((RadDiagramConnection)e.OriginalSource).Source);
        }

        #region Save and Validate Functions
        /// <summary>
        /// Save any changes made to diagram. 
        /// </summary>
        private void cmdSave_Click_1(object sender, RoutedEventArgs e)
        {
            // Validate the diagram and either save or wait to hear back from user.
            Validate();
            if (_validationData.HasValidationErrors() || _validationData.HasValidationWarnings())
            {
                // There are validation errors or warnings, ask the
                //   user if they wish to save.
                {
                    ShowValidationWindow();

                    // Unlike closing, there is no Cancel here. Answering No leaves the changes
                    // unsaved and the pane open.
                    if (MsgBox.MsgBox.Show(this, "There are validation errors or warnings, do you wish to save these changes anyway?", "Save Changes", MessageBoxButton.YesNo) == MessageBoxResult.Yes)
                    {
                        _manager.Payload.Data.BIEFlowchart[0].DiagramData = diagram.Save();
                        _manager.Save(true);
                    }
                }
            }
            else
            {
                // No validation errors, simply save and close
                HideValidationWindow();

                _manager.Payload.Data.BIEFlowchart[0].DiagramData = diagram.Save();
                _manager.Save(true);
            }
        }

        private void cmdReferenceData_Click(object sender, RoutedEventArgs e)
        {
            // Only one viewer is open per editor. Later clicks reuse it while it is open; once
            // closed, the next click opens a new one.
            if (dataViewer == null || !dataViewer.IsLoaded)
            {
                dataViewer = new ReferenceDataViewer(BIECache.ReferenceData);
                dataViewer.Closed += (s, args) => dataViewer = null;
                dataViewer.Show();
            }
            else
            {
                dataViewer.BringIntoView();
            }
        }

        private void splitValidations_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // With the 4 high splitter the cutoff is 19. The initial 22 row collapses to 4, and a
            // 4 row opens to 150.
            if (grdValidationRow.Height.Value <= splitValidations.Height + 15)
                grdValidationRow.Height = new GridLength(150);
            else
                grdValidationRow.Height = new GridLength(splitValidations.Height);
        }

        private void cmdValidate_Click(object sender, RoutedEventArgs e)
        {
            Validate();

            // There are validation errors or warnings, ask the
            //   user if they wish to save.
            if (_validationData.HasValidationErrors() || _validationData.HasValidationWarnings())
                ShowValidationWindow();
            else
                HideValidationWindow();
        }
        #endregion

       

        
        private void diagram_ConnectionManipulationCompleted_1(object sender, ManipulationRoutedEventArgs e)
        {
        }


        private void diagram_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Tag holds the single selected item that supports a header and is cleared on any
            // other selection.
            diagram.Tag = null;
            if (e.AddedItems.Count == 1 && e.AddedItems[0] is ISupportDiagramHeader)
                diagram.Tag = e.AddedItems[0];
        }

        private void diagram_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (diagram.Tag is RadDiagramShape)
            {
                RadDiagramShape shape = (RadDiagramShape)diagram.Tag;
                // Tag is read as a nullable bool, so a missing or non-bool Tag gives null. F2
                // turns false into true and turns null or true into false.
                bool? readOnly = shape.Tag as bool?;
                bool allowEdit = readOnly.HasValue && !readOnly.Value;

                if (e.Key == Key.F2)
                    shape.Tag = allowEdit;
            }
        }

        private void cmdDelete_Click(object sender, RoutedEventArgs e)
        {
            // Walk backwards because each removal shifts the later indexes. Each item gets its own
            // undo command, so one undo restores one item, and each lambda captures the item
            // declared in its own iteration.
            for (int i = diagram.Items.Count - 1; i >= 0; i--)
            {
                RadDiagramItem item = (RadDiagramItem)diagram.Items[i];

                if (item.IsSelected)
                {
                    UndoableDelegateCommand command = new UndoableDelegateCommand("delete",
                        (x) => diagram.Items.Remove(item),
                        (y) => diagram.Items.Add(item),
                        null);
                    diagram.UndoRedoService.ExecuteCommand(command);
                }
            }
        }

        #region Custom Functions
        public void ShowValidationWindow()
        {
            grdValidations.Visibility = Visibility.Visible;
            // Only grows the pane, never shrinks a taller one.
            if (grdValidationRow.Height.Value < 150)
                grdValidationRow.Height = new GridLength(150);
        }

        public void HideValidationWindow()
        {
            // 22 matches the row height set in the XAML.
            grdValidationRow.Height = new GridLength(22);
            grdValidations.Visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// Sets security access for steps by manipulating user controls.
        /// </summary>
        private void SetUserControlAccess()
        {
            if (_manager.ReadOnly)
            {
                cmdSave.IsEnabled = false;
            }
        }

        private void Validate()
        {
            // Validation first writes every step shape into the payload, so validating changes the
            // dataset even when nothing is saved.
            foreach (var shape in diagram.Shapes)
            {
                if (shape is IFlowchartStepUI)
                    ((IFlowchartStepUI)shape).SaveStep(_manager._payload.Data, shape, diagram);
            }

            // Cleared before checking so entries from earlier runs do not pile up.
            _validationData.Clear();
            ValidateSteps();
            ValidateDiagramConnections();
        }

        private void ValidateSteps()
        {
        }

        /// <summary>
        /// Delete a step from the datatable by calling delete on the row.
        /// </summary>
        private void DeleteStep(IFlowchartStepUI step)
        {
            // The step row's GUID matches the shape Id, and rows already deleted are ignored.
            dsdSteps.BIEFlowchartStepRow row = _manager.Payload.Data.BIEFlowchartStep.Where(x => x.RowState!=DataRowState.Deleted && x.GUID == ((RadDiagramShape)step).Id).FirstOrDefault();
            if (row != null)
            {
                // Reset True GUIDs
                var gdl = _manager.Payload.Data.BIEFlowchartStep.Where(x => x.RowState != DataRowState.Deleted && x.TrueFlowchartStepGUID != "" && x.TrueFlowchartStepGUID == row.GUID);
                foreach (var gr in gdl)
                    gr.TrueFlowchartStepGUID = "";

                // Reset False GUIDs
                var gfl = _manager.Payload.Data.BIEFlowchartStep.Where(x => x.RowState != DataRowState.Deleted && x.FalseFlowchartStepGUID != "" && x.FalseFlowchartStepGUID == row.GUID);
                foreach (var gr in gfl)
                    gr.FalseFlowchartStepGUID = "";

                row.Delete();
            }
        }

        private void ValidateDiagramConnections()
        {
            if (diagram == null)
            {
                _validationData.AddValidation(ValidationType.Warning, "BIE Error", "Diagram is null.");
            }

            foreach (var connection in diagram.Connections)
            {
                // Warnings
                bool hasWarning = false;
                // The three checks exclude each other, so each connection adds at most one
                // warning.
                if (connection.Target == null && connection.Source != null)
                {
                    _validationData.AddValidation(ValidationType.Warning, "Connection Error", "Connection does not have a Target.");
                    hasWarning = true;
                }
                if (connection.Target != null && connection.Source == null)
                {
                    _validationData.AddValidation(ValidationType.Warning, "Connection Error", "Connection does not have a Source.");
                    hasWarning = true;
                }
                if (connection.Target == null && connection.Source == null)
                {
                    _validationData.AddValidation(ValidationType.Warning, "Connection Error", "Connection does not have a Target or Source.");
                    hasWarning = true;
                }

                // Flagged connections are drawn dashed, and null restores a solid stroke once a
                // connection is fixed.
                if (hasWarning)
                {
                    ((RadDiagramConnection)connection).StrokeDashArray = new DoubleCollection() { 2 };
                }
                else
                    ((RadDiagramConnection)connection).StrokeDashArray = null;
            }
        }
        #endregion
    }
}
