/*
 * Adds reordering to the collection editor: MoveUp and MoveDown, each with its own Can check.
 */
namespace GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DataWindowControls
{
    internal interface ISortableCollectionEditor : INonSortableCollectionEditor
    {
        void MoveUp();

        void MoveDown();

        bool CanMoveUp { get; }

        bool CanMoveDown { get; }
    }
}
