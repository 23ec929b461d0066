using System.IO;

namespace GrapeCity.ActiveReports.Core.Export.Excel.Page.Records
{
	/// <summary>
	/// STAND-IN, written from its callers ChartReader and ChartComposer: the SIINDEX records (id
	/// 0x1065) of a chart sheet. Part of the chart serialization that is not rebuilt (see
	/// ChartRecordSerializer); both directions refuse.
	/// </summary>
	internal static class SeriesIndexSerializer
	{
		public static void Read(ChartSheet chart, BinaryReader reader)
		{
			throw ChartRecordSerializer.NotSupported();
		}

		public static void Write(ChartSheet chart, BinaryWriter writer)
		{
			throw ChartRecordSerializer.NotSupported();
		}
	}
}
