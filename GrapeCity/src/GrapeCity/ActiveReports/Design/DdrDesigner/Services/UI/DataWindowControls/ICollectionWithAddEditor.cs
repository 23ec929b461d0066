/*
 * Collection editor that adds a new item through AddItem.
 */
namespace GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DataWindowControls;

internal interface ICollectionWithAddEditor
{
	void AddItem();
}
