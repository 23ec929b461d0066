namespace GrapeCity.DataVisualization.Options
{
    /// <summary>
    /// Names of the built-in palettes (written from its callers: a palette option given as one of
    /// these names takes the colours PaletteColorUtility.getPaletteColors holds for it).
    /// </summary>
    public enum Palette
    {
        Standard,
        Orange,
        Blue,
        HighContrast,
        Median,
        OrangeRed,
        GreenYellow,
        BlueWarm,
        BlueGreen,
        Marquee,
        Slipstream,
        Flatly,
        Cerulan,
        Office2010,
        Light,
        Paper,
        Darkly,
        Slate,
        Coral,
        Cocoa,
        RedOrange,
        Blue2,
        Organic,
        Dark,
        RedViolet,
        Yellow,
        YellowOrange,
        Cyborg,
        Superhero,
        Midnight,
        Modern,
        Violet,
        Violet2,
        Aspect,
        Zen,
        Office,
        Red,
        Grayscale,
        Green,
    }
}
