namespace GrapeCity.ActiveReports.Core.Export.Word.Page.Layout
{
	using System.IO;
	using DocumentFormat.OpenXml.Packaging;

	/// <summary>
	/// Pictures as image parts of the part that shows them.
	/// </summary>
	internal static class ImagePartWriter
	{
		public static string AddImagePart(MainDocumentPart part, Stream image) => Add(part, image);

		public static string ml(HeaderPart part, Stream image) => Add(part, image);

		/// <summary>
		/// Adds the picture to the part and gives the relationship id; the content type comes from the picture's first
		/// bytes (PNG, JPEG, GIF, BMP; other data is taken as PNG).
		/// </summary>
		public static string Add(OpenXmlPart part, Stream image)
		{
			var data = new MemoryStream();
			if (image.CanSeek)
				image.Position = 0;
			image.CopyTo(data);
			var bytes = data.ToArray();
			var imagePart = part.AddNewPart<ImagePart>(ContentType(bytes), null);
			using (var stream = new MemoryStream(bytes))
				imagePart.FeedData(stream);
			return part.GetIdOfPart(imagePart);
		}

		private static string ContentType(byte[] b)
		{
			if (b.Length > 3 && b[0] == 0xFF && b[1] == 0xD8)
				return "image/jpeg";
			if (b.Length > 3 && b[0] == 'G' && b[1] == 'I' && b[2] == 'F')
				return "image/gif";
			if (b.Length > 2 && b[0] == 'B' && b[1] == 'M')
				return "image/bmp";
			return "image/png";
		}
	}
}
