/*
 * Defines the abstract base for a window that hosts parts for a manager. Subclasses supply the
 * window, part, toolbar, validation, dirty-state and blur behaviour declared as abstract members,
 * while the base keeps the open parts, popouts, manager and main window those members work on. The
 * constructor starts change logging through DataSetLogger when the manager supports it, and the
 * Closing handler stops it. For the CollectionViewSource resources of open parts, the base can
 * refresh every view, or snapshot current positions with SaveViewSourcePositions and later put
 * them back with RestoreViewSourcePositions, in that order. WatermarkFormatting carries the text
 * styling for watermarks, with a default for every field.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Threading;
using System.Windows.Media;
using System.Windows.Interop;
using BRIVOVEX.Core.Manager;
using BRIVOVEX.Core.Part;
using BRIVOVEX.Core.Utility;
using System.ComponentModel;
using System.Data;
using System.Threading;

namespace BRIVOVEX.Core.Viewer
{
    public abstract class ViewerBase
    {
        /// <summary>
        /// Open part controls; the view-source methods below walk each one's Resources, and
        /// OpenParts hands out this same list object rather than a copy.
        /// </summary>
        protected internal List<UserControl> _openParts = new List<UserControl>();
        protected internal List<PopoutWindow> _openPopouts = new List<PopoutWindow>();
        /// <summary>
        /// Set once by the constructor and may be null, in which case no logging starts.
        /// </summary>
        protected internal ManagerBase _manager;
        protected internal Window _mainWindow;

        public abstract T GetOpenPartOfType<T>()
            where T : UserControl;

        public abstract bool CloseChildParts(IPart part, bool cancel);

        public abstract void ShowPart(IPart Part, MessageBoxButton? button = MessageBoxButton.OKCancel, MessageBoxResult defaultResult = MessageBoxResult.None, bool defaultSpecified = false);
        public abstract bool ClosePart(IPart Part, bool Cancel);

        public abstract void ShowPopout(Grid parent, string title, string iconPath, Button popoutButton, params string[] descendants);

        public abstract void Show(IPart InitialPart);
        public abstract void ShowDialog(IPart InitialPart);
        public abstract void ShowDialog(IPart InitialPart, DataSet[] dirtyDataSets = null, string watermarkString = "", WatermarkFormatting watermarkFormatting = null);

        public abstract bool IsViewerVisible { get; }
        public abstract void BringIntoView();
        public abstract void ShowDockWindow(DOCKINFO DockInfo, object Content);

        public abstract void AddToolbar(params ToolBarInfo[] ToolbarInfo);
        public abstract void RemoveToolbar(params ToolBarInfo[] ToolbarInfo);

        public abstract bool AllowSave { get; set; }
        public abstract bool AllowSaveAs { get; set; }
        public abstract bool AllowNew { get; set; }
        public abstract bool AllowOpen { get; set; }
        public abstract bool AllowPrint { get; set; }

        public abstract IPart GetActivePart();

        public abstract void SetValidationData(DataManager.dsdValidation validationData, bool autoShowLogic);

        public abstract void SetIcon(string IconPath);

        public abstract void SetWatermark(string watermarkText, WatermarkFormatting watermarkFormatting = null);

        public abstract void ShowValidationWindow();
        public abstract void HideValidationWindow();
        public abstract void MinimizeValidationWindow();

        public abstract void ResizeMainWindow();
        public abstract void ResizePart(IPart Part);

        public abstract void AdjustWindowForValidations(WindowValidationAdjustment WinValAdj = WindowValidationAdjustment.None);

        public abstract void DirtyMainWindow(params DataSet[] dirtyDataSets);
        public abstract void UnDirtyMainWindow();

        public abstract void ValidationDoubleClick(DataManager.dsdValidation.ValidationRefRow valRow);
        public abstract void RefreshValidations();

        public abstract bool IsBusy { get; set; }

        public abstract void BlurWindow(bool blur);
        public abstract void BlurWindows(bool blur);

        public abstract void CloseManager();

        /// <summary>
        /// Static, so one list is shared by every viewer in the process rather than kept per
        /// instance.
        /// </summary>
        public static List<ViewerBase> RegisteredViewers = new List<ViewerBase>();

        #region Events

        public event EventHandler VisibleChanged;
        /// <summary>
        /// Raises VisibleChanged with this viewer as sender; does nothing when no handler is
        /// attached.
        /// </summary>
        public virtual void OnVisibleChanged()
        {
            if (VisibleChanged != null)
                VisibleChanged(this, new EventArgs());
        }

        public event EventHandler Loaded;
        /// <summary>
        /// Raises Loaded with this viewer as sender; does nothing when no handler is attached.
        /// </summary>
        public virtual void OnLoaded()
        {
            if (Loaded != null)
                Loaded(this, new EventArgs());
        }

        #endregion Events

        /// <summary>
        /// Has the shape of a Window.Closing handler. Logging stops only when a key was obtained
        /// and the close is going ahead (e.Cancel is false); clearing the key afterwards makes any
        /// later Closing do nothing.
        /// </summary>
        protected void _mainWindow_Closing(object sender, CancelEventArgs e)
        {
            if (_logKey != "" && !e.Cancel)
            {
                DataSetLogger.StopRecordingChanges(_logKey);
                _logKey = "";
            }
        }

        /// <summary>
        /// Reads whatever DataSetLogger holds under the key obtained in the constructor; once the
        /// main window has closed, that key has been cleared.
        /// </summary>
        public string GetLoggedData()
        {
            return DataSetLogger.GetLogs(_logKey);
        }

        /// <summary>
        /// Key returned by DataSetLogger.RecordChanges; empty means no recording is active for this
        /// viewer.
        /// </summary>
        string _logKey = "";

        public ViewerBase(ManagerBase Manager)
        {
            _manager = Manager;

            // Logging starts only for managers implementing ISupportDataLogging; the is test
            // already fails for null, so any other manager leaves the key empty.
            if (_manager != null && _manager is ISupportDataLogging)
            {
                _logKey = DataSetLogger.RecordChanges(((ISupportDataLogging)_manager).LoggedDataset);
            }
        }

        public ManagerBase Manager
        {
            get { return _manager; }
        }

        /// <summary>
        /// True when the calling thread is not the application's main UI thread.
        /// Dispatcher.CurrentDispatcher returns the dispatcher of the calling thread, creating one
        /// if needed, so its thread is always the caller's own thread.
        /// </summary>
        public bool IsOnOwnThread
        {
            get
            {
                return Application.Current.Dispatcher.Thread.ManagedThreadId !=
                    Dispatcher.CurrentDispatcher.Thread.ManagedThreadId;
            }
        }

        public Window MainWindow
        {
            get
            {
                return _mainWindow;
            }
        }

        public List<UserControl> OpenParts
        {
            get { return _openParts; }
        }

        public List<PopoutWindow> OpenPopouts
        {
            get { return _openPopouts; }
        }

        /// <summary>
        /// Refreshes the view of every CollectionViewSource stored directly in each open part's own
        /// Resources dictionary, so bound controls re-read their data; resources held by child
        /// elements of a part are not visited.
        /// </summary>
        public void RefreshAllPartViewSources()
        {
            foreach (UserControl control in _openParts)
            {
                foreach (System.Collections.DictionaryEntry dr in control.Resources)
                {
                    if (dr.Value is CollectionViewSource)
                    {
                        // Each source has its own try, so one failing view does not stop the
                        // others from refreshing.
                        try
                        {
                            CollectionViewSource cvs = (CollectionViewSource)dr.Value;
                            if (cvs.View != null)
                                cvs.View.Refresh();
                        }
                        catch
                        {
                            //view source probably not expecting that kind of view - ignore
                            //there's no good way to predict when this will happen unfortunately
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Snapshot taken by SaveViewSourcePositions; null means no snapshot is pending, which
        /// RestoreViewSourcePositions treats as an error.
        /// </summary>
        Dictionary<CollectionViewSource, int> _savedPositions;
        /// <summary>
        /// Replaces any earlier snapshot with the current position of every view found the same way
        /// as RefreshAllPartViewSources. If one CollectionViewSource sits in two parts' resources,
        /// the second Add throws and is swallowed, so the first position recorded is kept.
        /// </summary>
        public void SaveViewSourcePositions()
        {
            _savedPositions = new Dictionary<CollectionViewSource, int>();

            foreach (UserControl control in _openParts)
            {
                foreach (System.Collections.DictionaryEntry dr in control.Resources)
                {
                    if (dr.Value is CollectionViewSource)
                    {
                        try
                        {
                            CollectionViewSource cvs = (CollectionViewSource)dr.Value;
                            if (cvs.View != null)
                                _savedPositions.Add(cvs, cvs.View.CurrentPosition);
                        }
                        catch
                        {
                            //view source probably not expecting that kind of view - ignore
                            //there's no good way to predict when this will happen unfortunately
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Moves each saved view back to its recorded position. For example, a view saved at 3 and
        /// now at 0 gets MoveCurrentToPosition(3), while views already at their saved position are
        /// left alone. Sources whose View has become null are skipped.
        /// </summary>
        public void RestoreViewSourcePositions()
        {
            if (_savedPositions == null)
                throw new ApplicationException("Could not restore positions since they have not been saved.  Call SaveViewSourcePositions() first.");

            foreach (CollectionViewSource cvs in _savedPositions.Keys)
            {
                try
                {
                    if (cvs.View != null)
                    {
                        if (cvs.View.CurrentPosition != _savedPositions[cvs])
                            cvs.View.MoveCurrentToPosition(_savedPositions[cvs]);
                    }
                }
                catch
                {
                    //view source probably not expecting that kind of view - ignore
                    //there's no good way to predict when this will happen unfortunately
                }
            }

            // Clearing the snapshot means each Save allows a single Restore; a second Restore
            // without a new Save throws.
            _savedPositions = null;
        }

        public double ReservedWidth { get; set; }
        public double ReservedHeight { get; set; }
        public double ValReservedHeight { get; set; }

        /// <summary>
        /// Returns a modifiable copy of the main window's icon made with CloneCurrentValue, or null
        /// when no icon is set. MainWindow must already be assigned.
        /// </summary>
        public ImageSource GetIcon()
        {
            if (MainWindow.Icon != null)
                return MainWindow.Icon.CloneCurrentValue();
            else
                return null;
        }

    }

    /// <summary>
    /// Styling for watermark text, read by WatermarkAdorner when it draws.
    /// </summary>
    public class WatermarkFormatting
    {
        public Brush Brush { get; set; }
        public Typeface Typeface { get; set; }
        public double FontSize { get; set; }
        public double RotationAngle { get; set; }
        public FlowDirection Flow { get; set; }
        /// <summary>
        /// A null brush or typeface falls back to translucent black (alpha 20 of 255) or Verdana.
        /// The other defaults are a font size of 120, a 45 degree rotation and left-to-right flow.
        /// </summary>
        public WatermarkFormatting(System.Windows.Media.SolidColorBrush brush = null, System.Windows.Media.Typeface typeface = null, double fontSize = 120, double rotationAngle = 45, FlowDirection flow = FlowDirection.LeftToRight)
        {
            if (brush != null)
                Brush = brush;
            else
                Brush = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Color.FromArgb(20, 0, 0, 0));

            if (typeface != null)
                Typeface = typeface;
            else
                Typeface = new System.Windows.Media.Typeface("Verdana");

            FontSize = fontSize;
            RotationAngle = rotationAngle;
            Flow = flow;

        }
    }
}
