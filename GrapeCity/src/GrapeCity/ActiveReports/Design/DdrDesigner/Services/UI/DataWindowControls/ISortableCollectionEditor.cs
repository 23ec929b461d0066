/*
 * Adds moving entries up or down, each guarded by its own CanMove flag.
 */
#nullable disable
namespace GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DataWindowControls;

internal interface ISortableCollectionEditor : INonSortableCollectionEditor
{
	bool CanMoveUp { get; }

	bool CanMoveDown { get; }

	void MoveUp();

	void MoveDown();
}
