/*
 * Gives NumberFormatRecordBase an ANSI encoding for the format text, and counts one byte beyond
 * AnsiCountBytes so the record's data length covers it.
 */
using System.IO;

namespace GrapeCity.ActiveReports.Core.Export.Excel.Page.Records
{
	internal class AnsiNumberFormatRecord : NumberFormatRecordBase
	{
		protected override void WriteString(BinaryWriter bw, string s)
		{
			BiffStringHelper.WriteN1AnsiString(bw, s);
		}

		protected override string ReadString(BinaryReader br)
		{
			return BiffStringHelper.ReadN1AnsiString(br);
		}

		protected override int GetByteCount(string s)
		{
			return BiffStringHelper.AnsiCountBytes(s) + 1;
		}
	}
}
