/*
 * Immutable pairing of an image with optional text and a CombineTextPosition for that text.
 */
using System.Drawing;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	struct ImageWithText
	{
		readonly Image image;

		readonly CombineTextPosition textPosition;

		readonly string text;

		/// <summary>
		/// Default value: null image, null text and NoText, unlike the image-only constructor,
		/// which sets the text to an empty string.
		/// </summary>
		public static readonly ImageWithText Empty;

		public ImageWithText(Image image, CombineTextPosition textPosition, string combineWithText)
		{
			this.image = image;
			this.textPosition = textPosition;
			text = combineWithText;
		}

		public ImageWithText(Image image)
		{
			this.image = image;
			textPosition = CombineTextPosition.NoText;
			text = string.Empty;
		}

		public Image Image => image;

		public string Text => text;

		public CombineTextPosition TextPosition => textPosition;

        public enum CombineTextPosition
		{
			NoText,
			LeftTop,
			LeftBottom,
			RightTop,
			RightBottom
		}
	}
}
