/*
 * Returns an image's payload. Values that are already resolved (data visualizer info,
 * invalid-image markers and image info) come back unchanged. Any other value is handed to an image
 * locator service that the image itself supplies.
 */
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
using GrapeCity.ActiveReports.Extensibility.Rendering;
using GrapeCity.ActiveReports.Rendering.GraphicalRenderers;

namespace GrapeCity.ActiveReports.Core.Rendering.Components
{
    /// <summary>
    /// Image utilities.
    /// </summary>
    public static class ImageExtensions
    {
        /// <summary>
        /// allowEmfWmf only reaches the locator call; the three early returns ignore it.
        /// </summary>
        public static object GetData(this IImage image, bool allowEmfWmf = false)
        {
            var data = image.Value;

            if (data is DataVisualizerInfo)
                return data;

            if (data is InvalidImage)
                return data;

            if (data is ImageInfo)
                return data;

            // If the image offers no IImageLocatorService, locator is null and the method returns
            // null instead of throwing.
            var locator = image.GetService(typeof(IImageLocatorService)) as IImageLocatorService;
            var imageData = locator?.GetImageData(image, allowEmfWmf);

            return imageData;
        }
    }

    /// <summary>
    /// Invalid image.
    /// </summary>
    public sealed class InvalidImage
    {
        internal InvalidImage(string message)
        {
            Message = message;
        }

        /// <summary>
        /// Message
        /// </summary>
        public string Message { get; }
    }
}
