using System;
using System.IO;

namespace GrapeCity.ActiveReports.Export.Html.Section
{
	/// <summary>
	/// The output of an HTML export into one stream: the page is written to the stream, and each picture goes into
	/// the page itself as a data URI.
	/// </summary>
	internal sealed class HtmlOutputHandler : IOutputHtml
	{
		private readonly Stream _stream;

		public HtmlOutputHandler(Stream stream)
		{
			_stream = stream;
		}

		public string OutputHtmlData(HtmlOutputInfoArgs info)
		{
			var data = info.OutputStream;
			data.Position = 0;
			switch (info.OutputKind)
			{
				case HtmlOutputKind.BitmapImage:
					return "data:image/png;base64," + Convert.ToBase64String(ReadAll(data));
				case HtmlOutputKind.JpegImage:
					return "data:image/jpeg;base64," + Convert.ToBase64String(ReadAll(data));
				default:
					data.CopyTo(_stream);
					return string.Empty;
			}
		}

		public void Finish()
		{
			_stream.Flush();
		}

		private static byte[] ReadAll(Stream stream)
		{
			using (var buffer = new MemoryStream())
			{
				stream.CopyTo(buffer);
				return buffer.ToArray();
			}
		}
	}
}
