namespace GrapeCity.ActiveReports.Design.DdrDesigner.Tools
{
    /// <summary>
    /// The enum expression converter bound to the designer's text alignments (<see cref="Enums.TextAlign"/>), for
    /// the items that set it on their style's TextAlign (StyleDesigner.SetTextAlignTypeConverter: input fields, the
    /// map, its legends and titles). Written from its callers (declared in no file of the tree).
    /// </summary>
    public class TextAlignEnumExpressionInfoConverter : EnumExpressionInfoConverter
    {
        public TextAlignEnumExpressionInfoConverter()
            : base(typeof(Enums.TextAlign))
        {
        }
    }
}
