/*
 * Switches the application's look in one call: ApplyTheme sets the Telerik application theme from
 * a Themes value, stores that value's name under "SelectedSkin" in the application resources, and
 * swaps in the matching Skin dictionary, light or dark. The static field remembers the dictionary
 * last merged so the next call can take it out again.
 */
using System;
using System.Windows;
using Telerik.Windows.Controls;

namespace BRIVOVEX.Core.Styles.Themes
{
    /// <summary>
    /// Applies the user's skin: the Telerik application theme, the "SelectedSkin" name and the
    /// Skin_* resources of the skin's tone, merged into the application's resources.
    /// </summary>
    public static class ThemeHelper
    {
        /// <summary>
        /// Null until the first ApplyTheme call; each call replaces it, so repeated calls do not
        /// stack skins.
        /// </summary>
        private static ResourceDictionary _skin;

        public static void ApplyTheme(Themes theme)
        {
            StyleManager.ApplicationTheme = CreateTheme(theme);

            ResourceDictionary resources = Application.Current.Resources;
            resources["SelectedSkin"] = theme.ToString();
            if (_skin != null)
                resources.MergedDictionaries.Remove(_skin);
            // The tone's enum name completes the file name: Expression_Dark loads SkinDark.xaml
            // and every other theme SkinLight.xaml.
            _skin = new ResourceDictionary { Source = new Uri("/BRIVOVEX.Core;component/src/Styles/Themes/Skin" + GetTone(theme) + ".xaml", UriKind.Relative) };
            resources.MergedDictionaries.Add(_skin);
        }

        private static Tones GetTone(Themes theme)
        {
            return theme == Themes.Expression_Dark ? Tones.Dark : Tones.Light;
        }

        private static Theme CreateTheme(Themes theme)
        {
            switch (theme)
            {
                case Themes.Expression_Dark: return new Expression_DarkTheme();
                case Themes.Office_Black: return new Office_BlackTheme();
                case Themes.Office_Silver: return new Office_SilverTheme();
                case Themes.Office2013: return new Office2013Theme();
                case Themes.Summer: return new SummerTheme();
                case Themes.Transparent: return new TransparentTheme();
                case Themes.Vista: return new VistaTheme();
                case Themes.VisualStudio2013: return new VisualStudio2013Theme();
                case Themes.Windows7: return new Windows7Theme();
                case Themes.Windows8: return new Windows8Theme();
                case Themes.Windows8Touch: return new Windows8TouchTheme();
                // Any Themes value without its own case gets Office_BlueTheme.
                default: return new Office_BlueTheme();
            }
        }
    }
}
