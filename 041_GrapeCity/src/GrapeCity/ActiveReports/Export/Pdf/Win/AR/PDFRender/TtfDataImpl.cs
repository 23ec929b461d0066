using System.Collections.Generic;
using CalroRenamics.JaldaFen.Ttf;

namespace GrapeCity.ActiveReports.Export.Pdf.Win.AR.PDFRender
{
	/// <summary>
	/// Written for this tree from its caller (FontFactory.CheckBoldSupport): reads the strings of a TrueType
	/// 'name' table through NameTable.
	/// </summary>
	internal static class TtfDataImpl
	{
		/// <summary>Name IDs of the 'name' table.</summary>
		public enum FontStringId : ushort
		{
			Copyright = 0,
			FamilyName = 1,
			SubfamilyName = 2,
			UniqueId = 3,
			FullName = 4,
			Version = 5,
			PostScriptName = 6
		}

		/// <summary>
		/// The strings stored under <paramref name="id"/>, keyed by their language ID; only the records that
		/// NameTable can decode (Mac Roman, Windows Unicode) are returned.
		/// </summary>
		public static IEnumerable<KeyValuePair<int, string>> GetFontInfo(ITtfReader reader, FontStringId id)
		{
			var result = new List<KeyValuePair<int, string>>();
			byte[] data = reader.ReadTable(TtfTableId.NAME);
			if (data == null)
				return result;
			var table = new NameTable();
			table.Read(data, 0);
			for (int i = 0; i < table.Count; i++)
			{
				NameTable.NameEntry entry = table[i];
				if (entry.NameID != (ushort)id)
					continue;
				bool mac = entry.PlatformID == 1 && entry.EncodingID == 0 && entry.LangID == 0;
				bool windows = entry.PlatformID == 3 && (entry.EncodingID == 0 || entry.EncodingID == 1);
				if (mac || windows)
					result.Add(new KeyValuePair<int, string>(entry.LangID, table.GetStringData(i)));
			}
			return result;
		}
	}
}
