/*
 * Border styles for PDF input fields: none, solid, dashed or inset.
 */
namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.InputField
{
    internal enum BorderDrawingStylePDF
    {
        None,
        Solid,
        Dashed,
        Inset
    }
}
