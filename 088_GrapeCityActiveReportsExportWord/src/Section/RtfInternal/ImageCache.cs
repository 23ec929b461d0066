using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.Globalization;
using System.IO;
using System.Text;
using GrapeCity.ActiveReports.Document.Section;

namespace GrapeCity.ActiveReports.Export.Word.Section.RtfInternal
{
	/// <summary>
	/// The images of an RTF export: each registered image gets an index, and its RTF picture group (\pict with the
	/// picture bytes in hex) is made once, when its place in the output is known.
	/// </summary>
	internal sealed class ImageCache
	{
		private readonly List<ImageInfo> _images = new List<ImageInfo>();
		private readonly Dictionary<int, KeyValuePair<byte[], Size>> _resources = new Dictionary<int, KeyValuePair<byte[], Size>>();

		public ImageInfo this[int index] => index >= 0 && index < _images.Count ? _images[index] : null;

		public int Add(ImageInfo info)
		{
			_images.Add(info);
			return _images.Count - 1;
		}

		public void Clear()
		{
			_images.Clear();
			_resources.Clear();
		}

		/// <summary>
		/// Makes the picture group of the image at <paramref name="index"/> (unless it is made already), shown at
		/// <paramref name="goalSizeInTwips"/>.
		/// </summary>
		public void GenerateImageInfo(string imageHash, int index, Size goalSizeInTwips)
		{
			var info = this[index];
			if (info == null || info.rtfImageStringBytes != null)
				return;
			if (goalSizeInTwips.IsEmpty)
				goalSizeInTwips = info.goalSizeInTwips;

			var bytes = info.ImageBytes;
			string blip;
			switch (info.ImageType)
			{
				case ExportedImageType.Emf:
					blip = "\\emfblip";
					break;
				case ExportedImageType.Jpeg:
					blip = "\\jpegblip";
					break;
				default:
					blip = "\\pngblip";
					bytes = ToPng(bytes);
					break;
			}

			var sb = new StringBuilder(bytes.Length * 2 + 128);
			sb.Append("{\\pict").Append(blip);
			sb.AppendFormat(CultureInfo.InvariantCulture, "\\picw{0}\\pich{1}\\picwgoal{2}\\pichgoal{3}\r\n",
				info.imageWidth, info.imageHeight, goalSizeInTwips.Width, goalSizeInTwips.Height);
			for (int i = 0; i < bytes.Length; i++)
			{
				sb.Append(bytes[i].ToString("x2"));
				if (i % 64 == 63)
					sb.Append("\r\n");
			}
			sb.Append('}');
			info.rtfImageStringBytes = Encoding.ASCII.GetBytes(sb.ToString());
			info.ByteLength = info.rtfImageStringBytes.Length;
		}

		/// <summary>
		/// The bytes and pixel size of an image item's picture; a picture that can't be read as it is (a metafile
		/// off Windows) comes as PNG.
		/// </summary>
		public void GetCachedResource(ResourcedCanvasItem item, out MemoryStream data, out Size size)
		{
			KeyValuePair<byte[], Size> entry;
			if (!_resources.TryGetValue(item.InnerKey, out entry))
			{
				var stream = item.GetImageStream();
				if (stream == null)
				{
					data = null;
					size = Size.Empty;
					return;
				}
				var bytes = stream.ToArray();
				Size imageSize;
				if (!TryGetSize(bytes, out imageSize))
				{
					var png = item.ConvertImageData(new[] { GrapeCity.ActiveReports.Document.Drawing.Imaging.ImageFormat.Png }, false).MemoryStream;
					if (png == null || !TryGetSize(png.ToArray(), out imageSize))
					{
						data = null;
						size = Size.Empty;
						return;
					}
					bytes = png.ToArray();
				}
				entry = new KeyValuePair<byte[], Size>(bytes, imageSize);
				_resources[item.InnerKey] = entry;
			}
			data = new MemoryStream(entry.Key, false);
			size = entry.Value;
		}

		private static bool TryGetSize(byte[] bytes, out Size size)
		{
			try
			{
				var image = GrapeCity.ActiveReports.Document.Drawing.Image.FromStream(new MemoryStream(bytes, false));
				size = new Size(image.Width, image.Height);
				return size.Width > 0 && size.Height > 0;
			}
			catch
			{
				size = Size.Empty;
				return false;
			}
		}

		private static byte[] ToPng(byte[] bytes)
		{
			if (bytes.Length > 8 && bytes[0] == 0x89 && bytes[1] == (byte)'P' && bytes[2] == (byte)'N' && bytes[3] == (byte)'G')
				return bytes;
			using (var image = System.Drawing.Image.FromStream(new MemoryStream(bytes, false)))
			using (var output = new MemoryStream())
			{
				image.Save(output, ImageFormat.Png);
				return output.ToArray();
			}
		}
	}
}
