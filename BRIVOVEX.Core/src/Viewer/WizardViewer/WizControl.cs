/*
 * Base for one wizard page hosted in WizardDialog. A page states which buttons to enable, its
 * header texts, and an optional logo with its placement and size. Each setter stores the value and
 * then raises a matching change event, which the dialog handles to update its buttons and header
 * while the page is shown. Navigation comes from overriding GetNextControl, GetPrevControl,
 * GetDeleteControl and FinishWizard. The base versions return null, which the dialog treats as
 * staying on this page, and true, which lets the wizard finish.
 */
using System;
using System.Windows.Controls;
using System.Windows.Markup;
using System.Windows;
using BRIVOVEX.Core.Utility;
using System.Windows.Media.Effects;

namespace BRIVOVEX.Core.Viewer.WizardViewer
{
    public class WizControl : UserControl 
    {
        public enum Location
        {
            Left,
            Top
        }
        /// <summary>
        /// Makes WPF look up a default style keyed by the WizControl type instead of the one for
        /// UserControl.
        /// </summary>
        static WizControl()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(WizControl), new FrameworkPropertyMetadata(typeof(WizControl)));
        }

        #region UI Props

        /// <summary>
        /// Of the five button flags, only ShowCancel starts enabled; the others start off.
        /// </summary>
        private bool _showBack = false;
        public bool ShowBack
        {
            get { return _showBack; }
            // The change event is raised on every set, even when the new value equals the old one.
            set 
            { 
                _showBack = value;
                if (ShowBackChanged != null)
                    ShowBackChanged(this, new EventArgs());
            }
        }
        public event evtShowBackChanged ShowBackChanged;

        private bool _showNext = false;
        public bool ShowNext
        {
            get { return _showNext; }
            set
            {
                _showNext = value;
                if (ShowNextChanged != null)
                    ShowNextChanged(this, new EventArgs());
            }
        }
        public event evtShowNextChanged ShowNextChanged;

        private bool _showDelete = false;
        public bool ShowDelete
        {
            get { return _showDelete; }
            set
            {
                _showDelete = value;
                if (ShowDeleteChanged != null)
                    ShowDeleteChanged(this, new EventArgs());
            }
        }
        public event evtShowDeleteChanged ShowDeleteChanged;


        private bool _showCancel = true;
        public bool ShowCancel
        {
            get { return _showCancel; }
            set
            {
                _showCancel = value;
                if (ShowCancelChanged != null)
                    ShowCancelChanged(this, new EventArgs());
            }
        }
        public event evtShowCancelChanged ShowCancelChanged;

        private bool _showFinish = false;
        public bool ShowFinish
        {
            get { return _showFinish; }
            set
            {
                _showFinish = value;
                if (ShowFinishChanged != null)
                    ShowFinishChanged(this, new EventArgs());
            }
        }
        public event evtShowFinishChanged ShowFinishChanged;

        /// <summary>
        /// Headers start empty; when both title and description are empty, the dialog hides its
        /// header panel.
        /// </summary>
        private string _headerTitle = "";
        public string HeaderTitle
        {
            get { return _headerTitle; }
            set 
            { 
                _headerTitle = value;
                if (HeaderTitleChanged != null)
                    HeaderTitleChanged(this, new EventArgs());
            }
        }
        public event evtHeaderTitleChanged HeaderTitleChanged;

        private string _headerDescription = "";
        public string HeaderDescription
        {
            get { return _headerDescription; }
            set 
            { 
                _headerDescription = value;

                if (HeaderDescriptionChanged != null)
                    HeaderDescriptionChanged(this, new EventArgs());
            }
        }
        public event evtHeaderDescriptionChanged HeaderDescriptionChanged;

        /// <summary>
        /// Set in your xaml gui as this control wouldn't know how to render it otherwise.
        /// 
        /// In XAML
        ///     <Image Name="iconImage" Source="pack://application:,,,/BRIVOVEX.plugin.timeclocksheet;component/Assets/Icons/Common/TimeClockSheet.png" Width="32" Height="32" />
        /// </summary>
        private Image _image = null;
        public Image Image
        {
            get { return _image; }
            set { _image = value; }
        }

        /// <summary>
        /// Set in your xaml gui as this control wouldn't know how to render it otherwise.
        /// 
        /// Default value is left
        /// </summary>
        private Location _imageLocation = Location.Left;
        public Location ImageLocation
        {
            get { return _imageLocation; }
            set { _imageLocation = value; }
        }

        /// <summary>
        /// A tuple where item 1 is the image width, and item 2 is the image height.
        /// </summary>
        private Tuple<double, double> _imageSize = null;
        /// <summary>
        /// When set, the dialog sizes the logo exactly to these two values with Fill stretch; when
        /// null, it only caps an oversized logo at 100.
        /// </summary>
        public Tuple<double, double> ImageSize
        {
            get { return _imageSize; }
            set { _imageSize = value; }
        }

        #endregion UI Props

        #region Methods

        /// <summary>
        /// Sets or clears a blur on the WizardDialog that contains this page. Any exception raised
        /// while finding the dialog or setting its effect is swallowed, so the call does not throw.
        /// </summary>
        public void BlurWizard(bool blur)
        {
            try
            {
                var wizardDialog = UIHelper.TryFindParent<WizardViewer.WizardDialog>(this);
                if (blur)
                    wizardDialog.Effect = GetBlurEffect();
                else
                    wizardDialog.Effect = null;
            }
            catch
            { }
        }

        /// <summary>
        /// Builds a new BlurEffect on each call, with a radius of 2 unless another is given.
        /// </summary>
        static BlurEffect GetBlurEffect(double radius = 2.0)
        {
            BlurEffect offscreenBlurEffect = new BlurEffect();
            offscreenBlurEffect.Radius = radius;
            return offscreenBlurEffect;
        }

        #endregion Methods

        #region Internal Controls

        /// <summary>
        /// Returning null keeps the dialog on the current page; overrides return the page to move
        /// to.
        /// </summary>
        public virtual WizControl GetNextControl()
        {
            return null;
        }

        public virtual WizControl GetDeleteControl()
        {
            return null;
        }

        public virtual WizControl GetPrevControl()
        {
            return null;
        }

        /// <summary>
        /// Returning false keeps the dialog open. The base returns true, so Finish closes the
        /// dialog with a true DialogResult.
        /// </summary>
        public virtual bool FinishWizard()
        {
            return true;
        }

        private void WizControl_Load(object sender, EventArgs e)
        {
        }
        #endregion Internal Controls

       
    }
     
}
