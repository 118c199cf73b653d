/*
 * Grid panel that lists the rows of a validation table, colours each row by its type and raises an
 * event when the user double-clicks a row. SetValidationData binds the table through a collection
 * view source and subscribes to grid row loading and table row changes. ClearValidationData
 * removes those subscriptions, so a replaced or closed dataset no longer drives the view. Every
 * row change in the bound table refreshes the view, and closing the part clears the data.
 */
using System;
using System.Windows.Controls;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.GridView;
using BRIVOVEX.Core.Part;
using BRIVOVEX.Core.Manager;
using System.Data;
using System.Windows.Data;
using System.Windows.Input;
using BRIVOVEX.Core.Utility;
using System.Windows.Media;
using System.Windows;

namespace BRIVOVEX.Core.DataManager
{
    /// <summary>
    /// Interaction logic for ValidationControl.xaml
    /// </summary>
    public partial class ValidationControl : UserControl, IPart
    {
        #region Private Variables

        private string _title = "Validations";
        private ManagerBase _manager;
        private dsdValidation _data = null;
        private CollectionViewSource _cvsValidations;

        /// <summary>
        /// Looked up once from application resources and shared by all instances; if a key is
        /// missing the result is null and affected rows get no background.
        /// </summary>
        private static readonly Brush _error =
            Application.Current.TryFindResource("Skin_ValidationErrorBackground") as Brush;
        private static readonly Brush _warning =
            Application.Current.TryFindResource("Skin_ValidationWarningBackground") as Brush;

        #endregion

        #region Events

        public event Action<dsdValidation.ValidationRow> ValidationDoubleClick;

        #endregion

        #region Constructor

        public ValidationControl()
        {
            InitializeComponent();

            this.Width = double.NaN;
            this.Height = double.NaN;

            _cvsValidations = (CollectionViewSource)this.FindResource("cvsValidations");
        }

        #endregion

        #region Control Events

        private void lstValidationItems_RowLoaded(object sender, RowLoadedEventArgs e)
        {
            var gvRow = e.Row as GridViewRow;
            if (gvRow != null)
            {
                var dr = (DataRowView)gvRow.Item;
                var Type = dr.Row["Type"].ToString();
                // Only the exact value "E" gets the error brush; every other value, including an
                // empty string, gets the warning brush.
                if(Type == "E")
                    gvRow.Background = _error;
                else
                    gvRow.Background = _warning;
            }
        }

        public bool ClosePart()
        {
            ClearValidationData();
            return true;
        }

        #endregion

        #region Public Methods

        public void SetValidationData(dsdValidation Data)
        {
            // Handlers from any previously bound table are removed first, so repeated calls do not
            // stack duplicate subscriptions.
            ClearValidationData();

            _data = Data;

            // With no dataset or no table nothing is bound or subscribed, and the earlier handlers
            // have already been removed.
            if (_data == null || _data.Validation == null)
                return;

            ////Validations
            this.lstValidationItems.RowLoaded += lstValidationItems_RowLoaded;
            _data.Validation.RowChanged += Validation_RowChanged;
            DataSetHelper.SetDataSource(_cvsValidations, _data.Validation);
            // Clears the current item so that no row starts out selected.
            _cvsValidations.View.MoveCurrentTo(null);
        }

        private void Validation_RowChanged(object sender, DataRowChangeEventArgs e)
        {
            DataSetHelper.RefreshViewSource(_cvsValidations);
        }

        public void Refresh()
        {
            DataSetHelper.RefreshViewSource(_cvsValidations);
        }

        public void ClearValidationData()
        {
            if (_data == null)
                return;

            this.lstValidationItems.RowLoaded -= lstValidationItems_RowLoaded;
            _data.Validation.RowChanged -= Validation_RowChanged;
            _data = null;
        }

        #endregion

        #region IPart Implementation

        public event EventHandler PartTitleChanged;

        public string PartTitle
        {
            get
            {
                return _title;
            }
            set
            {
                _title = value;
                // Raised after every assignment, even when the new title equals the old one.
                if (PartTitleChanged != null)
                    PartTitleChanged(this, new EventArgs());
            }
        }

        public ManagerBase Manager
        {
            get
            {
                return _manager;
            }
            set
            {
                _manager = value;
            }
        }

        public bool IsNewRow { get; set; }

        public void CancelPart()
        {
        }
        #endregion

        #region Events


        private void lstValidationItems_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            var Src = e.OriginalSource as FrameworkElement;
            // Double-clicks that do not land inside a grid row are ignored.
            var mCell = UIHelper.TryFindParent<GridViewRow>(Src);
            if (mCell != null)
            {
                // The row passed to handlers is read from the collection view source, not from the
                // clicked row element.
                var vmRow = DataSetHelper.GetDataRowFromViewSource<dsdValidation.ValidationRow>(_cvsValidations);
                if (this.ValidationDoubleClick != null)
                {
                    this.ValidationDoubleClick(vmRow);
                }
            }
        }

        #endregion
    }
}
