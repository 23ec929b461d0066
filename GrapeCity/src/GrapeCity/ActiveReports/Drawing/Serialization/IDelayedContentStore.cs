using GrapeCity.ActiveReports.Extensibility.Rendering.Components;

namespace GrapeCity.ActiveReports.Drawing.Serialization
{
    /// <summary>
    /// Tracks, while a page is drawn, the items whose content or visibility is known only later;
    /// each call gives the id that the drawing records in place of the content.
    /// </summary>
    public interface IDelayedContentStore
    {
        bool IsEmpty { get; }
        string TrackVisibility(IReportItem item);
        string TrackText(ITextItem textBox);
    }
}
