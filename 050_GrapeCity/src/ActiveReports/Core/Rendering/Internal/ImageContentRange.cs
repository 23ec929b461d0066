using System;
using System.IO;
using GrapeCity.ActiveReports.Extensibility.Rendering;
using GrapeCity.ActiveReports.FormattedText.Layout.Boxes;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
    /// <summary>
    /// Represents the html element IMG.
    /// </summary>
    internal class ImageContentRange : ContentNode
    {
        #region Fields
        private readonly string _src;
        #endregion

        #region Constructors
        /// <summary>
        /// Initializes a new instance of <see cref="ImageContentRange"/> class.
        /// </summary>
        /// <param name="element">The instance of <see cref="ElementNode"/> that represents an image.</param>
        public ImageContentRange(ElementNode element)
            : base(element)
        {
            // Without a src attribute, ImageSource stays null and GetImage falls back to the
            // placeholder.
            if (element.HasAttribute("src"))
                _src = element.GetAttribute("src");
        }
        #endregion

        #region Public methods
        /// <summary>
        /// Get the image to the <see cref="ImageContentRange"/>.
        /// </summary>
        /// <param name="imageService"></param>
        /// <returns>The instance of <see cref="ImageInfo"/> that contains <see cref="Stream"/> and <see cref="String"/>
        /// of MimeType value.</returns>
        /// <remarks>
        /// If the attribute src of IMG is null or
        /// <see cref="Stream"/> of <see cref="ImageInfo"/> is null, then the NoImage is
        /// returned.
        /// </remarks>
        public ImageInfo GetImage(IImageLocatorService imageService)
        {
            // Any result with no stream, including no result at all, is replaced by a bitmap
            // resource embedded in this assembly. Each call opens a new resource stream, and the
            // caller owns it.
            var result = BorderPainter.GetImage(imageService, ImageSource);
            return result?.Stream != null
                ? result : new ImageInfo(GetType().Module.Assembly.GetManifestResourceStream(
                    "GrapeCity.ActiveReports.Rendering.Res.NoImage.bmp"), "image/bmp");
        }
        #endregion

        #region Internal properties
        /// <summary>
        /// Gets the attribute of this img element, whose name is src.
        /// </summary>
        internal string ImageSource => _src;
        #endregion

        #region Overrides of Object
        /// <summary>
        /// Returns a string that represents the current <see cref="Object"/>
        /// </summary>
        /// <returns>
        /// A <see cref="T:System.String"/> that represents the current <see cref="T:System.Object"/>.
        /// </returns>
        public override string ToString()
        {
            return "ImageContentRange {" + ImageSource + "}";
        }
        #endregion
    }
}
