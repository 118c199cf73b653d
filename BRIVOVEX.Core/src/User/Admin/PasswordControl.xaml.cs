/*
 * Collects a current password and a new password typed twice, checks the new one against
 * per-profile rules fetched from a WCF service, and gives it to the host only while it passes. The
 * host sets Username, CurrentPassword, SetProfileID and SetChangeRequestFrom before the control
 * first loads, because UserControl_Loaded reads them once to pick which fields show and
 * SetPasswordReqValues uses them to pick the service call. Each password box has a plain text twin
 * that mirrors it, so the peek buttons can swap hidden and visible entry without losing input.
 * Lost-focus handlers and the bypass checkbox recompute _validPassword and _newPassword, which
 * GetNewPassword reads. UserAccountLinkPayload is a serializable holder for validation data, a
 * link record and a lock token.
 */
#region Usings
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Linq;
using System.Runtime.Serialization;
using System.ServiceModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;
using BRIVOVEX.Core.DataManager;
using static BRIVOVEX.Core.Utility.Cache;
using BRIVOVEX.Core.Utility;
using System.Text.RegularExpressions;
using System.IO;
using GalaSoft.MvvmLight.Messaging;
#endregion

namespace BRIVOVEX.Core.User.Admin
{
    #region Data Contracts
    /// <summary>
    /// Only the members marked DataMember are serialized. A new instance carries a fresh
    /// ValidationData object, a null Data and an empty LockToken until the caller fills them.
    /// </summary>
    [DataContract]
    public class UserAccountLinkPayload
    {
        [DataMember]
        public dsdValidation ValidationData = new dsdValidation();

        [DataMember]
        public dsdFabUserAccountLink Data = null;
        
        [DataMember]
        public string LockToken = "";
    }
    #endregion

    /// <summary>
    /// Interaction logic for PasswordControl.xaml
    /// </summary>
    public partial class PasswordControl : UserControl
    {
        /// <summary>
        /// Set through SetChangeRequestFrom. Admin and User show the current-password row and look
        /// rules up by _profileID. NewAccount and any other value hide that row and use the
        /// LaunchPadBaseURI endpoint instead.
        /// </summary>
        ChangeRequestFrom _changeRequestFrom;
        /// <summary>
        /// Each tuple pairs a rule name with a minimum count. Colons in the name are ignored when
        /// it is matched, and a count of zero or less disables the rule. While the list is empty,
        /// CheckPasswordCriteria accepts every password.
        /// </summary>
        private List<Tuple<string, int>> _requirementsList = new List<Tuple<string, int>>();

        /// <summary>
        /// Used only by the Admin and User lookups. NewAccount asks the service for its own profile
        /// ID.
        /// </summary>
        private long _profileID = 0;

        #region SupportFields

        /// <summary>
        /// Each pattern is a character class that matches exactly one character, so
        /// Regex.Matches(...).Count is the number of such characters in the password. For example,
        /// "Ab1!x" gives 1 special, 1 digit, 1 upper, 2 lower and 3 alpha.
        /// </summary>
        private string _specChars = "[!@#$%\\^&*\\(\\)\\-_=+`~\\[\\{\\]\\}\\\\|;:\\'\\\",<.>\\/\\?]";
        private string _numbers = "[0-9]";
        private string _upperCase = "[A-Z]";
        private string _lowerCase = "[a-z]";
        private string _alpha = "[A-Za-z]";

        /// <summary>
        /// Token, Username and CurrentPassword are kept here through their properties. Username and
        /// _currentPassword also feed the fallback rule lookup in SetPasswordReqValues.
        /// </summary>
        private string _token = "";
        private string _username = "";
        private string _currentPassword = "";
        /// <summary>
        /// _newPassword can keep an earlier accepted value after a later check fails.
        /// GetNewPassword hides it while _validPassword is false, so both fields must be updated
        /// together.
        /// </summary>
        private string _newPassword = "";
        /// <summary>
        /// Set on the first Loaded event so that the setup below runs once per control instance.
        /// </summary>
        private bool _isLoaded = false;
        private bool _bypassPasswordRestrictions = false;
        private bool _validPassword = false;
        #endregion

