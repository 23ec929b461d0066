namespace GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DataWindowControls
{
    /// <summary>
    /// A reordering collection editor whose adding can be switched off (CanAdd) (declared nowhere in the tree; written from its callers: the list pages implement it
    /// and the collection toolbar tests for it).
    /// </summary>
    internal interface ISortableCollectionWithControllableAddEditor : ISortableCollectionWithAddEditor, IControllableAddEditor
    {
    }
}
