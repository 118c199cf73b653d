using System.Windows;
using System.Windows.Media;
using BRIVOVEX.Core.Utility;

namespace BRIVOVEX.Core.User
{
    /// <summary>
    /// Row styling helpers for user lists. The brushes are looked up once, when the class is first
    /// used.
    /// </summary>
    public static class UserHelper
    {
        /// <summary>
        /// These are resolved during type initialization, so the application resources must already
        /// hold these keys. A missing key leaves the field null.
        /// </summary>
        private static readonly Brush _yellow = Application.Current.TryFindResource("Skin_GridRowBackground_Yellow") as Brush;
        private static readonly Brush _red = Application.Current.TryFindResource("Skin_GridRowBackground_Red") as Brush;
        private static readonly Brush _foreground = Application.Current.TryFindResource("Skin_LabelForegroundBrush") as Brush;
        private static readonly Brush _white = Brushes.White;
        private class Info
        {
            public Brush Background { get; set; }
            public Brush Foreground { get; set; }
            public Info(Brush background, Brush foreground)
            {
                Background = background;
                Foreground = foreground;
            }
        }

        /// <summary>
        /// returns the brush for the user background
        /// </summary>
        /// <param name="isEnabled">flag for enabled background</param>
        /// <param name="failedLoginCount">failed login count</param>
        /// <returns>Brush</returns>
        public static Brush UserBackground(bool isEnabled, int failedLoginCount = -1)
        {

            // Returns null when neither the lockout rule nor the disabled rule applies.
            Brush b = null;

            // The lockout check runs first, so a locked-out user shows red even when also
            // disabled.
            if (failedLoginCount >= Cache.UserLockoutCount())
                b = _red;

            else if (!isEnabled)
                b = _yellow;


            return b;
        }

        /// <summary>
        /// returns the foreground brush for the user rows
        /// </summary>
        /// <param name="isDeleted">flag for deleted</param>
        /// <returns>Brush</returns>
        public static Brush UserForeground(bool isDeleted)
        {
            // Deleted only changes the text colour. Background and weight come from the other
            // methods.
            Brush b = _foreground;

            if (isDeleted)
                b = Brushes.Gray;

            return b;
        }
        
        /// <summary>
        /// returns the foreground color for the failed login attempt exceeded background
        /// </summary>
        /// <param name="isEnabled">flag for enabled background</param>
        /// <param name="failedLoginCount">failed login count</param>
        /// <returns>Brush</returns>
        public static Brush UserFailedLoginExceededForegroundColor(bool isEnabled, int failedLoginCount = -1)
        {
            Brush b = null;
            // This uses the same threshold as UserBackground, so white text pairs with the red
            // background.
            if (failedLoginCount >= Cache.UserLockoutCount())
            {
                b = _white;
            }
            return b;
        }

        /// <summary>
        /// returns the foreground font weight for the failed login attempt exceeded background
        /// </summary>
        /// <param name="isEnabled">flag for enabled background</param>
        /// <param name="failedLoginCount">failed login count</param>
        /// <returns>FontWeight</returns>
        public static FontWeight UserFailedLoginExceededForegroundBold(bool isEnabled, int failedLoginCount = -1)
        {
            FontWeight b = FontWeights.Normal;
            // Bold goes with the red lockout background. Below the threshold the weight stays
            // Normal.
            if (failedLoginCount >= Cache.UserLockoutCount())
            {
                b = FontWeights.Bold;
            }
            return b;
        }



    } // End UserHelper


}
