using System;

namespace GrapeCity.ActiveReports.Core.Export.Excel.Page.Records
{
	/// <summary>
	/// Written from its caller, the FONT record writer: the attribute bits of the BIFF8 FONT record's
	/// grbit field.
	/// </summary>
	[Flags]
	internal enum FontAttributes : short
	{
		None = 0,
		Italic = 0x0002,
		Strikeout = 0x0008,
		Outline = 0x0010,
		Shadow = 0x0020
	}
}
