/*
 * Edits the notification settings of one adhoc report template job: its notification type, its
 * schedule and, for e-mail, the to, from, subject, body and SMTP server values, which are stored
 * as name/value metadata rows. On load it takes the job table from the report manager and fetches
 * schedule reference data over WCF. It then shows the panel for the job's type and fills the text
 * boxes, either from the job's metadata rows or, for a new row, from profile-property defaults.
 * Changing the type combo clears the boxes and loads the defaults for the new type. Closing writes
 * the boxes back as metadata unless the part was cancelled.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

using Telerik.Windows.Controls;

using BRIVOVEX.Core.Utility;
using BRIVOVEX.Core.AdhocReport.Report;
using BRIVOVEX.Core.Part;

using BRIVOVEX.Core.Scheduling;

namespace BRIVOVEX.Core.AdhocReport.Admin
{
    public partial class ccAdhocAutogenAdmin : UserControl, IPart
    {
        string _title = "Adhoc Report Auto-Generation Administration";
        ReportManager _manager;
        /// <summary>
        /// Every method reads or writes only row 0, so this table must hold at least one row once
        /// the control has loaded.
        /// </summary>
        dsdAdhocReportTemplate.AdhocReportTemplateJobDataTable _data;
        /// <summary>
        /// Set by CancelPart and checked by ClosePart. It is never reset, so once the part is
        /// cancelled, later closes never save.
        /// </summary>
        bool _wasCancel = false;

        /// <summary>
        /// Holds the NFY_NotificationType and NFY_NotificationTypeMetadata lookups. It is filled in
        /// UserControl_Loaded, so every type lookup depends on the control having loaded first.
        /// </summary>
        dsdScheduleReference _refData;


        string _notificationType = "";
        public string NotificationType
        {
            get { return _notificationType; }
            set { _notificationType = value; }
        }

        public ccAdhocAutogenAdmin()
        {
            InitializeComponent();
        }

        public event EventHandler PartTitleChanged;
        public string PartTitle
        {
            get { return _title; }
            // PartTitleChanged is raised only when there are subscribers, and it is raised even if
            // the value did not change.
            set { _title = value; 
                if (PartTitleChanged != null)
                    PartTitleChanged(this, new EventArgs());
            }
        }

        public BRIVOVEX.Core.Manager.ManagerBase Manager
        {
            get
            {
                return _manager;
            }
            set
            {

                // This is a direct cast, so assigning a manager that is not a ReportManager throws
                // InvalidCastException, while null passes through.
                _manager = (ReportManager)value;
            }
        }

        /// <summary>
        /// Must be set before load. It decides whether LoadNotificationType reads stored metadata
        /// or profile defaults, and whether CancelPart removes row 0.
        /// </summary>
        public bool IsNewRow
        {
            get;
            set;
        }

        /// <summary>
        /// Saving replaces the job's metadata wholesale: every existing row is deleted, then only
        /// non-empty e-mail fields are added back. A cancelled part skips this and leaves the
        /// metadata as it was.
        /// </summary>
        public bool ClosePart()
        {
            if (_wasCancel) return true;

            dsdAdhocReportTemplate.AdhocReportTemplateJobMetadataRow[] metadatarows = _data[0].GetAdhocReportTemplateJobMetadataRows();
            foreach (dsdAdhocReportTemplate.AdhocReportTemplateJobMetadataRow x in metadatarows)
            {
                // Deleted rather than removed, so the stored rows reach SaveTemplate as deletions.
                x.Delete();
            }


            // The type comes from the combo's current selection, not from
            // _data[0].NotificationTypeID. A null selection converts to 0; unless 0 is a listed
            // type ID, the name lookup returns an empty string and no rows are added back.
            SaveMetadata(Convert.ToInt64(radComboBox1.SelectedValue));
            return true;
        }

        public void CancelPart()
        {
            _wasCancel = true;
            if (IsNewRow)
            {
                // The new row is removed from the table rather than deleted, so it never reaches
                // the data set as a pending insert.
                _data.RemoveAdhocReportTemplateJobRow(_data[0]);
            }
        }

        private void radButton1_Click(object sender, RoutedEventArgs e)
        {
            //test to see if scheduleid > 0, if not create a new one with a single schedule
            Int64 api = _data[0].ScheduleID;

            Scheduling.Admin.SchedulingManager manager = new BRIVOVEX.Core.Scheduling.Admin.SchedulingManager();
            manager.ShowViewerModal = true;

            // When ScheduleID is 0 the job has no schedule yet. The new ID is read from the first
            // NFY_Schedule row in manager.Data, so Create must have filled that table.
            if (api == 0)
            {
                manager.Create();
                _data[0].ScheduleID = manager.Data.NFY_Schedule[0].ScheduleID;
            }
            else
            {
                manager.Open(false, api);
            }
        }

        #region Load/Save methods for form and local db

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // Order matters here: _data and _refData must both be set before LoadNotificationType,
            // because it indexes _data[0] and looks types up in _refData.
            _data = _manager.Data.AdhocReportTemplateJob;

            DataSetHelper.SetPartView(this, this.FindResource("cvsAdhocNotificationJob"));

            _refData = WCF.Create<BRIVOVEX.Core.Scheduling.IScheduleManagement>().ListScheduleReference(Cache.SessionToken);
            DataSetHelper.SetDataSource(this.FindResource("cvsScheduleReference"), _refData);

            LoadNotificationType();
        }

        private void SaveMetadata(Int64 NotificationTypeID)
        {
            string tmpNotificationType = GetNotificationTypeByTypeID(NotificationTypeID);

            // Matching ignores case and surrounding spaces, so a stored type of "Email " still
            // matches. Only e-mail adds rows; for fax, ftp or an unknown type the job is left with
            // no metadata after ClosePart's deletions.
            switch (tmpNotificationType.ToLower().Trim())
            {
                case "email":
                    // Length is checked before trimming, so a box holding only spaces passes this
                    // test and is stored as an empty value.
                    if (txtTo.Text.Length > 0)
                    {
                        _manager.Data.AdhocReportTemplateJobMetadata.AddAdhocReportTemplateJobMetadataRow(_data[0], "to", txtTo.Text.Trim());
                    }
                    if (txtFrom.Text.Length > 0)
                    {
                        _manager.Data.AdhocReportTemplateJobMetadata.AddAdhocReportTemplateJobMetadataRow(_data[0], "from", txtFrom.Text.Trim());
                    }

                    if (txtSubject.Text.Length > 0)
                    {
                        _manager.Data.AdhocReportTemplateJobMetadata.AddAdhocReportTemplateJobMetadataRow(_data[0], "subject", txtSubject.Text.Trim());
                    }

                    if (txtBody.Text.Length > 0)
                    {
                        _manager.Data.AdhocReportTemplateJobMetadata.AddAdhocReportTemplateJobMetadataRow(_data[0], "body", txtBody.Text.Trim());
                    }

                    if (txtSmtpServer.Text.Length > 0)
                    {
                        _manager.Data.AdhocReportTemplateJobMetadata.AddAdhocReportTemplateJobMetadataRow(_data[0], "smtpserver", txtSmtpServer.Text.Trim());
                    }
                    break;
                case "fax":
                    break;
                case "ftp":
                    break;
                default:
                    break;
            }
        }

        private void LoadNotificationType()
        {
            //Load in the notification type id so the combo is preloaded with the value
            //Also pass type id to SetPanelDisplay so it know which panel to shown
            SetPanelDisplay(_data[0].NotificationTypeID);

            //Get name by type id from lookup table for following method calls:
            //clear past settings and set for new type, so we can load the metadata
            string tmpNotificationType = GetNotificationTypeByTypeID(_data[0].NotificationTypeID);

            if (!IsNewRow)
            {
                //if not new, load metadata
                dsdAdhocReportTemplate.AdhocReportTemplateJobMetadataRow[] metadatarows = _data[0].GetAdhocReportTemplateJobMetadataRows();
                foreach (dsdAdhocReportTemplate.AdhocReportTemplateJobMetadataRow x in metadatarows)
                {
                    // Each row's PropertyName picks the box to fill, and names no box uses are
                    // ignored. If two rows share a name, the later one wins.
                    SetMetadataValue(tmpNotificationType, x.PropertyName, x.PropertyValue);
                }
            }
            else
            {
                //if it is new, load defaults from notificationtype based on type id and profile property
                LoadDefaults(_data[0].NotificationTypeID);
            }
        }

        private string GetNotificationTypeByTypeID(Int64 NotificationTypeID)
        {
            var query = from x in _refData.NFY_NotificationType
                        where x.NotificationTypeID == NotificationTypeID
                        select x;

            // No match returns an empty string rather than null, so callers can apply ToLower and
            // Trim without a null check.
            if (query.Count() < 1) return "";

            return query.First().Type;
        }

        private void LoadDefaults(Int64 NotificationTypeID)
        {
            var query = from x in _refData.NFY_NotificationTypeMetadata
                        where x.NotificationTypeID == NotificationTypeID
                        select x;

            ClearForm();

            foreach (dsdScheduleReference.NFY_NotificationTypeMetadataRow x in query)
            {
                string value = "";
                // Only metadata entries that name a profile property set a box; entries without
                // one leave their box blank after ClearForm.
                if (!x.IsDefaultValuePropertyNameNull() && (x.DefaultValuePropertyName.Trim() != ""))
                {
                    value = this.GetValueFromProfile(x.DefaultValuePropertyName);
                    // The type name is looked up again for each row, but SetMetadataValue does not
                    // use that argument; the box is chosen by ValueName alone.
                    SetMetadataValue(GetNotificationTypeByTypeID(NotificationTypeID), x.Name, value);
                }
            }
        }

        protected string GetValueFromProfile(string ProfilePropertyName)
        {
            string test = "";
            test = Prop.PropCache.GetProfileProperty(ProfilePropertyName);

            // A null profile value becomes an empty string, so the text boxes are never assigned
            // null from here.
            if (string.IsNullOrEmpty(test))
                return "";
            else
                return test;
        }

        public void ClearForm()
        {
            txtTo.Text = "";
            txtFrom.Text = "";
            txtSubject.Text = "";
            txtBody.Text = "";
            txtSmtpServer.Text = "";
        }

        private void SetMetadataValue(string NotificationType, string ValueName, string ValueData)
        {
            // Matching ignores case and surrounding spaces, so names such as "To" or " SUBJECT"
            // fill the same boxes as their lowercase forms.
            switch (ValueName.ToLower().Trim())
            {
                case "to":
                    txtTo.Text = ValueData;
                    break;
                case "from":
                    txtFrom.Text = ValueData;
                    break;
                case "subject":
                    txtSubject.Text = ValueData;
                    break;
                case "body":
                    txtBody.Text = ValueData;
                    break;
                case "smtpserver":
                    txtSmtpServer.Text = ValueData;
                    break;
                default:
                    break;
            }
        }

        private void SetPanelDisplay(Int64 NotificationTypeID)
        {
            string iNotificationType = GetNotificationTypeByTypeID(NotificationTypeID).ToLower().Trim();

            // Only e-mail and fax have panels. For ftp or any unmatched type, both panels are
            // collapsed.
            if (iNotificationType == "email")
            {
                grpEmail.Visibility = Visibility.Visible;
                grpFax.Visibility = Visibility.Collapsed;
            }
            else if (iNotificationType == "fax")
            {
                grpEmail.Visibility = Visibility.Collapsed;
                grpFax.Visibility = Visibility.Visible;
            }
            else
            {
                grpEmail.Visibility = Visibility.Collapsed;
                grpFax.Visibility = Visibility.Collapsed;
            }
        }

        #endregion

        private void radComboBox1_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Any exception is swallowed, for instance a null _refData if the selection changes
            // before UserControl_Loaded has run. In that case the boxes may be left cleared but
            // not refilled.
            try
            {
                // Values typed for the previous type are discarded when the type changes.
                // LoadDefaults clears the boxes again before filling them.
                ClearForm();
                //We need to convert from the combobox which holds typeid's to the name
                //all code has been written to use type names throughout the code
                Int64 itemp = Convert.ToInt64(radComboBox1.SelectedValue);
                SetPanelDisplay(itemp);
                LoadDefaults(itemp);
            }
            catch
            {

            }
        }
    }
}