        #region Constructor
        /// <summary>
        /// TryFindResource returns null instead of throwing when the skin brush is missing. In that
        /// case both borders keep the brushes set in XAML.
        /// </summary>
        public PasswordControl()
        {
            InitializeComponent();

            Brush localBrush = (Brush)Application.Current.TryFindResource("Skin_LabelForegroundBrush");
            if (localBrush != null)
            {
                this.brdBorder1.BorderBrush = localBrush;
                this.brdPwdRequirements.BorderBrush = localBrush;
            }
        }
        #endregion

        #region UserControl_Loaded
        /// <summary>
        /// Loaded can fire again whenever the control re-enters the visual tree. The _isLoaded
        /// guard keeps the layout choice and the service call in SetPasswordReqValues to the first
        /// load, so the host's properties must be set before that point.
        /// </summary>
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            if (_isLoaded)
            {
                return;
            }
            else
            {
                _isLoaded = true;
            }

            // Prefills the box when the host supplied CurrentPassword. The plain text twin is only
            // synced by the KeyUp handlers, so it stays empty until a key is pressed.
            if (_currentPassword != "")
            {
                this.pbCurrentPassword.Password = _currentPassword;
            }

            // In Admin mode the row verifies the administrator and the bypass checkbox appears. In
            // User mode the row asks for the user's own password and the bypass is hidden.
            if (_changeRequestFrom == ChangeRequestFrom.User || _changeRequestFrom == ChangeRequestFrom.Admin)
            {
                if (_changeRequestFrom == ChangeRequestFrom.Admin)
                {
                    this.chbBypassRestrictions.Visibility = Visibility.Visible;
                    this.lblCurrentPassword.Content = "Verify Admin Password";
                }
                else
                {
                    this.chbBypassRestrictions.Visibility = Visibility.Collapsed;
                    this.lblCurrentPassword.Content = "Your Current Password";
                }

                this.lblCurrentPassword.Visibility = Visibility.Visible;
                this.pbCurrentPassword.Visibility = Visibility.Visible;
                this.cmdPeekCurrentPassword.Visibility = Visibility.Visible;
                this.brdBorder1.Visibility = Visibility.Visible;
            }
            else
            {
                this.chbBypassRestrictions.Visibility = Visibility.Collapsed;
                this.lblCurrentPassword.Visibility = Visibility.Collapsed;
                this.pbCurrentPassword.Visibility = Visibility.Collapsed;
                this.cmdPeekCurrentPassword.Visibility = Visibility.Collapsed;
                this.brdBorder1.Visibility = Visibility.Collapsed;
            }

            // Fetching the rules replaces the placeholders in the requirement labels. The
            // requirement panel is then hidden and stays hidden until CheckPasswordCriteria finds
            // a failing rule.
            SetPasswordReqValues();

            this.txtSystemMessage.Text = "";
            this.brdPwdRequirements.Visibility = Visibility.Collapsed;
            this.grdPwdRequirements.Visibility = Visibility.Collapsed;

            // Every good/bad indicator image starts collapsed. Nothing else in this control
            // changes their visibility.
            this.imgAdminPasswordBad.Visibility = Visibility.Collapsed;
            this.imgAdminPasswordGood.Visibility = Visibility.Collapsed;
            this.imgNewPasswordBad.Visibility = Visibility.Collapsed;
            this.imgNewPasswordGood.Visibility = Visibility.Collapsed;
            this.imgConfirmPasswordBad.Visibility = Visibility.Collapsed;
            this.imgConfirmPasswordGood.Visibility = Visibility.Collapsed;
        }
        #endregion

        #region Public Properties
        public string Token
        {
            get { return _token; }
            set { _token = value; }
        }
        public string Username
        {
            get { return _username; }
            set { _username = value; }
        }
        public string CurrentPassword
        {
            get { return _currentPassword; }
            set { _currentPassword = value; }
        }

        /// <summary>
        /// Sets the Parameter for the ProfileID of a submitted ProfileID
        /// </summary>
        public long SetProfileID
        {
            set { _profileID = value; }
        }

        /// <summary>
        /// Gets the Parameter for the New Password
        /// </summary>
        public string GetNewPassword
        {
            get {
                return (_validPassword ? _newPassword : "");
            }
        }

