/*
 * Hosts a single part in a popup window and handles its closing, saving, unsaved-changes marker,
 * sizing and validation pane. SetPart puts the part in initialControlContainer. Viewer must be set
 * before closing, resizing or dirty tracking, because those read its Manager and reserved sizes.
 * On close, pending text box edits and view sources are committed and the user is offered a save
 * when the manager supports saving and has changes. The manager is then closed inside a retry
 * loop, and only after that are the child parts in controlContainer closed. DirtyMainWindow hooks
 * row events so that each data change re-checks HasChanges and toggles an asterisk in the title.
 * ResizeMainWindow fits the window to the part, caps it at the primary screen and centres it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using BRIVOVEX.Core.DataManager;
using BRIVOVEX.Core.Manager;
using BRIVOVEX.Core.Part;
using BRIVOVEX.Core.Utility;
using BRIVOVEX.Core.Utility.MsgBox;
using System.Data;
using System.ComponentModel;
using System.Diagnostics;

namespace BRIVOVEX.Core.Viewer.PopupViewerLight
{
    public partial class MainWindow : Window {

        #region Private Member Variables

        /// <summary>
        /// Passed with the text to the watermark adorner, and may be null.
        /// </summary>
        private WatermarkFormatting _watermarkFormatting;
        /// <summary>
        /// When this is empty or only whitespace, ResizeMainWindow draws no watermark.
        /// </summary>
        private string _watermarkText = "";

        /// <summary>
        /// Holds the data sets whose tables carry the row handlers, so that UnDirtyMainWindow can
        /// detach from the same instances.
        /// </summary>
        private DataSet[] _dirtyDataSets;

        private IPart _part;
        private PopupViewerLight _viewer;
        /// <summary>
        /// True while the window is grown by ValReservedHeight for the validation pane, so that
        /// Grow and Shrink each take effect only once in turn.
        /// </summary>
        private bool _valGridAdjusted = false;

        #endregion

        public MainWindow() {
            InitializeComponent();
        }

        #region Overloaded Methods Set Grid Content
        /// <summary>
        /// The part must be a UIElement or the cast throws. CommitAllData and ResizeMainWindow
        /// treat child index 0 of initialControlContainer as the part.
        /// </summary>
        public void SetPart(IPart part) {
            _part = part;
            initialControlContainer.Children.Add((UIElement)_part);
        }

        public void SetIcon(string IconPath)
        {
            Uri uri = new Uri("pack://application:,,," + IconPath.Replace("pack://application:,,,", ""), UriKind.RelativeOrAbsolute);
            FileInfo fileInfo = new FileInfo(uri.AbsolutePath);

            // The match on the extension is case sensitive, so ".ICO" or any other extension
            // leaves Icon unchanged. Only the first decoded frame is used.
            switch (fileInfo.Extension)
            {
                case ".ico":
                    var iconDecoder = new IconBitmapDecoder(uri, BitmapCreateOptions.None, BitmapCacheOption.Default);
                    Icon = iconDecoder.Frames[0];
                    break;
                case ".png":
                    var pngDecoder = new PngBitmapDecoder(uri, BitmapCreateOptions.None, BitmapCacheOption.Default);
                    Icon = pngDecoder.Frames[0];
                    break;
            }
        }

        #endregion

        /// <summary>
        /// Only stores the values; the watermark appears or changes on the next ResizeMainWindow.
        /// </summary>
        public void SetWatermark(string watermarkText, WatermarkFormatting watermarkFormatting = null) {
            _watermarkText = watermarkText;
            _watermarkFormatting = watermarkFormatting;
        }

        internal PopupViewerLight Viewer {
            get { return _viewer; }
            set { _viewer = value; }
        }

        #region keySetup

        /// <summary>
        /// The fixed width of 250 makes long descriptions wrap onto several lines.
        /// </summary>
        private TextBlock GetDescriptionElement(String Description) {
            TextBlock tb = new TextBlock();
            tb.TextWrapping = TextWrapping.WrapWithOverflow;
            tb.Text = Description;
            tb.Width = 250;
            tb.Margin = new Thickness(2, 0, 5, 0);
            return tb;
        }

        /// <summary>
        /// Builds text such as "CTRL+S". Only a single modifier adds a prefix, so combined
        /// modifiers show the key alone. A null gesture gives an empty block of the same width.
        /// </summary>
        private TextBlock GetKeyComboElement(KeyGesture Gesture) {
            TextBlock tb = new TextBlock();
            tb.TextWrapping = TextWrapping.NoWrap;
            if (Gesture != null) {
                switch (Gesture.Modifiers) {
                    case ModifierKeys.Alt:
                        tb.Text += "ALT+";
                        break;
                       
                    case ModifierKeys.Control:
                        tb.Text += "CTRL+";
                        break;
                    case ModifierKeys.Shift:
                        tb.Text += "SHIFT+";
                        break;
                    case ModifierKeys.Windows:
                        tb.Text += "WIN+";
                        break;
                    case ModifierKeys.Alt | ModifierKeys.Control:
                        break;
                }

                // Digit keys show as "0" to "9" instead of their enum names such as "D0". Any
                // other key uses its enum name, for example Key.F5 gives "F5".
                switch (Gesture.Key) {
                    case Key.D0:
                        tb.Text += "0";
                        break;
                    case Key.D1:
                        tb.Text += "1";
                        break;
                    case Key.D2:
                        tb.Text += "2";
                        break;
                    case Key.D3:
                        tb.Text += "3";
                        break;
                    case Key.D4:
                        tb.Text += "4";
                        break;
                    case Key.D5:
                        tb.Text += "5";
                        break;
                    case Key.D6:
                        tb.Text += "6";
                        break;
                    case Key.D7:
                        tb.Text += "7";
                        break;
                    case Key.D8:
                        tb.Text += "8";
                        break;
                    case Key.D9:
                        tb.Text += "9";
                        break;
                    default:
                        tb.Text += Gesture.Key;
                        break;
                }
            }
            tb.Width = 50;
            tb.Margin = new Thickness(5, 0, 0, 0);
            return tb;
        }

        #endregion
       
        #region WindowMethods
       
            #region Window Events

            /// <summary>
            /// The manager is closed first, and child parts are closed only if that succeeded. A
            /// refusal at either step cancels the window close.
            /// </summary>
            private void wndMain_Closing(object sender, System.ComponentModel.CancelEventArgs e) {
                e.Cancel = !ManagerClose();
                if (!e.Cancel) {
                    e.Cancel = !(CloseAllOpenParts());
                }
            }

            /// <summary>
            /// Pushes the focused text box value to its source and restores its selection. It then
            /// refreshes the view sources of each IPart in controlContainer and of the main part,
            /// so pending edits reach the data before HasChanges or Save runs. It needs a child in
            /// initialControlContainer.
            /// </summary>
            private void CommitAllData() {
                CurrentTextBoxHelper.UpdateCurrentTextBoxSource(true);
                CurrentTextBoxHelper.RestoreCurrentTextBoxSelection();

                IPart ipart;

                foreach (UIElement el in this.controlContainer.Children) {
                    if (el is IPart) {
                        ipart = (IPart)el;
                        if (ipart is FrameworkElement) DataSetHelper.RefreshViewSource(((FrameworkElement)ipart).DataContext);
                    }
                }
                ipart = (IPart)initialControlContainer.Children[0];
                DataSetHelper.RefreshViewSource(((FrameworkElement)ipart).DataContext);
            }

            private Boolean CloseAllOpenParts() {
                if (!UIHelper.CloseChildrenParts(controlContainer)) return false;
                return true;
            }

            /// <summary>
            /// Returns true when the window may close. The save prompt appears only when the
            /// manager is ISupportSave, has changes and is not read-only. Cancel keeps the window
            /// open, Yes with a failed save keeps it open, and No skips saving.
            /// </summary>
            private Boolean ManagerClose() {
                CommitAllData();

                MessageBoxResult ress;
                if (this.Viewer.Manager is ISupportSave && ((ISupportSave)this.Viewer.Manager).HasChanges() && !((ISupportSave)this.Viewer.Manager).ReadOnly) {
                    ress = MsgBox.Show(this, "There are changes, do you wish to save these changes?", "Save Changes", MessageBoxButton.YesNoCancel);
                    if (ress == MessageBoxResult.Cancel) return false;
                    if (ress == MessageBoxResult.Yes) if (!this.ManagerSave()) return false;
                }

                // If Close returns false, the close is refused without a prompt. If it throws, the
                // user chooses: Yes retries, No treats the window as closed (the validation part
                // is closed and the marker cleared) and returns true, and Cancel returns false.
                do {
                    try {
                        var ret = this.Viewer.Manager.Close();
                        if (ret) {
                            ctlValidationControl.ClosePart();
                            UnDirtyMainWindow();
                        }
                        return ret;
                    }
                    catch (Exception exc) {
                        ress = MsgBox.Show(this, string.Format("An error was returned during close:\r\n{0}\r\n\r\nWould you like to try and close again?", exc.Message), "Retry CloseMPDashboard Operation?", MessageBoxButton.YesNoCancel);
                        if (ress == MessageBoxResult.No) {
                            ctlValidationControl.ClosePart();
                            UnDirtyMainWindow();
                            return true;
                        }
                        if (ress == MessageBoxResult.Cancel) {
                            return false;
                        }
                    }
                } while (true);
            }
            
            /// <summary>
            /// A manager without ISupportSave counts as saved. If Save throws, Yes retries, Cancel
            /// returns false, and No returns true, so a close in progress goes on without the data
            /// being saved.
            /// </summary>
            private Boolean ManagerSave() {
                if (!(this.Viewer.Manager is ISupportSave)) return true;
                CommitAllData();
                
                do
                {
                    try
                    {
                        return ((ISupportSave)this.Viewer.Manager).Save(false);
                    }
                    catch (Exception e) {
                        MessageBoxResult ares = MsgBox.Show(this, string.Format("An error was returned during save:\r\n{0}\r\n\r\nWould you like to try and save again?", e.Message), "Retry Save Operation?", MessageBoxButton.YesNoCancel);
                        if (ares == MessageBoxResult.No) {
                            return true;
                        } else if (ares == MessageBoxResult.Cancel) {
                            return false;
                        }
                    }
                } while (true);
            }
            
            #endregion

            #region Manage Dirty

            /// <summary>
            /// Marks window with Asterisk to indicate that window data has changes
            /// </summary>
            public void DirtyMainWindow(params DataSet[] dirtyDataSets) {
                try {
                    // The array is stored so that UnDirtyMainWindow can later detach the handlers
                    // from exactly these tables.
                    _dirtyDataSets = dirtyDataSets;
                    foreach (DataSet dirtyDataSet in _dirtyDataSets) {
                        if (dirtyDataSet != null) {
                            foreach (DataTable dirtyDataTable in dirtyDataSet.Tables) {
                                dirtyDataTable.RowChanged += new System.Data.DataRowChangeEventHandler(tbl_RowChanged);
                                dirtyDataTable.RowDeleted += new System.Data.DataRowChangeEventHandler(tbl_RowDeleted);
                                dirtyDataTable.TableNewRow += new System.Data.DataTableNewRowEventHandler(tbl_TableNewRow);
                            }
                        }
                    }
                    // Sets the initial marker from the manager. If the manager is not ISupportSave
                    // the cast throws, and like any other exception here this falls to the catch,
                    // which detaches everything and clears the asterisk.
                    IsDirty(((ISupportSave)this.Viewer.Manager).HasChanges());
                }
                catch {
                    UnDirtyMainWindow();
                }
            }

            public void UnDirtyMainWindow() {
                if (_dirtyDataSets != null) {
                    foreach (DataSet dirtyDataSet in _dirtyDataSets) {
                        if (dirtyDataSet != null) {
                            foreach (DataTable dirtyDataTable in dirtyDataSet.Tables) {
                                // Removing with a newly created delegate works, because delegates
                                // compare equal by target and method.
                                dirtyDataTable.RowChanged -= new System.Data.DataRowChangeEventHandler(tbl_RowChanged);
                                dirtyDataTable.RowDeleted -= new System.Data.DataRowChangeEventHandler(tbl_RowDeleted);
                                dirtyDataTable.TableNewRow -= new System.Data.DataTableNewRowEventHandler(tbl_TableNewRow);
                            }
                        }
                    }
                    _dirtyDataSets = null;
                }
                // Removes only the first asterisk in the title.
                if (this.Title.Contains("*")) this.Title = this.Title.Remove(this.Title.IndexOf("*"), 1);
            }

            /// <summary>
            /// All three row handlers ask the manager for HasChanges instead of simply marking the
            /// window dirty, so changes that leave HasChanges false clear the marker.
            /// </summary>
            private void tbl_TableNewRow(object sender, DataTableNewRowEventArgs e) {
                IsDirty(((ISupportSave)this.Viewer.Manager).HasChanges());
            }

            private void tbl_RowDeleted(object sender, DataRowChangeEventArgs e) {
                IsDirty(((ISupportSave)this.Viewer.Manager).HasChanges());
            }

            private void tbl_RowChanged(object sender, DataRowChangeEventArgs e) {
                IsDirty(((ISupportSave)this.Viewer.Manager).HasChanges());
            }

            /// <summary>
            /// Appends at most one asterisk to the end of the title. Clearing removes the first
            /// asterisk wherever it sits in the title.
            /// </summary>
            private void IsDirty(bool isDirty) {
                if (isDirty && !this.Title.Contains("*")) this.Title += "*";
                else if (!isDirty && this.Title.Contains("*")) this.Title = this.Title.Remove(this.Title.IndexOf("*"), 1);
            }
            #endregion

            #region Resizing

            [DebuggerNonUserCode]
            public void ResizeMainWindow() {
                Debug.WriteLine("ResizeMainWindow()");

                // The part must be a UserControl or the cast throws.
                UserControl ctrlTemp = (UserControl)initialControlContainer.Children[0];

                // The extra height is the current Height minus the viewport height, plus
                // ReservedHeight, the part's top and bottom margins and a fixed 70. For example,
                // Height 600, viewport 500, ReservedHeight 20 and margins 5+5 give 200. A part 400
                // high then makes the window 600 high, if that is below the screen height.
                Double tHeight = this.Height;
                tHeight += this.Viewer.ReservedHeight;
                tHeight -= scrollContainer.ViewportHeight;
                if (ctrlTemp.Margin.Top != double.NaN) tHeight += ctrlTemp.Margin.Top;
                if (ctrlTemp.Margin.Bottom != double.NaN) tHeight += ctrlTemp.Margin.Bottom;

                Double tWidth = this.Width;
                tWidth += this.Viewer.ReservedWidth;
                tWidth -= scrollContainer.ViewportWidth;
                if (ctrlTemp.Margin.Left != double.NaN) tWidth += ctrlTemp.Margin.Left;
                if (ctrlTemp.Margin.Right != double.NaN) tWidth += ctrlTemp.Margin.Right;

                // The width is built the same way, with 40 added instead of 70.
                tWidth += 40;
                tHeight += 70;

                Double htemp = ctrlTemp.ActualHeight;
                Double wtemp = ctrlTemp.ActualWidth;
                // Each dimension is capped at the full primary screen size.
                if (htemp + tHeight < SystemParameters.FullPrimaryScreenHeight) this.Height = htemp + tHeight;
                else this.Height = SystemParameters.FullPrimaryScreenHeight;
                if (wtemp + tWidth < SystemParameters.FullPrimaryScreenWidth) this.Width = wtemp + tWidth;
                else this.Width = SystemParameters.FullPrimaryScreenWidth;

                // Removes the first existing adorner on adTest and ignores the exception when none
                // is there. It then adds one sized to the new window, so repeated resizes keep a
                // single watermark.
                if (_watermarkText.Trim().Length > 0) {
                    AdornerLayer layer = AdornerLayer.GetAdornerLayer(adTest);
                    try {
                        layer.Remove(layer.GetAdorners(adTest)[0]);
                    }
                    catch {
                    }
                    layer.Add(new WatermarkAdorner(adTest, this.Width, this.Height, _watermarkText, _watermarkFormatting));
                }
                // Centres the window on the primary screen, floored to whole pixels. For example,
                // a screen width of 1920 and a window width of 1000 give Left 460.
                Left = Math.Floor((SystemParameters.FullPrimaryScreenWidth - this.Width) / 2);
                this.Top = Math.Floor((SystemParameters.FullPrimaryScreenHeight - this.Height) / 2);
                
            }

            /// <summary>
            /// Grow adds ValReservedHeight only when the result stays below the screen height. If
            /// it does not fit, the flag stays false and a later Shrink does nothing. None changes
            /// nothing.
            /// </summary>
            public void AdjustWindowForValidations(WindowValidationAdjustment WinValAdj = WindowValidationAdjustment.None) {
                if (WinValAdj == WindowValidationAdjustment.Grow) {
                    if (!_valGridAdjusted)
                        if (this.Height + Viewer.ValReservedHeight < SystemParameters.FullPrimaryScreenHeight) {
                            this.Height += Viewer.ValReservedHeight;
                            _valGridAdjusted = true;
                        }
                } else if (WinValAdj == WindowValidationAdjustment.Shrink) {
                    if (_valGridAdjusted) {
                        this.Height -= Viewer.ValReservedHeight;
                        _valGridAdjusted = false;
                    }
                }

            }

            #endregion

            #region Window State

            /// <summary>
            /// A minimized window is restored first so that Activate brings it back into view.
            /// </summary>
            public void BringToTop() {
                if (this.WindowState == WindowState.Minimized)
                    this.WindowState = WindowState.Normal;
                this.Activate();
            }

            #endregion

        #endregion
        #region WindowEvents
            #region Window Event
        [DebuggerNonUserCode]
        private void wndMain_SourceInitialized(object sender, EventArgs e) {
            ResizeMainWindow();
        }
            #endregion
            #region Mouse Set
        private void wndMain_Loaded(object sender, RoutedEventArgs e) {
            // SourceInitialized runs before layout, when the part still measures zero, so the
            // window is fitted again once layout has measured it.
            ResizeMainWindow();
        }
            #endregion
            #region Splitter
        /// <summary>
        /// Toggles the validation row. A height within 15 of the splitter height counts as
        /// collapsed and expands to 150; otherwise the row collapses to the splitter height. For
        /// example, with a splitter height of 5, a row height of 18 expands to 150 and a row height
        /// of 40 collapses to 5.
        /// </summary>
        private void splitValidations_MouseDoubleClick(object sender, MouseButtonEventArgs e) {
            if (grdValidationRow.Height.Value <= splitValidations.Height + 15) grdValidationRow.Height = new GridLength(150);
            else grdValidationRow.Height = new GridLength(splitValidations.Height);
        }
        #endregion
            #region Window Manager
        private void Window_MouseDown(object sender, MouseButtonEventArgs e) {
        }

        private void Window_MouseMove(object sender, MouseEventArgs e) {
        }

        private void Window_Activated(object sender, EventArgs e) {
        }
        #endregion
            #region Validation Viewer
        /// <summary>
        /// A validation without reference rows is ignored. Otherwise only its first reference row
        /// goes to the viewer.
        /// </summary>
        private void ctlValidationControl_ValidationDoubleClick(dsdValidation.ValidationRow validationRow) {
            if (validationRow.GetValidationRefRows().Length == 0) return;
            dsdValidation.ValidationRefRow valRefRow = validationRow.GetValidationRefRows()[0];
            Viewer.ValidationDoubleClick(valRefRow);
        }
        #endregion
        #endregion
        #region Validations
        /// <summary>
        /// Asks the validation control to reload its list.
        /// </summary>
        public void RefreshValidations() {
            ctlValidationControl.Refresh();
        }
        #endregion
        }
}
