/*
 * Wraps the stream of an ImageInfo as an ImageEx. Size measures the image dimensions from the
 * stream and GetImage decodes it. Both rewind the shared stream afterwards, so either can be
 * called first. Clone wraps the same ImageInfo rather than copying it.
 */
using System.IO;
using System.Text;
using GrapeCity.ActiveReports.Document.Drawing;
using GrapeCity.ActiveReports.Extensibility.Rendering;
using D = System.Drawing;
using image = GrapeCity.ActiveReports.Drawing.ImageEx;

namespace GrapeCity.ActiveReports.Internal
{
	internal sealed class ReportImage : image
	{
		private
		D::SizeF _size = D.SizeF.Empty;
		public
		ReportImage(ImageInfo imageInfo)
		{
			Image = imageInfo;
		}

		public
		ImageInfo Image
		{
			get;
			private set;
		}

		public override D::SizeF Size
		{
			get
			{
				if (!_size.IsEmpty)
				{
					return _size;
				}

				// An unsupported image format gives SizeF.Empty instead of throwing.
				try
				{
					var size = GrapeCity.ActiveReports.Rendering.Image.ImageHelper.GetDimensions(Image.Stream);
					// The rewind leaves the stream at its start for GetImage or the next Size
					// read.
					Image.Stream.Position = 0;
					return size;
				}
				catch (System.NotSupportedException)
				{
				}

				return D::SizeF.Empty;
			}
		}

		public override
		object Clone()
		{
			return new ReportImage(Image);
		}

		public
		GrapeCity.ActiveReports.Document.Drawing.Image GetImage()
		{
			var result = GrapeCity.ActiveReports.Document.Drawing.Image.FromStream(Image.Stream);
			// Rewind so later readers such as Size start from the first byte.
			Image.Stream.Position = 0;
			return result;
		}

		private
		static byte[] GetBytes(Stream stream)
		{
			var bytes = new BinaryReader(stream, Encoding.ASCII, true).ReadBytes((int)stream.Length);
			stream.Position = 0L;
			return bytes;
		}
	}
}