        /// <summary>
        /// Sets the Parameter for the Change Password Request (User, Admin, NewAccount)
        /// </summary>
        public ChangeRequestFrom SetChangeRequestFrom
        {
            set { _changeRequestFrom = value; }
        }

        /// <summary>
        /// Mirrors the bypass checkbox so the host can tell whether the rules were skipped.
        /// </summary>
        public bool BypassPasswordRestrictions
        {
            get { return _bypassPasswordRestrictions; }
        }
        #endregion

        #region Events
        /// <summary>
        /// Swaps the masked box for its plain text twin and back. Tag records which one is showing
        /// (true means plain text), and focus moves to the box now visible so typing continues
        /// there.
        /// </summary>
        private void cmdPeekCurrentPassword_Click(object sender, RoutedEventArgs e)
        {
            if (this.pbCurrentPassword.Visibility == Visibility.Visible)
            {
                this.pbCurrentPassword.Visibility = Visibility.Collapsed;
                this.txtCurrentPassword.Visibility = Visibility.Visible;

                cmdPeekCurrentPassword.Tag = true;
                Keyboard.Focus(txtCurrentPassword);
            }
            else
            {
                this.pbCurrentPassword.Visibility = Visibility.Visible;
                this.txtCurrentPassword.Visibility = Visibility.Collapsed;

                cmdPeekCurrentPassword.Tag = false;
                Keyboard.Focus(pbCurrentPassword);
            }
        }

        private void cmdPeekPassword_Click(object sender, RoutedEventArgs e)
        {
            if (this.pbNewPassword1.Visibility == Visibility.Visible)
            {
                this.pbNewPassword1.Visibility = Visibility.Collapsed;
                this.txtNewPassword1.Visibility = Visibility.Visible;

                cmdPeekPassword.Tag = true;
                Keyboard.Focus(txtNewPassword1);
            }
            else
            {
                this.pbNewPassword1.Visibility = Visibility.Visible;
                this.txtNewPassword1.Visibility = Visibility.Collapsed;

                cmdPeekPassword.Tag = false;
                Keyboard.Focus(pbNewPassword1);
            }
        }

        private void cmdPeekConfirmPassword_Click(object sender, RoutedEventArgs e)
        {
            if (this.pbNewPassword2.Visibility == Visibility.Visible)
            {
                this.pbNewPassword2.Visibility = Visibility.Collapsed;
                this.txtNewPassword2.Visibility = Visibility.Visible;

                cmdPeekConfirmPassword.Tag = true;
                Keyboard.Focus(txtNewPassword2);
            }
            else
            {
                this.pbNewPassword2.Visibility = Visibility.Visible;
                this.txtNewPassword2.Visibility = Visibility.Collapsed;

                cmdPeekConfirmPassword.Tag = false;
                Keyboard.Focus(pbNewPassword2);
            }
        }

        #region Got Focus
        /// <summary>
        /// Selecting all on focus makes new typing replace the old entry instead of appending to
        /// it.
        /// </summary>
        private void pbCurrentPassword_GotFocus(object sender, RoutedEventArgs e)
        {
            this.pbCurrentPassword.SelectAll();
        }

        private void txtCurrentPassword_GotFocus(object sender, RoutedEventArgs e)
        {
            this.txtCurrentPassword.SelectAll();
        }

        private void pbNewPassword1_GotFocus(object sender, RoutedEventArgs e)
        {
            this.pbNewPassword1.SelectAll();
        }

        private void txtNewPassword1_GotFocus(object sender, RoutedEventArgs e)
        {
            this.txtNewPassword1.SelectAll();
        }

        private void pbNewPassword2_GotFocus(object sender, RoutedEventArgs e)
        {
            this.pbNewPassword2.SelectAll();
        }


        private void txtNewPassword2_GotFocus(object sender, RoutedEventArgs e)
        {
            this.txtNewPassword2.SelectAll();
        }
        #endregion

