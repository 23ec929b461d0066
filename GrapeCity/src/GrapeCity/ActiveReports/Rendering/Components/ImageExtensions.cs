/*
 * Gives IImage a shortcut that asks the image's own service provider for an image locator and
 * returns null when there is none.
 */
namespace GrapeCity.ActiveReports.Rendering.Components
{
    public static class ImageExtensions
    {
        /// <summary>
        /// allowEmfWmf is passed straight to the locator.
        /// </summary>
        public static GrapeCity.ActiveReports.Extensibility.Rendering.ImageInfo GetImageData(this GrapeCity.ActiveReports.Extensibility.Rendering.Components.IImage image, bool allowEmfWmf = false)
        {
            GrapeCity.ActiveReports.Extensibility.Rendering.IImageLocatorService service = image.GetService(
                typeof(GrapeCity.ActiveReports.Extensibility.Rendering.IImageLocatorService)
            ) as GrapeCity.ActiveReports.Extensibility.Rendering.IImageLocatorService;

            if (service == null)
            {
                return null;
            }

            return service.GetImageData(image, allowEmfWmf);
        }
    }
}
