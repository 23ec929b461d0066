/*
 * Holds one exported image: its hash, raw bytes and type, plus fields that callers fill in later,
 * such as a target size in twips, RTF-encoded bytes and pixel dimensions.
 */
using System.Drawing;
using GrapeCity.ActiveReports.Rendering.IO;

namespace GrapeCity.ActiveReports.Export.Word.Section
{
	internal class ImageInfo
	{
		private string imageHash;
		private byte[] imageBytes;
		internal Size goalSizeInTwips;
		internal byte[] rtfImageStringBytes;
		private int byteLength = -1;
		/// <summary>
		/// Width and height start at -1, which marks them as not yet known.
		/// </summary>
		internal int imageWidth = -1;
		internal int imageHeight = -1;

		public ImageInfo(string imageHash, byte[] imageBytes, int imagePosition, ExportedImageType imageType)
		{
			this.imageHash = imageHash;
			this.imageBytes = imageBytes;
			byteLength = imagePosition;
			ImageType = imageType;
		}

		internal int ByteLength
		{
			get => byteLength;
			set => byteLength = value;
		}

		internal byte[] ImageBytes
		{
			get => imageBytes;
			set => imageBytes = value;
		}

		internal string ImageHash
		{
			get => imageHash;
			set => imageHash = value;
		}

		internal ExportedImageType ImageType { get; set; }
	}
}