        #region Lost Focus
        /// <summary>
        /// Runs the rules only when the field has text, unless bypass is on. An empty field leaves
        /// _newPassword as it was. The confirmation check after it can still clear _validPassword.
        /// </summary>
        private void pbNewPassword1_LostFocus(object sender, RoutedEventArgs e)
        {
            if (this.pbNewPassword1.Password.Length > 0)
            {
                if (!_bypassPasswordRestrictions)
                {
                    // Check password validity criteria.
                    _validPassword = CheckPasswordCriteria(this.pbNewPassword1.Password);
                    if (_validPassword)
                    {
                        _newPassword = this.pbNewPassword1.Password;
                    }
                }
                else
                {
                    //bypassing password restrictions
                    _validPassword = true;
                    _newPassword = this.pbNewPassword1.Password;
                }
            }

            // Reads whichever confirmation box is visible; the twins are kept equal, so both hold
            // the same value. An empty confirmation forces _validPassword to false, so a password
            // counts only after both entries are made. For example, "Abc12345!" with no
            // confirmation yet is not accepted until the confirmation box loses focus with a
            // match.
            string compareField = "";
            if (this.pbNewPassword2.Visibility == Visibility.Visible)
            {
                compareField = this.pbNewPassword2.Password;
            }
            else
            {
                compareField = this.txtNewPassword2.Text;
            }


            if (compareField.Length > 0)
            {
                if (compareField != this.pbNewPassword1.Password)
                {
                    this.txtSystemMessage.Text = "Passwords do not match";
                    _validPassword = false;
                }
                else
                {
                    this.txtSystemMessage.Text = "";
                }
            }
            else
            {
                this.txtSystemMessage.Text = "";
                _validPassword = false;
            }
        }

        /// <summary>
        /// Same flow for the plain text twin. The comparison below uses pbNewPassword1.Password,
        /// which txtNewPassword1_TextChanged keeps equal to this box's text.
        /// </summary>
        private void txtNewPassword1_LostFocus(object sender, RoutedEventArgs e)
        {
            if (this.txtNewPassword1.Text.Length > 0)
            {
                if (!_bypassPasswordRestrictions)
                {
                    // Check password validity criteria.
                    _validPassword = CheckPasswordCriteria(this.txtNewPassword1.Text);
                    if (_validPassword)
                    {
                        _newPassword = this.txtNewPassword1.Text;
                    }
                }
                else
                {
                    //bypassing password restrictions
                    _validPassword = true;
                    _newPassword = this.txtNewPassword1.Text;
                }
            }

            string compareField = "";
            if (this.pbNewPassword2.Visibility == Visibility.Visible)
            {
                compareField = this.pbNewPassword2.Password;
            }
            else
            {
                compareField = this.txtNewPassword2.Text;
            }


            if (compareField.Length > 0)
            {
                if (compareField != this.pbNewPassword1.Password)
                {
                    this.txtSystemMessage.Text = "Passwords do not match";
                    _validPassword = false;
                }
                else
                {
                    this.txtSystemMessage.Text = "";
                }
            }
            else
            {
                this.txtSystemMessage.Text = "";
                _validPassword = false;
            }
        }

        /// <summary>
        /// Confirmation box: a mismatch or an empty entry clears _validPassword. A match reruns the
        /// rules on the first entry, so the result does not depend on the order in which the boxes
        /// lost focus.
        /// </summary>
        private void pbNewPassword2_LostFocus(object sender, RoutedEventArgs e)
        {
            if (this.pbNewPassword2.Password.Length > 0)
            {
                if (this.pbNewPassword2.Password != this.pbNewPassword1.Password)
                {
                    this.txtSystemMessage.Text = "Passwords do not match";
                    _validPassword = false;
                }
                else
                {
                    this.txtSystemMessage.Text = "";
                    // A match between the two entries marks the password valid when it meets the
                    // rules or the bypass is on.
                    _validPassword = _bypassPasswordRestrictions || CheckPasswordCriteria(this.pbNewPassword1.Password);
                    if (_validPassword)
                    {
                        _newPassword = this.pbNewPassword1.Password;
                    }
                }
            }
            else
            {
                this.txtSystemMessage.Text = "";
                _validPassword = false;
            }
        }

