namespace GrapeCity.ActiveReports.Design.DdrDesigner.Tools
{
    /// <summary>
    /// A <see cref="ColorExpressionInfoConverter"/> that accepts and offers Transparent. Written
    /// from its callers (declared in no file of the tree).
    /// </summary>
    public class ColorTransparentExpressionInfoConverter : ColorExpressionInfoConverter
    {
        protected override bool AllowTransparent => true;
    }
}
