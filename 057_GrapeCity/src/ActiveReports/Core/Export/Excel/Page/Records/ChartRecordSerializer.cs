using System;
using System.Globalization;
using System.IO;

namespace GrapeCity.ActiveReports.Core.Export.Excel.Page.Records
{
	/// <summary>
	/// STAND-IN, written from its callers ChartReader and ChartComposer: the serializer of a chart
	/// sheet's chart definition (the CHART record, id 0x1002, and the BEGIN/END block of series, axes
	/// and formats after it). The BIFF8 chart record tree is not rebuilt here; nothing in the Excel
	/// export creates or reads chart sheets, so both directions refuse instead of writing a broken
	/// chart stream.
	/// </summary>
	internal static class ChartRecordSerializer
	{
		public static void Read(BinaryReader reader, ChartSheet chart)
		{
			throw NotSupported();
		}

		public static void Write(BinaryWriter writer, ChartSheet chart)
		{
			throw NotSupported();
		}

		internal static NotSupportedException NotSupported()
		{
			return new NotSupportedException(string.Format(CultureInfo.InvariantCulture, ResourceStrings.GetString("InternalError"), 133, "Chart sheets are not read or written"));
		}
	}
}
