/*
 * Returns placement info for an item; ItemInfoContext is an alias for ControlPlacementInfo.
 */
namespace GrapeCity.ActiveReports.Design.DdrDesigner.Services.Behavior
{
    using ItemInfoContext = GrapeCity.ActiveReports.Design.Win.Internal.ControlPlacementInfo;
    internal interface IItemInfoContextProvider
    {
        ItemInfoContext GetItemInfoContext();
    }
}
