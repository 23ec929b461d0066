namespace GrapeCity.ActiveReports.Core.Export.Word.Page.Layout
{
	using System.Collections.Generic;
	using System.Globalization;
	using DocumentFormat.OpenXml;
	using DocumentFormat.OpenXml.Vml;
	using DocumentFormat.OpenXml.Wordprocessing;

	/// <summary>
	/// An image element as a picture in its own paragraph, at the element's size, indented to its left edge; an image
	/// without data writes an empty paragraph of its height.
	/// </summary>
	internal static class ImageRenderer
	{
		public static IEnumerable<OpenXmlElement> Render(ImageLayoutItem item, PageRenderContext context)
		{
			var image = item.Render(context);
			if (image?.Stream == null)
				return new List<OpenXmlElement> { ParagraphFactory.EmptyParagraph(item.Height.ToDocxTwips()) };
			var id = ImagePartWriter.Add(context.CurrentPart, image.Stream);
			var shape = new Shape
			{
				Style = "width:" + item.Width.ToPointsString() + ";height:" + item.Height.ToPointsString(),
			};
			shape.AppendChild(new ImageData { RelationshipId = id, Title = string.Empty });
			var paragraph = new Paragraph(
				new ParagraphProperties(
					new SpacingBetweenLines { Before = "0", After = "0" },
					new Indentation { Left = item.Left.ToDocxTwips() }),
				new Run(new Picture(shape)));
			if (!string.IsNullOrEmpty(item.Bookmark))
				BookmarkWriter.my(item.Bookmark, paragraph);
			WordFormatting.nc(paragraph, context);
			return new List<OpenXmlElement> { paragraph };
		}
	}
}
