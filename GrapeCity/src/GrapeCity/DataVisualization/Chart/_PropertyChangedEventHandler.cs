/*
 * Delegate that receives the changed object and the name of the property that changed.
 */
namespace GrapeCity.DataVisualization.Chart
{
    public delegate void _PropertyChangedEventHandler(_NotifyPropertyChange sender, string propertyName);
}
