/*
 * Bit flags, one per edge, so any set of edges fits in one byte; Top|Left is 5.
 */
using System;
namespace GrapeCity.ActiveReports.Export.Excel.DDR.Core.ExcelWrappers.OpenXml
{
	[Flags]
	internal enum BorderFlag : byte
	{
	    Top         = 1,
	    Bottom      = 2,
	    Left        = 4,
	    Right       = 8     
	}
}
