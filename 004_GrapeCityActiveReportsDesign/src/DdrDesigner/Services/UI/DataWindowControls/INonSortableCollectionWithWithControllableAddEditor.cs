namespace GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DataWindowControls
{
    /// <summary>
    /// A non-reordering collection editor whose adding can be switched off (CanAdd) (declared nowhere in the tree; written from its callers: the list pages implement it
    /// and the collection toolbar tests for it).
    /// </summary>
    internal interface INonSortableCollectionWithWithControllableAddEditor : INonSortableCollectionWithAddEditor, IControllableAddEditor
    {
    }
}
