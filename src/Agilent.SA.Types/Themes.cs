namespace Agilent.SA.Types
{
    /// <summary>
    /// Colour themes of the user interface; the H forms are the high-contrast ones. Winforms and Air
    /// belong to the Windows Forms interface, Acrylic to the WPF one.
    /// </summary>
    public enum Themes
    {
        Winforms,
        WinformsH,
        Air,
        AirH,
        Acrylic,
        AcrylicH,
    }
}
