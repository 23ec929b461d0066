namespace GrapeCity.ActiveReports.Design.Resources
{
    /// <summary>
    /// The ChartAppearance smart panel's strings and images, read by its pages (written for the build: declared in no file
    /// of the tree; members from the names the pages read; the _16/_32 members are icons).
    /// </summary>
    internal class ChartAppearanceSmartPanel
    {
        private static global::System.Resources.ResourceManager resourceMan;

        internal static global::System.Resources.ResourceManager ResourceManager => resourceMan ?? (resourceMan = new global::System.Resources.ResourceManager("GrapeCity.ActiveReports.Design.Resources.ChartAppearanceSmartPanel", typeof(ChartAppearanceSmartPanel).Assembly));

        internal static global::System.Globalization.CultureInfo Culture { get; set; }

        internal static string Appearance3DEffectSubTitle => ResourceManager.GetString("Appearance3DEffectSubTitle", Culture);
        internal static string Appearance3DEffectTitle => ResourceManager.GetString("Appearance3DEffectTitle", Culture);
        internal static string AppearanceChartAreaSubTitle => ResourceManager.GetString("AppearanceChartAreaSubTitle", Culture);
        internal static string AppearanceChartAreaTitle => ResourceManager.GetString("AppearanceChartAreaTitle", Culture);
        internal static string AppearancePaletteSubTitle => ResourceManager.GetString("AppearancePaletteSubTitle", Culture);
        internal static string AppearancePaletteTitle => ResourceManager.GetString("AppearancePaletteTitle", Culture);
        internal static string AppearancePlotAreaSubTitle => ResourceManager.GetString("AppearancePlotAreaSubTitle", Culture);
        internal static string AppearancePlotAreaTitle => ResourceManager.GetString("AppearancePlotAreaTitle", Culture);
        internal static string AppearanceTitleSubTitle => ResourceManager.GetString("AppearanceTitleSubTitle", Culture);
        internal static string AppearanceTitleTitle => ResourceManager.GetString("AppearanceTitleTitle", Culture);
        internal static string ChartAppearance3DEffectBarsAsCylindersLabel => ResourceManager.GetString("ChartAppearance3DEffectBarsAsCylindersLabel", Culture);
        internal static string ChartAppearance3DEffectClusteredLabel => ResourceManager.GetString("ChartAppearance3DEffectClusteredLabel", Culture);
        internal static string ChartAppearance3DEffectDisplayIn3DLabel => ResourceManager.GetString("ChartAppearance3DEffectDisplayIn3DLabel", Culture);
        internal static string ChartAppearance3DEffectHorizontalRotationLabel => ResourceManager.GetString("ChartAppearance3DEffectHorizontalRotationLabel", Culture);
        internal static string ChartAppearance3DEffectOrthogrpahicLabel => ResourceManager.GetString("ChartAppearance3DEffectOrthogrpahicLabel", Culture);
        internal static string ChartAppearance3DEffectPageTitle => ResourceManager.GetString("ChartAppearance3DEffectPageTitle", Culture);
        internal static string ChartAppearance3DEffectPerspectiveLabel => ResourceManager.GetString("ChartAppearance3DEffectPerspectiveLabel", Culture);
        internal static string ChartAppearance3DEffectShadingLabel => ResourceManager.GetString("ChartAppearance3DEffectShadingLabel", Culture);
        internal static string ChartAppearance3DEffectVerticalRotationLabel => ResourceManager.GetString("ChartAppearance3DEffectVerticalRotationLabel", Culture);
        internal static string ChartAppearance3DEffectWallThicknessLabel => ResourceManager.GetString("ChartAppearance3DEffectWallThicknessLabel", Culture);
        internal static string ChartAppearance3DEfffectDefaultsLabel => ResourceManager.GetString("ChartAppearance3DEfffectDefaultsLabel", Culture);
        internal static string ChartAppearanceChartAreaPageTitle => ResourceManager.GetString("ChartAppearanceChartAreaPageTitle", Culture);
        internal static string ChartAppearanceCustomPaletteColorsPageTitle => ResourceManager.GetString("ChartAppearanceCustomPaletteColorsPageTitle", Culture);
        internal static string ChartAppearancePaletteNotFound => ResourceManager.GetString("ChartAppearancePaletteNotFound", Culture);
        internal static string ChartAppearancePalettePageTitle => ResourceManager.GetString("ChartAppearancePalettePageTitle", Culture);
        internal static string ChartAppearancePlotAreaPageTitle => ResourceManager.GetString("ChartAppearancePlotAreaPageTitle", Culture);
        internal static string ChartAppearanceSubTitle => ResourceManager.GetString("ChartAppearanceSubTitle", Culture);
        internal static string ChartAppearanceTitle => ResourceManager.GetString("ChartAppearanceTitle", Culture);
        internal static string ChartAppearanceTitlePageTitle => ResourceManager.GetString("ChartAppearanceTitlePageTitle", Culture);
        internal static string ChartCustomPaletteColorsPageTitle => ResourceManager.GetString("ChartCustomPaletteColorsPageTitle", Culture);
        internal static string ChartPaletteLabel => ResourceManager.GetString("ChartPaletteLabel", Culture);
        internal static string ChartSmartPanelAppearanceName => ResourceManager.GetString("ChartSmartPanelAppearanceName", Culture);
        internal static string ChartSmartPanelAppearanceTitle => ResourceManager.GetString("ChartSmartPanelAppearanceTitle", Culture);
        internal static System.Drawing.Bitmap Chart_Area_16 => (System.Drawing.Bitmap)ResourceManager.GetObject("Chart_Area_16", Culture);
        internal static System.Drawing.Bitmap Chart_Area_32 => (System.Drawing.Bitmap)ResourceManager.GetObject("Chart_Area_32", Culture);
        internal static string CustomPaletteColors_Panel => ResourceManager.GetString("CustomPaletteColors_Panel", Culture);
        internal static System.Drawing.Bitmap Palette_16 => (System.Drawing.Bitmap)ResourceManager.GetObject("Palette_16", Culture);
        internal static System.Drawing.Bitmap Palette_32 => (System.Drawing.Bitmap)ResourceManager.GetObject("Palette_32", Culture);
        internal static System.Drawing.Bitmap Plot_Area_16 => (System.Drawing.Bitmap)ResourceManager.GetObject("Plot_Area_16", Culture);
        internal static System.Drawing.Bitmap Plot_Area_32 => (System.Drawing.Bitmap)ResourceManager.GetObject("Plot_Area_32", Culture);
        internal static System.Drawing.Bitmap Title_16 => (System.Drawing.Bitmap)ResourceManager.GetObject("Title_16", Culture);
        internal static System.Drawing.Bitmap Title_32 => (System.Drawing.Bitmap)ResourceManager.GetObject("Title_32", Culture);
        internal static System.Drawing.Bitmap _3D_Effect_16 => (System.Drawing.Bitmap)ResourceManager.GetObject("_3D_Effect_16", Culture);
        internal static System.Drawing.Bitmap _3D_Effect_32 => (System.Drawing.Bitmap)ResourceManager.GetObject("_3D_Effect_32", Culture);
    }
}
