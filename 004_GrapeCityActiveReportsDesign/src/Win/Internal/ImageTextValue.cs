using System.Drawing;
using GrapeCity.Viewer.Common;
namespace GrapeCity.ActiveReports.Design.Win.Internal
{
    // Holds icon and text bundles.
    internal partial struct ImageTextValue
    {
        /// <summary>
        /// The shared value with no image and no text.
        /// </summary>
        public static ImageTextValue Empty
        {
            get
            {
                return empty;
            }
        }

        /// <summary>
        /// Constructs an icon with a text overlay.
        /// </summary>
        /// <param name="image">Image to draw at bounds.</param>
        /// <param name="position">The position of text on the image</param>
        /// <param name="text">Text to draw at text centroid.</param>
        public ImageTextValue(Image image, CombineTextPosition position, string text)
        {
            this.image = image;
            this.textPosition = position;
            this.text = text;
        }

        /// <summary>
        /// Constructs an icon without a text overlay.
        /// </summary>
        /// <param name="image">Image to draw at bounds.</param>
        public ImageTextValue(Image image)
        {
            this.image = image;
            this.textPosition = CombineTextPosition.NoText;
            this.text = string.Empty;
        }

        /// <summary>
        /// Gets the bitmap to draw at the bounds.
        /// </summary>
        public Image Image
        {
            get
            {
                return image;
            }
        }

        /// <summary>
        /// Gets the text to draw at the centroid.
        /// </summary>
        public string Text
        {
            get
            {
                return text;
            }
        }

        /// <summary>
        /// Gets the position of text to draw on the image
        /// </summary>
        public CombineTextPosition TextPosition
        {
            get
            {
                return textPosition;
            }
        }
    }
}
