namespace GrapeCity.ActiveReports.Design.DdrDesigner.Services.Behavior
{
    /// <summary>
    /// Supplies the item info context.
    /// </summary>
    internal interface IItemInfoContextProvider
    {
        ItemInfoContext GetItemInfoContext();
    }
}
