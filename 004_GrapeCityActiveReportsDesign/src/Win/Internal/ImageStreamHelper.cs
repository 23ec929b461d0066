/*
 * Keeps a given MIME type. If it equals ExpressionInfo.EmptyString, it sniffs one from the first
 * 20 bytes, rewinding the stream to 0 before and after, so the stream must be seekable.
 */
using System.IO;
using GrapeCity.ActiveReports.Rendering.Image;
using GrapeCity.Enterprise.Data.Expressions;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	internal static class ImageStreamHelper
	{
		public static string GetMimeType(Stream data, string mimeType)
		{
			if(mimeType == ExpressionInfo.EmptyString)
			{
				data.Position = 0;
				var buffer = new byte[20];
				data.Read(buffer, 0, 20);
				data.Position = 0;
				mimeType = ImageHelper.GetMimeType(buffer);
			}

			return mimeType;
		}
	}
}
