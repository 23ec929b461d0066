using System.Drawing;

namespace GrapeCity.ActiveReports.Core.Document.Drawing.Gdi.Text
{
	/// <summary>
	/// Fresh copies of the framework's generic string formats (written from its caller, RText,
	/// which tunes the format it gets: the shared instances must stay untouched).
	/// </summary>
	internal static class StringFormatFactory
	{
		public static StringFormat GetGenericTypographic()
		{
			return (StringFormat)StringFormat.GenericTypographic.Clone();
		}

		public static StringFormat GetGenericDefault()
		{
			return (StringFormat)StringFormat.GenericDefault.Clone();
		}
	}
}
