/*
 * Action types for report items; None is the zero default.
 */
namespace GrapeCity.ActiveReports.Design.DdrDesigner.Tools
{
    internal enum DesignActionType
    {
        None,
        Bookmark,
        Hyperlink,
        Drillthrough,
        Slice,
        ApplyParameters
    }
}
