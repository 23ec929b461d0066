/*
 * Immutable value built either with an image alone, which gives empty text and NoText, or with an
 * image, a text and a CombineTextPosition. Empty returns the default value, which has a null
 * image, null text and NoText, because NoText is the enum's zero member.
 */
using System.Drawing;
using System.Drawing.Drawing2D;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	/// <summary>
	/// Holds an image together with a text and the position of that text
	/// </summary>
	internal struct ImageWithText
	{
		public enum CombineTextPosition
		{
			NoText,
			LeftTop,
			LeftBottom,
			RightTop,
			RightBottom
		}

		private static readonly ImageWithText empty;
		private readonly Image image;
		private readonly string text;
		private readonly CombineTextPosition textPosition;

		public static ImageWithText Empty
		{
			get { return empty; }
		}

		public ImageWithText(Image image, CombineTextPosition textPosition, string text)
		{
			this.image = image;
			this.textPosition = textPosition;
			this.text = text;
		}

		public ImageWithText(Image image)
		{
			this.image = image;
			textPosition = CombineTextPosition.NoText;
			text = string.Empty;
		}
		public Image Image
		{
			get { return image; }
		}
		public string Text
		{
			get { return text; }
		}
		public CombineTextPosition TextPosition
		{
			get { return textPosition; }
		}
	}
}
