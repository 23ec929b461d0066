using System.Drawing;
namespace GrapeCity.ActiveReports.Design.Win.Internal
{
    /// <summary>
    /// Represents an image and optional text combined with the image.
    /// </summary>
    internal struct ImageTextCaption
    {
        /// <summary>
        /// Represents the empty instance of the <see cref="ImageTextCaption" /> struct.
        /// </summary>
        private static readonly ImageTextCaption empty;

        /// <summary>
        /// References the image to show.
        /// </summary>
        private readonly Image image;

        /// <summary>
        /// References the text to show.
        /// </summary>
        private readonly string text;

        /// <summary>
        /// Holds the position of text in the combined image.
        /// </summary>
        private readonly CombineTextPosition textPosition;

        /// <summary>
        /// Gets an empty <see cref="ImageTextCaption" />.
        /// </summary>
        /// <value>An empty <see cref="ImageTextCaption" />.</value>
        public static ImageTextCaption Empty
        {
            // Returns the default struct: a null image, null text and NoText. This differs from
            // the one-argument constructor, which sets the text to an empty string.
            get { return ImageTextCaption.empty; }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ImageTextCaption" /> struct.
        /// </summary>
        /// <param name="image">The image to use.</param>
        /// <param name="textPosition">The position of text in the image.</param>
        /// <param name="text">The text to show.</param>
        public ImageTextCaption(Image image, CombineTextPosition textPosition, string text)
        {
            // Values are stored as given; neither the image nor the text is checked for null.
            this.image = image;
            this.textPosition = textPosition;
            this.text = text;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ImageTextCaption" /> struct.
        /// </summary>
        /// <param name="image">The image to use.</param>
        public ImageTextCaption(Image image)
        {
            this.image = image;
            // An image-only caption uses NoText with empty text, so its Text is never null.
            this.textPosition = CombineTextPosition.NoText;
            this.text = string.Empty;
        }

        /// <summary>
        /// Gets an <see cref="Image" /> object.
        /// </summary>
        /// <value>An <see cref="Image" /> object.</value>
        public Image Image
        {
            // The image reference is shared, not copied, so disposing it elsewhere affects this
            // caption.
            get { return this.image; }
        }

        /// <summary>
        /// Gets the text to show.
        /// </summary>
        /// <value>The text to show.</value>
        public string Text
        {
            get { return this.text; }
        }

        /// <summary>
        /// Gets the position of text in the combined image.
        /// </summary>
        /// <value>The position of text in the combined image.</value>
        public CombineTextPosition TextPosition
        {
            get { return this.textPosition; }
        }

        /// <summary>
        /// Defines constants for position of the text to show on an image.
        /// </summary>
        public enum CombineTextPosition
        {
            /// <summary>
            /// No text.
            /// </summary>
            NoText = 0,

            /// <summary>
            /// Left-Top text position on the image.
            /// </summary>
            LeftTop = 1,

            /// <summary>
            /// Left-Bottom text position on the image.
            /// </summary>
            LeftBottom = 2,

            /// <summary>
            /// Right-Top text position on the image.
            /// </summary>
            RightTop = 3,

            /// <summary>
            /// Right-Bottom text position on the image.
            /// </summary>
            RightBottom = 4
        }
    }
}
