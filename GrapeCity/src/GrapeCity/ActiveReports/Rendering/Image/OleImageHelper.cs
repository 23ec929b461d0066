using System;

namespace GrapeCity.ActiveReports.Rendering.Image
{
	/// <summary>
	/// Contains helper methods, which allow to extract real images from imbedded OLE objects from MS Word document.
	/// </summary>
	/// <remarks>
	/// MS word stores images imbedded into documents, as IPictureStream. So that, to show images in
	/// the viewport and pdf, we need to parse the real image from the IPictureStream.
	/// </remarks>
	public static class OleImageHelper
	{
		private static byte[] BITMAP_ID_BLOCK = { 66, 77 };
		private static byte[] JPG_ID_BLOCK = { 255, 216, 255 };
		private static byte[] PNG_ID_BLOCK = { 137 ,80, 78, 71, 13, 10, 26, 10};
		private static byte[] GIF_ID_BLOCK = { 71, 73, 70, 56 };
		private static byte[] TIFF_ID_BLOCK = { 73, 73, 42, 0 };

		private static byte[][] ID_BLOCKS = {
				BITMAP_ID_BLOCK,
				JPG_ID_BLOCK,
				PNG_ID_BLOCK,
				GIF_ID_BLOCK,
				TIFF_ID_BLOCK
			};

		/// <summary>
		/// Parses byte array of the image stored in IPicture-compatible stream and 
		/// returns array containning real image bytes.
		/// </summary>
		public static byte[] TryParseImageFromIPictureStream(byte[] data)
		{
			// Returns null for empty input, for a header at offset 0, or for no known header, so
			// callers keep their own bytes.
			if (data == null || data.Length < 1)
				return null;

			int pos = -1;
			for (int i = 0; i < ID_BLOCKS.Length; i++)
			{
				if (IndexOf(data, 0, 300, ID_BLOCKS[i]) == 0)
					return null; // 'no header data was found.
			}
			// Signatures are tried in array order and the first one found wins, even if a later
			// signature appears earlier in the data. Only about the first 300 bytes are searched.
			for (int i = 0; i < ID_BLOCKS.Length; i++)
			{
				pos = IndexOf(data, 0, 300, ID_BLOCKS[i]);
				if (pos == 0)
					return null; // 'no header data was found.

				if (pos > 0)
					break; // 'header was found.
			}

			if (pos == -1)
				return null;

			// Everything before the signature is cut off. Example: a PNG header found at 40 in
			// 1000 bytes gives 960 bytes.
			byte[] buffer = new byte[data.Length - pos];
			Array.Copy(data, pos, buffer, 0, data.Length - pos);
			return buffer;
		}

		private static int IndexOf(byte[] data, int startIndex, int lastIndex, byte[] blockToFind)
		{
			byte firstByte = blockToFind[0];
			// The bound stops blockToFind.Length + 1 short of min(lastIndex, length), so data[i +
			// j] never runs past the array.
			for (int i = startIndex; i < Math.Min(lastIndex, data.Length) - blockToFind.Length - 1; i++)
			{
				if (data[i] == firstByte)
				{
					bool coincidence = true;
					for (int j = 1; j < blockToFind.Length; j++)
					{
						if (data[i + j] != blockToFind[j])
						{
							coincidence = false;
							break;
						}
					}
					
					if (coincidence)
						return i; // 'the first coincidence was fined.
				}
			}
			return -1; // no coincidences
		}
	}
}
