using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Extensibility.Rendering.Components.DV
{
    /// <summary>
    /// The pointer.
    /// </summary>
    public interface IPointer
    {
        /// <summary>
        /// The style.
        /// </summary>
        IStyle Style { get; }

        /// <summary>
        /// The width.
        /// </summary>
        Length NeedleWidth { get; }

        /// <summary>
        /// The width of the pin.
        /// </summary>
        Length NeedlePinWidth { get; }

        /// <summary>
        /// The value.
        /// </summary>
        double End { get; }
    }
}
