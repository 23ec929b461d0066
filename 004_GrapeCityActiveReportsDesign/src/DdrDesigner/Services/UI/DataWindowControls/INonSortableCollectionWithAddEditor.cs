namespace GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DataWindowControls
{
    /// <summary>
    /// A collection editor that adds and removes items but does not reorder them (declared nowhere in the tree; written from its callers: the list pages implement it
    /// and the collection toolbar tests for it).
    /// </summary>
    internal interface INonSortableCollectionWithAddEditor : INonSortableCollectionEditor, ICollectionWithAddEditor
    {
    }
}
