/*
 * Seven designer action names, Create through Rename, numbered 0 to 6.
 */
namespace GrapeCity.ActiveReports.Design.DdrDesigner.Services.Infrastructure
{
    internal enum ActionsName
    {
        Create,
        Delete,
        Edit,
        Set,
        Move,
        Size,
        Rename
    }
}
