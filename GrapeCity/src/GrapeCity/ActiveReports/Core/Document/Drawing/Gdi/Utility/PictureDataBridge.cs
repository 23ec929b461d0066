using System.IO;
using GrapeCity.ActiveReports.Rendering.Image;

namespace GrapeCity.ActiveReports.Core.Document.Drawing.Gdi.Utility
{
	/// <summary>
	/// Written from its caller, ImageUtils.ImageFromIPictureData (declared nowhere): reads the image that an
	/// IPicture-compatible stream holds (the OLE header cut off by OleImageHelper) through GDI+.
	/// </summary>
	internal static class PictureDataBridge
	{
		public static System.Drawing.Image BitmapFromIPictureData(byte[] data)
		{
			var bytes = OleImageHelper.TryParseImageFromIPictureStream(data) ?? data;
			return new System.Drawing.Bitmap(new MemoryStream(bytes));
		}

		// The full-trust Windows path: metafiles too, as GDI+ loads them.
		public static System.Drawing.Image ImageFromIPictureDataImpl(byte[] data)
		{
			var bytes = OleImageHelper.TryParseImageFromIPictureStream(data) ?? data;
			return System.Drawing.Image.FromStream(new MemoryStream(bytes));
		}
	}
}
