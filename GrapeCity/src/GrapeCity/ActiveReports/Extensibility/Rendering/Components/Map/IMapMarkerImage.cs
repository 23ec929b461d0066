using System.Drawing;

namespace GrapeCity.ActiveReports.Extensibility.Rendering.Components.Map
{
    /// <summary>
    /// AutoFit scales the marker image to the marker Size; None keeps the image as it is. AutoFit
    /// is the zero value and the default.
    /// </summary>
    public enum MapImageResizeMode
    {
        AutoFit,
        None
    }

    /// <summary>
    /// Represents marker image for MAP.
    /// </summary>
    public interface IMapMarkerImage
    {
        /// <summary>
        /// Represents data of the image.
        /// </summary>
        ImageInfo Image { get; }

        /// <summary>
        /// Gets the color to make transparent.
        /// </summary>
        Color TransparentColor { get; }

        /// <summary>
        /// Indicates whether an image should be scaled to fit the marker size.
        /// </summary>
        MapImageResizeMode ResizeMode { get; }
    }
}
