namespace GrapeCity.ActiveReports.Design.Resources {
    using System.Drawing;

    /// <summary>
    ///   The menu and command bar icon strips that the page designer's ImageResolver cuts into
    ///   16x16 icons (their images are not in the tree): blank placeholders, one 16x16 cell for
    ///   each icon the resolver maps (52 standard menu commands, 7 report menu commands).
    /// </summary>
    internal partial class CommonResources {

        internal static Bitmap StandardMenuIcons => BlankStrip(52);

        internal static Bitmap ReportsMenuIcons => BlankStrip(7);

        internal static Bitmap CommandBar => BlankStrip(1);

        internal static Bitmap TablixCommandStrip => BlankStrip(1);

        internal static Bitmap FixedPageCommandBarFlat => BlankStrip(1);

        private static Bitmap BlankStrip(int icons) => new Bitmap(16 * icons, 16);
    }
}