        /// <summary>
        /// Checks only that the text twin is non-empty, then compares the two masked boxes. This
        /// works because the TextChanged handlers copy every edit between each twin pair.
        /// </summary>
        private void txtNewPassword2_LostFocus(object sender, RoutedEventArgs e)
        {
            if (this.txtNewPassword2.Text.Length > 0)
            {
                if (this.pbNewPassword2.Password != this.pbNewPassword1.Password)
                {
                    this.txtSystemMessage.Text = "Passwords do not match";
                    _validPassword = false;
                }
                else
                {
                    this.txtSystemMessage.Text = "";
                    _validPassword = _bypassPasswordRestrictions || CheckPasswordCriteria(this.pbNewPassword1.Password);
                    if (_validPassword)
                    {
                        _newPassword = this.pbNewPassword1.Password;
                    }
                }
            }
            else
            {
                this.txtSystemMessage.Text = "";
                _validPassword = false;
            }
        }
        #endregion

        #region Key Up
        /// <summary>
        /// Keeps both current-password boxes and _currentPassword in step on every key release, so
        /// the CurrentPassword getter returns what was typed in either box.
        /// </summary>
        private void pbCurrentPassword_KeyUp(object sender, KeyEventArgs e)
        {
            this.txtCurrentPassword.Text = this.pbCurrentPassword.Password;
            _currentPassword = this.pbCurrentPassword.Password;
        }

        private void txtCurrentPassword_KeyUp(object sender, KeyEventArgs e)
        {
            this.pbCurrentPassword.Password = this.txtCurrentPassword.Text;
            _currentPassword = this.txtCurrentPassword.Text;
        }
        #endregion

        #region Text Changed
        /// <summary>
        /// The inequality check ends the mirroring. After the text box takes this value, its
        /// TextChanged handler finds the two equal and does not write back, so the handlers do not
        /// loop. Any edit also clears the mismatch message.
        /// </summary>
        private void pbNewPassword1_PasswordChanged(object sender, RoutedEventArgs e)
        {
            this.txtSystemMessage.Text = "";

            if (this.pbNewPassword1.Password != this.txtNewPassword1.Text)
            {
                this.txtNewPassword1.Text = this.pbNewPassword1.Password;
            }
        }

        private void txtNewPassword1_TextChanged(object sender, TextChangedEventArgs e)
        {
            this.txtSystemMessage.Text = "";

            if (this.pbNewPassword1.Password != this.txtNewPassword1.Text)
            {
                this.pbNewPassword1.Password = this.txtNewPassword1.Text;
            }
        }

        private void pbNewPassword2_PasswordChanged(object sender, RoutedEventArgs e)
        {
            this.txtSystemMessage.Text = "";

            if (this.pbNewPassword2.Password != this.txtNewPassword2.Text)
            {
                this.txtNewPassword2.Text = this.pbNewPassword2.Password;
            }
        }

        private void txtNewPassword2_TextChanged(object sender, TextChangedEventArgs e)
        {
            this.txtSystemMessage.Text = "";

            if (this.pbNewPassword2.Password != this.txtNewPassword2.Text)
            {
                this.pbNewPassword2.Password = this.txtNewPassword2.Text;
            }
        }
        #endregion

