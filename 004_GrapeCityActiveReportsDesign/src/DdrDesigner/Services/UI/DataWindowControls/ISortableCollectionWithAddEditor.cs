namespace GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DataWindowControls
{
    /// <summary>
    /// A collection editor that both reorders and adds items (declared nowhere in the tree; written from its callers: the list pages implement it
    /// and the collection toolbar tests for it).
    /// </summary>
    internal interface ISortableCollectionWithAddEditor : ISortableCollectionEditor, ICollectionWithAddEditor
    {
    }
}
