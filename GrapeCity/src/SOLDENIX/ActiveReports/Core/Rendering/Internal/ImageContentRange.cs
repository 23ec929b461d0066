/*
 * Holds an element's src attribute and turns it into image data. GetImage has BorderPainter
 * resolve the source through the given locator. When no result with a stream comes back, it
 * returns the assembly's embedded NoImage bitmap as image/bmp instead.
 */
using GrapeCity.ActiveReports.Extensibility.Rendering;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
    // Defines an image request
    internal class ImageContentRange : IBoxContent
    {
        /// <summary>
        /// Stays null when the element has no src attribute; ToString then shows empty braces.
        /// </summary>
        private readonly string _imageUrl;

        // Initializes a new instance of the <see cref="ImageContentRange"/> class
        public ImageContentRange(StyledElement element)
            : base(element)
        {
            if (element.HasAttribute("src"))
            {
                _imageUrl = element.GetAttribute("src");
            }
        }

        public ImageInfo GetImage(IImageLocatorService imageLocator)
        {
            ImageInfo imageHolder = BorderPainter.GetImage(imageLocator, ImageSource);

            if (imageHolder != null && imageHolder.Stream != null)
            {
                return imageHolder;
            }

            return new ImageInfo(GetType().Module.Assembly.GetManifestResourceStream("GrapeCity.ActiveReports.Rendering.Res.NoImage.bmp"), "image/bmp");
        }

        internal string ImageSource { get { return _imageUrl; } }
        
        public override string ToString()
        {
            return "ImageContentRange {" + ImageSource + "}";
        }
    }
}