        #region SetPasswordReqValues
        /// <summary>
        /// Picks the rule source by request type. Admin and User query the default endpoint by
        /// _profileID. NewAccount reads LaunchPadBaseURI from appSettings and first asks for the
        /// new-account profile ID. Any other value looks the rules up with the entered username and
        /// current password. The labels then get their counts and start collapsed.
        /// </summary>
        private void SetPasswordReqValues()
        {
            if (_changeRequestFrom == ChangeRequestFrom.Admin)
            {
                IUser cli = Utility.WCF.Create<IUser>();
                _requirementsList = cli.GetProfilePasswordPropertiesByProfileID(_profileID, _changeRequestFrom);
            }
            else if (_changeRequestFrom == ChangeRequestFrom.User)
            {
                IUser cli = Utility.WCF.Create<IUser>();
                _requirementsList = cli.GetProfilePasswordPropertiesByProfileID(_profileID, _changeRequestFrom);
            }
            else if (_changeRequestFrom == ChangeRequestFrom.NewAccount)
            {
                string launchPadBaseURI = System.Configuration.ConfigurationManager.AppSettings["LaunchPadBaseURI"];
                IUser cli = Utility.WCF.Create<IUser>(launchPadBaseURI);

                long newAccountProfileID = cli.GetNewAccountProfileID();
                // A zero profile ID returns before any rules are loaded and before the labels are
                // filled. The list stays empty, so CheckPasswordCriteria accepts any password.
                if (newAccountProfileID == 0) return;

                _requirementsList = cli.GetProfilePasswordPropertiesByProfileID(newAccountProfileID, _changeRequestFrom);
            }
            else
            {
                string launchPadBaseURI = System.Configuration.ConfigurationManager.AppSettings["LaunchPadBaseURI"];
                IUser cli = Utility.WCF.Create<IUser>(launchPadBaseURI);
                _requirementsList = cli.GetProfilePasswordProperties(_username, _currentPassword, _changeRequestFrom);
            }

            foreach (Tuple<string, int> req in _requirementsList)
            {
                // Stripping colons lets "Numbers:" and "Numbers" match the same case. Names that
                // match no case are skipped here and in CheckPasswordCriteria.
                switch (req.Item1.Replace(":", ""))
                {
                    case "Password Length":
                        // A count of zero leaves the placeholder text unreplaced. The label is
                        // never shown for it, because CheckPasswordCriteria collapses a label
                        // whose rule count is not positive. For a count of 8, the "<%charcount%>"
                        // placeholder becomes "8".
                        if (req.Item2 > 0)
                        {
                            this.lblPasswordLength.Content = this.lblPasswordLength.Content.ToString().Replace("<%charcount%>", req.Item2.ToString());
                        }

                        this.lblPasswordLength.Visibility = Visibility.Collapsed;

                        break;

                    case "Special Characters":
                        if (req.Item2 > 0)
                        {
                            this.lblSpecialCharacters.Content = this.lblSpecialCharacters.Content.ToString().Replace("<%specchar%>", req.Item2.ToString());
                        }

                        this.lblSpecialCharacters.Visibility = Visibility.Collapsed;

                        break;

                    case "Numbers":
                        if (req.Item2 > 0)
                        {
                            this.lblNumbers.Content = this.lblNumbers.Content.ToString().Replace("<%numchar%>", req.Item2.ToString());
                        }

                        this.lblNumbers.Visibility = Visibility.Collapsed;

                        break;

                    case "Upper Cased Characters":
                        if (req.Item2 > 0)
                        {
                            this.lblUpperCasedCharacters.Content = this.lblUpperCasedCharacters.Content.ToString().Replace("<%ucchar%>", req.Item2.ToString());
                        }

                        this.lblUpperCasedCharacters.Visibility = Visibility.Collapsed;

                        break;

                    case "Lower Cased Characters":
                        if (req.Item2 > 0)
                        {
                            this.lblLowerCasedCharacters.Content = this.lblLowerCasedCharacters.Content.ToString().Replace("<%lcchar%>", req.Item2.ToString());
                        }

                        this.lblLowerCasedCharacters.Visibility = Visibility.Collapsed;

                        break;

                    case "Alpha Characters":
                        if (req.Item2 > 0)
                        {
                            this.lblAlphaCharacters.Content = this.lblAlphaCharacters.Content.ToString().Replace("<%alphachar%>", req.Item2.ToString());
                        }

                        this.lblAlphaCharacters.Visibility = Visibility.Collapsed;

                        break;
                }
            }
        }
        #endregion

