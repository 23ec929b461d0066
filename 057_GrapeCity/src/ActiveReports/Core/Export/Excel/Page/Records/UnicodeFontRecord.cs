using System.IO;

namespace GrapeCity.ActiveReports.Core.Export.Excel.Page.Records
{
	/// <summary>
	/// Written from its callers (the BIFF8 record registry, FontRecordBase): the BIFF8 FONT record,
	/// whose font name is a Unicode string with a one-byte length and an option byte; it takes the
	/// place of the ANSI FONT record (AnsiFontRecord) the base registry has for older formats.
	/// </summary>
	internal class UnicodeFontRecord : FontRecordBase
	{
		protected override void WriteText(BinaryWriter writer, string text)
		{
			BiffStringHelper.WriteN1UnicodeString(writer, text);
		}

		protected override int GetByteCount(string text)
		{
			return 2 + 2 * text.Length;
		}

		protected override string ReadText(BinaryReader reader)
		{
			return BiffStringHelper.ReadN1UnicodeString(reader);
		}
	}
}
