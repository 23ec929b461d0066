namespace GrapeCity.ActiveReports.Chart.Win.Internal2
{
    /// <summary>
    /// The displayed object can be replaced at any time through the setter.
    /// </summary>
    internal interface IDisplayedObjectHost
    {
        object DisplayedObject { get; set; }
    }
}
