/*
 * Enumerations of light and dark tones and of named themes, plus an interface for types that
 * return a palette as a string.
 */
namespace BRIVOVEX.Core.Styles.Themes
{
    public enum Tones
    {
        Light,
        Dark
    }
    public enum Themes
    {
        Expression_Dark,
        Office_Black,
        Office_Blue,
        Office_Silver,
        Office2013,
        Summer,
        Transparent,
        Vista,
        VisualStudio2013,
        Windows7,
        Windows8,
        Windows8Touch
    }

    
    public interface ISupportDG35ThemePalette
    {
        string GetPaletteString();
    }
}
