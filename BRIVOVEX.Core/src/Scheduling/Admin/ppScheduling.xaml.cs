/*
 * Edits one schedule row inside the manager's viewer, binding its fields through view sources and
 * keeping the day-of-week check boxes in step with the execute-day table. The Manager property
 * must be set before the control loads, because the Loaded handler reads the manager's dataset and
 * fills the reference list from the schedule service. The schedule-type combo box decides which
 * group boxes are visible. Check-box clicks add or remove execute-day rows directly in the
 * manager's dataset.
 */
using BRIVOVEX.Core.Part;
using BRIVOVEX.Core.Scheduling.Validations;
using BRIVOVEX.Core.Utility;
using BRIVOVEX.Core.Utility.MsgBox;
using System;
using System.Data;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace BRIVOVEX.Core.Scheduling.Admin
{
    public partial class ppScheduling : UserControl, IPart
    {
        private SchedulingManager _manager = null;
        private dsdSchedule.NFY_ScheduleDataTable _data = null;

        public ppScheduling()
        {
            this.InitializeComponent();
            Loaded += ppSchedule_Loaded;
        }

        private void ppSchedule_Loaded(object sender, System.Windows.RoutedEventArgs e)
        {
            DataSetHelper.SetDataSource(FindResource("cvsScheduleReference"), WCF.Create<IScheduleManagement>().ListScheduleReference(Cache.SessionToken));
            DataSetHelper.SetPartView(this, FindResource("cvsSchedule"));

            // Redraws the control on every change to a schedule row.
            _data = _manager.Data.NFY_Schedule;
            _data.RowChanged += Schedule_RowChanged;

            // With no type chosen, the first reference entry is picked so the combo box never
            // starts empty.
            if (radComboBox1.SelectedIndex < 0)
            {
                radComboBox1.SelectedIndex = 0;
            }
            SetCheckBoxes();
        }

        private void Schedule_RowChanged(object sender, System.Data.DataRowChangeEventArgs e)
        {
            this.InvalidateVisual();
        }


        private void SetCheckBoxes()
        {
            // Day IDs 1 to 7 map to Monday through Sunday, so rows with IDs 1 and 5 tick Monday
            // and Friday. Boxes are only ticked here, never cleared, and other IDs are ignored.
            foreach (dsdSchedule.NFY_ScheduleExecuteDayRow x in _manager.Data.NFY_ScheduleExecuteDay)
            {
                switch (x.ScheduleDayListID)
                {
                    case 1:
                        cbMonday.IsChecked = true;
                        break;
                    case 2:
                        cbTuesday.IsChecked = true;
                        break;
                    case 3:
                        cbWednesday.IsChecked = true;
                        break;
                    case 4:
                        cbThursday.IsChecked = true;
                        break;
                    case 5:
                        cbFriday.IsChecked = true;
                        break;
                    case 6:
                        cbSaturday.IsChecked = true;
                        break;
                    case 7:
                        cbSunday.IsChecked = true;
                        break;
                }
            }
        }
        private void SetPanelDisplay(int SelectedSchedule)
        {
            Visibility vIntervalRunWindow = Visibility.Collapsed;
            Visibility vDayInterval = Visibility.Collapsed;
            Visibility vSpecificDayOfMonth = Visibility.Collapsed;
            Visibility vSpecificInstanceOfMonth = Visibility.Collapsed;
            Visibility vSpecificDayOfWeek = Visibility.Collapsed;

            // Each type from 1 to 5 shows its own group, and type 1 also shows the exclusion-time
            // group. For 3 only the every-month-on-day group is visible, and any other value hides
            // all groups.
            switch (SelectedSchedule)
            {
                case 1:
                    vIntervalRunWindow = Visibility.Visible;
                    break;
                case 2:
                    vDayInterval = Visibility.Visible;
                    break;
                case 3:
                    vSpecificDayOfMonth = Visibility.Visible;
                    break;
                case 4:
                    vSpecificInstanceOfMonth = Visibility.Visible;
                    break;
                case 5:
                    vSpecificDayOfWeek = Visibility.Visible;
                    break;
            }

            this.groupBoxExclusionTime.Visibility = vIntervalRunWindow;
            // The exclusion-date group stays hidden for every type.
            this.groupBoxExclusionDate.Visibility = Visibility.Collapsed;
            this.groupBoxFineGrain.Visibility = vIntervalRunWindow;
            this.groupBoxDayInterval.Visibility = vDayInterval;
            this.groupBoxEveryMonthOnDay.Visibility = vSpecificDayOfMonth;
            this.groupBoxEveryMonthOnOccurrence.Visibility = vSpecificInstanceOfMonth;
            this.groupBoxEveryXWeeksOnDays.Visibility = vSpecificDayOfWeek;

        }

        #region IPart Interface

        public event EventHandler PartTitleChanged;
        private string _title = "Schedule Manager";
        public string PartTitle
        {
            get
            {
                return _title;
            }
            set
            {
                _title = value;
                // Raised on every set, even when the title is unchanged.
                if (PartTitleChanged != null)
                    PartTitleChanged(this, new EventArgs());
            }
        }

        public BRIVOVEX.Core.Manager.ManagerBase Manager
        {
            get
            {
                return (BRIVOVEX.Core.Manager.ManagerBase)_manager;
            }
            set
            {
                // The cast requires a SchedulingManager; any other manager type throws
                // InvalidCastException.
                _manager = (SchedulingManager)value;
            }
        }

        public bool IsNewRow { get; set; }

        public bool ClosePart()
        {
            return true;
        }

        public void CancelPart()
        { }

        #endregion IPart Interface

        public dsdSchedule.NFY_ScheduleRow GetCurrentRow()
        {
            return DataSetHelper.GetDataRowFromViewSource<dsdSchedule.NFY_ScheduleRow>(FindResource("cvsSchedule"));
        }

        private void radComboBox1_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            try
            {
                // A null value converts to 0 and hides every group; a value that cannot convert is
                // swallowed and leaves the panels as they were.
                int SelectedSchedule = Convert.ToInt32(radComboBox1.SelectedValue);
                SetPanelDisplay(SelectedSchedule);
            }
            catch { }
        }

        private void DayCheckbox_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            CheckBox cb = (CheckBox)sender;
            // Each box's Tag carries its day ID. A tick adds one execute-day row for the current
            // schedule unless a row with that ID already exists, so repeated ticks add no
            // duplicates.
            if ((bool)cb.IsChecked)
            {
                if (_manager.Data.NFY_ScheduleExecuteDay.Where(x => x.ScheduleDayListID == Convert.ToInt64(cb.Tag)).Count() <= 0)
                {
                    _manager.Data.NFY_ScheduleExecuteDay.AddNFY_ScheduleExecuteDayRow(GetCurrentRow(), Convert.ToInt64(cb.Tag));
                }
            }
            else
            {
                var items = _manager.Data.NFY_ScheduleExecuteDay.Where(x => x.ScheduleDayListID == Convert.ToInt64(cb.Tag));
                // Every row with the day ID is removed. The query runs again after each removal,
                // so the loop never enumerates a table it is changing, and it ends when no such
                // row remains.
                while (items.Count() > 0)
                {
                    _manager.Data.NFY_ScheduleExecuteDay.RemoveNFY_ScheduleExecuteDayRow(items.First());
                    items = _manager.Data.NFY_ScheduleExecuteDay.Where(x => x.ScheduleDayListID == Convert.ToInt64(cb.Tag));
                }
            }
        }

        private void radDatePicker8_SelectionChanged_1(object sender, SelectionChangedEventArgs e)
        {
            // A cleared picker leaves the stored date alone.
            if (!radDatePicker8.SelectedDate.HasValue)
                return;
            DateTime dt = radDatePicker8.SelectedDate.Value;
            if (_data != null && _data.Count > 0)
            {
                // Only the first schedule row is set, to the picked day at one millisecond past
                // midnight.
                _data[0].NextRunTimeDate = new DateTime(dt.Year, dt.Month, dt.Day, 0, 0, 0, 1);
            }
        }
    }
}
