/*
 * Editor capability that adds a new item to its collection.
 */
namespace GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DataWindowControls
{
    internal interface ICollectionWithAddEditor
    {
        void AddItem();
    }
}
