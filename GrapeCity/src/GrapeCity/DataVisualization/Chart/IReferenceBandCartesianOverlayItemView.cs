namespace GrapeCity.DataVisualization.Chart
{
    /// <summary>
    /// Chart interface, written from its callers.
    /// </summary>
    public interface IReferenceBandCartesianOverlayItemView : ICartesianOverlayItemView
    {
    }
}
