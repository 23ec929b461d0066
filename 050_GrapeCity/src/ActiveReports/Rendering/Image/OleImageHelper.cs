using System;
using System.Linq;
using System.Text;

namespace GrapeCity.ActiveReports.Rendering.Image
{
	/// <summary>
	/// OleImageHelper for parsing OLE data from PbReports 
	/// </summary>
	public static class OleImageHelper
	{
		/// <summary>
		/// ID blocks of BITMAP, JPG, PNG, GIF, TIFF
		/// </summary>
		static byte[] BITMAP_ID_BLOCK = System.Text.Encoding.UTF7.GetBytes("BM");
		/// <summary>
		/// Signatures are tried in this array order, and the first type found at a positive offset
		/// decides where the image starts.
		/// </summary>
		static byte[] JPG_ID_BLOCK = new byte[] { 0xFF, 0xD8, 0xFF };
		static byte[] PNG_ID_BLOCK = new byte[] { 0x89, (byte)'P', (byte)'N', (byte)'G', 0x0D, 0x0A, 0x1A, 0x0A };
		static byte[] GIF_ID_BLOCK = System.Text.Encoding.UTF7.GetBytes("GIF8");
		static byte[] TIFF_ID_BLOCK = new byte[] { (byte)'I', (byte)'I', (byte)'*', 0x00 };

		static byte[][] ID_BLOCKS = new byte[][] { BITMAP_ID_BLOCK, JPG_ID_BLOCK, PNG_ID_BLOCK, GIF_ID_BLOCK, TIFF_ID_BLOCK };

		/// <summary>
		/// Parses an image from within the data array. If an embedded image 
		/// is not found, null is returned.
		/// </summary>
		/// <param name="data">Data array.</param>
		/// <returns>An image, a ms windows metafile, an embedded bitmap or null if
		/// no graphic is found in the array.</returns>
		public static byte[] TryParseImageFromIPictureStream(byte[] data)
		{
			if ((data == null) || (data.Length < 1))
				return null;
			int imageStart = -1;
			for (var i = 0; i < ID_BLOCKS.Length; i++)
			{
				if (IndexOf(data, 0, 300, ID_BLOCKS[i]) == 0)
				{
					return null;
				}
			}
			for (var i = 0; i < ID_BLOCKS.Length; i++)
			{
				// Only the first 300 bytes are scanned for a signature.
				imageStart = IndexOf(data, 0, 300, ID_BLOCKS[i]);

				// A signature at offset zero means the data is already a plain image, so null
				// tells the caller to keep the original bytes.
				if (imageStart == 0)
				{
					return null;
				}

				if (imageStart > 0)
					break;
			}
			if (imageStart == -1)
			{
				//No known id block found.
				return null;
			}

			// Everything from the signature to the end is returned, including any trailing bytes
			// after the image.
			var ms = new byte[data.Length - imageStart];
			Array.Copy(data, imageStart, ms, 0, data.Length - imageStart);

			return ms;
		}

		/// <summary>
		/// Finds the index of the first occurrence of a byte array within
		/// another byte array
		/// </summary>
		/// <param name="thisBytes"></param>
		/// <param name="index"></param>
		/// <param name="length"></param>
		/// <param name="thatBytes"></param>
		/// <returns>The index of the occurrence, or -1 if not found</returns>
		private static int IndexOf(byte[] thisBytes, int index, int length, byte[] thatBytes)
		{
			var firstIndex = thatBytes[0];
			// The bound stops the scan a few bytes before the window end, so a signature ending in
			// the last bytes of the window is not found.
			for (int i = index; i < Math.Min(length, thisBytes.Length) - thatBytes.Length - 1; i++)
			{
				if (thisBytes[i] == firstIndex)
				{
					bool matches = true;
					for (int j = 1; j < thatBytes.Length; j++)
					{
						if (thisBytes[i + j] != thatBytes[j])
						{
							matches = false;
							break;
						}
					}

					if (matches)
						return i;
				}
			}

			return -1;
		}
	}
}