        #region CheckPasswordCriteria
        /// <summary>
        /// Checks every rule without stopping at the first failure, so all failing requirement
        /// labels appear together and labels for rules that pass are hidden. For example, with
        /// Password Length 8 and Numbers 2, "abc1" fails both (length 4 &lt; 8, one digit &lt; 2),
        /// shows both labels and returns false. It changes UI elements, so it must run on the UI
        /// thread.
        /// </summary>
        private bool CheckPasswordCriteria(string Password)
        {
            bool valid = true;

            foreach (Tuple<string, int> req in _requirementsList)
            {
                if (req.Item1.Replace(":", "") == "Password Length")
                {
                    if (req.Item2 > 0 && Password.Length < req.Item2)
                    {
                        this.lblPasswordLength.Visibility = Visibility.Visible;
                        valid = false;
                    }
                    else
                    {
                        this.lblPasswordLength.Visibility = Visibility.Collapsed;
                    }
                }

                if (req.Item1.Replace(":", "") == "Special Characters")
                {
                    // Counts the matching characters anywhere in the password, not runs of them.
                    // For example, "a!!b" counts 2 special characters.
                    if (req.Item2 > 0 && Regex.Matches(Password, this._specChars).Count < req.Item2)
                    {
                        this.lblSpecialCharacters.Visibility = Visibility.Visible;
                        valid = false;
                    }
                    else
                    {
                        this.lblSpecialCharacters.Visibility = Visibility.Collapsed;
                    }
                }

                if (req.Item1.Replace(":", "") == "Numbers")
                {
                    if (req.Item2 > 0 && Regex.Matches(Password, this._numbers).Count < req.Item2)
                    {
                        this.lblNumbers.Visibility = Visibility.Visible;
                        valid = false;
                    }
                    else
                    {
                        this.lblNumbers.Visibility = Visibility.Collapsed;
                    }
                }

                if (req.Item1.Replace(":", "") == "Upper Cased Characters")
                {
                    if (req.Item2 > 0 && Regex.Matches(Password, this._upperCase).Count < req.Item2)
                    {
                        this.lblUpperCasedCharacters.Visibility = Visibility.Visible;
                        valid = false;
                    }
                    else
                    {
                        this.lblUpperCasedCharacters.Visibility = Visibility.Collapsed;
                    }
                }

                if (req.Item1.Replace(":", "") == "Lower Cased Characters")
                {
                    if (req.Item2 > 0 && Regex.Matches(Password, this._lowerCase).Count < req.Item2)
                    {
                        this.lblLowerCasedCharacters.Visibility = Visibility.Visible;
                        valid = false;
                    }
                    else
                    {
                        this.lblLowerCasedCharacters.Visibility = Visibility.Collapsed;
                    }
                }

                if (req.Item1.Replace(":", "") == "Alpha Characters")
                {
                    if (req.Item2 > 0 && Regex.Matches(Password, this._alpha).Count < req.Item2)
                    {
                        this.lblAlphaCharacters.Visibility = Visibility.Visible;
                        valid = false;
                    }
                    else
                    {
                        this.lblAlphaCharacters.Visibility = Visibility.Collapsed;
                    }
                }
            }

            // The requirement panel is shown only when at least one rule failed, and is hidden
            // again once a later check passes.
            if (!valid)
            {
                this.brdPwdRequirements.Visibility = Visibility.Visible;
                this.grdPwdRequirements.Visibility = Visibility.Visible;
            }
            else
            {
                this.brdPwdRequirements.Visibility = Visibility.Collapsed;
                this.grdPwdRequirements.Visibility = Visibility.Collapsed;
            }

            return valid;
        }
        #endregion

        #region chbBypassRestrictions Checked/Unchecked
        /// <summary>
        /// Turning bypass on accepts any non-empty text in the visible new-password box at once,
        /// with no rule or confirmation check. The requirement panel is hidden because the rules no
        /// longer apply.
        /// </summary>
        private void chbBypassRestrictions_Checked(object sender, RoutedEventArgs e)
        {
            //bypassing password restrictions
            _bypassPasswordRestrictions = true;

            // Reads the visible box of the pair; the mirroring handlers keep both boxes holding
            // the same text.
            string newPwdField = (this.pbNewPassword1.Visibility == Visibility.Visible ? this.pbNewPassword1.Password : this.txtNewPassword1.Text);
            if (newPwdField.Length > 0)
            {
                _validPassword = true;
                _newPassword = newPwdField;
            }
            else
            {
                _validPassword = false;
            }

            this.brdPwdRequirements.Visibility = Visibility.Collapsed;
            this.grdPwdRequirements.Visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// Turning bypass off reruns the rules on the current entry, so failing labels reappear at
        /// once. If the field is empty, _validPassword keeps the value it had.
        /// </summary>
        private void chbBypassRestrictions_Unchecked(object sender, RoutedEventArgs e)
        {
            _bypassPasswordRestrictions = false;

            string newPwdField = (this.pbNewPassword1.Visibility == Visibility.Visible ? this.pbNewPassword1.Password : this.txtNewPassword1.Text);
            if (newPwdField.Length > 0)
            {
                // Check password validity criteria.
                _validPassword = CheckPasswordCriteria(newPwdField);
                if (_validPassword)
                {
                    _newPassword = newPwdField;
                }
            }
        }
        #endregion

        #endregion

    }
}
