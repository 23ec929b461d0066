/*
 * Lets a collection editor report whether an item can be added.
 */
namespace GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DataWindowControls;

internal interface IControllableAddEditor
{
	bool CanAdd();
}
