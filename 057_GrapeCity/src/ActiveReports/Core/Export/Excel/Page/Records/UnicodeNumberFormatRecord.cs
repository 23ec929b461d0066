using System.IO;

namespace GrapeCity.ActiveReports.Core.Export.Excel.Page.Records
{
	/// <summary>
	/// Written from its callers (the BIFF8 record registry, NumberFormatRecordBase): the BIFF8 FORMAT
	/// record, whose format string is a Unicode string with a two-byte length and an option byte; it
	/// takes the place of the ANSI FORMAT record (AnsiNumberFormatRecord) of the base registry.
	/// </summary>
	internal class UnicodeNumberFormatRecord : NumberFormatRecordBase
	{
		protected override void WriteString(BinaryWriter bw, string s)
		{
			BiffStringHelper.WriteN2UnicodeString(bw, s);
		}

		protected override string ReadString(BinaryReader br)
		{
			return BiffStringHelper.ReadN2UnicodeString(br);
		}

		protected override int GetByteCount(string s)
		{
			return 3 + 2 * s.Length;
		}
	}
}
