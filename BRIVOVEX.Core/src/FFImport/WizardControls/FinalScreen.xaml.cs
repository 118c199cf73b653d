/*
 * Runs the final wizard step, which saves the import and reports the result. On load it hides
 * every navigation button, resets the error table, points RowAdder at the test data set and starts
 * a progress popup whose work callback runs RowAdder.SaveData. A Windows Forms timer then polls
 * RowAdder and FFImport for error text and completion. Error text sends the wizard back a step. A
 * finished save shows Finish, along with any errors recorded during the run.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using BRIVOVEX.Core.Viewer.WizardViewer;
using BRIVOVEX.Core.Utility.MsgBox;
using BRIVOVEX.Core.Utility;

namespace BRIVOVEX.Core.FFImport.WizardControls
{
    public partial class FinalScreen : WizControl
    {
        private PreviewPopup _prg;
        /// <summary>
        /// Ticks on the UI thread, at 100 ms unless an interval is set, so the polling handler can
        /// update controls directly.
        /// </summary>
        private System.Windows.Forms.Timer timer1 = new System.Windows.Forms.Timer();

        public Settings Settings { get; set; }

        public FinalScreen()
        {
            InitializeComponent();

            timer1.Tick += new EventHandler(timer1_Tick);
        }

        private void FinalScreen_Load(object sender, RoutedEventArgs e)
        {
            ShowNext = false;
            ShowBack = false;
            // With Next, Back and Cancel hidden, the only ways out are the timer's error path or
            // Finish.
            ShowCancel = false;  //user won't be able to interrupt the autopost in progress.
            grdErrors.Visibility = System.Windows.Visibility.Collapsed;

            // A fresh error table and count on each run keep the preview's errors, and those of an
            // earlier attempt, out of the results.
            Settings.FFImport.Errors = new dsdImportErrors.ErrorsDataTable();
            Settings.FFImport.TotalErrors = 0;

            // The save uses the data set built on the preview step, along with that step's row
            // count, and the progress counter restarts at zero.
            Settings.FFImport.RowAdder.DataToImport = Settings.FFImport.TestDataSet;
            Settings.FFImport.RowAdder.RowCountToImport = Settings.FFImport.RowCountToImport;
            Settings.FFImport.RowAdder.RowCounterImportProgress = 0;
            Settings.FFImport.ErrorText = "";

            // Polling starts before the popup starts the save, so errors from the very start are
            // caught.
            timer1.Enabled = true;

            _prg = new PreviewPopup(RunSaveData,0,Settings.FFImport.RowAdder.RowCountToImport,false, true);
             _prg.SetValue(Grid.RowProperty, 0);
            mainGrd.Children.Add(_prg);

            // The popup is moved to grid row 1, overriding the row 0 set above.
            System.Windows.Controls.Grid.SetRow(_prg, 1);

        }

        void RunSaveData(IProgressContext progressControl)
        {
            // The popup's progress context goes to RowAdder before SaveData starts, so the save
            // can report its progress.
            Settings.FFImport.RowAdder.Progress = progressControl;
            Settings.FFImport.RowAdder.SaveData(Settings.FFImport);
        }


        private void timer1_Tick(object sender, EventArgs e)
        {
            // While post-processing runs, only FFImport.ErrorText can stop the import; RowAdder's
            // own error text is checked after it finishes.
            if (!Settings.FFImport.RowAdder.IsCompletePostProcessing())
            {
                if (Settings.FFImport.ErrorText.Length > 0)
                {
                    timer1.Enabled = false;
                    MsgBox.Show(Settings.FFImport.ErrorText, "ERROR", MessageBoxButton.OK, MessageBoxImage.Error);
                    _prg.AbortWork();
                    WizardDialog _wiz = UIHelper.TryFindParent<WizardDialog>(this);
                    // Steps the wizard back to the page returned by GetPrevControl, as if the user
                    // had pressed Back.
                    _wiz.cmdBack_Click(null, null);
                }
            }
            else
            {
                // Once post-processing is done, either error text stops the run; RowAdder's text
                // is shown when it has one, otherwise FFImport.ErrorText.
                if (Settings.FFImport.ErrorText.Length > 0 || Settings.FFImport.RowAdder.GetErrorText().Length>0)
                {
                    timer1.Enabled = false;
                    MsgBox.Show(Settings.FFImport.RowAdder.GetErrorText().Length > 0 ? Settings.FFImport.RowAdder.GetErrorText() : Settings.FFImport.ErrorText, "ERROR", MessageBoxButton.OK, MessageBoxImage.Error);
                    _prg.AbortWork();
                    mainGrd.Children.Remove(_prg);
                    WizardDialog _wiz = UIHelper.TryFindParent<WizardDialog>(this);
                    _wiz.cmdBack_Click(null, null);
                }
                else if (Settings.FFImport.RowAdder.IsCompleteSave())
                {
                    ShowFinish = true;
                    ShowBack = false;
                    ShowNext = false;
                    _prg.AbortWork();
                    mainGrd.Children.Remove(_prg);
                    timer1.Enabled = false;

                    //update the gui to let the user know the results
                    if (Settings.FFImport.Errors.Rows.Count>0)
                    {
                        tbMsg.Foreground = System.Windows.Media.Brushes.Crimson;
                        tbMsg.FontWeight = System.Windows.FontWeights.SemiBold;
                        // TotalErrors is shown next to the error grid, because the number of rows
                        // in Errors can differ from it.
                        tbMsg.Text = "Import Complete, however some data was not saved due to errors.  There are " + Settings.FFImport.TotalErrors + " Errors. Click FINISH";
                        this.grdErrors.ItemsSource = Settings.FFImport.Errors;
                        grdErrors.Visibility = System.Windows.Visibility.Visible;
                    }
                    else
                    {
                        tbMsg.Text = "Import Saved Successfully! Click FINISH";

                    }
                }
            }
        }

        public override WizControl GetPrevControl()
        {
            // Backing out after an error returns to the review step with the same Settings.
            FinishImport _res = new FinishImport();
            _res.Settings = Settings;
            _res.Settings.SetGUI(this, _res); //lets Settings know about this WizControl Object
            return _res;
        }

        public override bool FinishWizard()
        {
            return true;
        }

    }
}
