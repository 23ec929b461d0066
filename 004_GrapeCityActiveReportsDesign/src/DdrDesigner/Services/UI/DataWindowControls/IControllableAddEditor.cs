/*
 * Reports whether adding an item is currently allowed.
 */
namespace GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DataWindowControls
{
    internal interface IControllableAddEditor
    {
        bool CanAdd();
    }
}
