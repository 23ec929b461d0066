/*
 * Vertical part selector: None, Top, Middle or Bottom.
 */
namespace GrapeCity.ActiveReports.Design.ArDesigner.Views
{
    internal enum CrossControlViewPart
    {
        None,
        Top,
        Middle,
        Bottom,
    }
}
