using System.Collections.Generic;
using System.IO;

namespace GrapeCity.ActiveReports.Core.Export.Excel.Page.Records
{
	/// <summary>
	/// STAND-IN, written from its callers ChartReader and ChartComposer: the chart sheet's view
	/// records (WINDOW2, id 0x23E, one a view in Shapes2). Part of the chart serialization that is
	/// not rebuilt (see ChartRecordSerializer); both directions refuse.
	/// </summary>
	internal static class ChartShapesSerializer
	{
		public static void Read(IList<SheetViewSettings> views, BinaryReader reader)
		{
			throw ChartRecordSerializer.NotSupported();
		}

		public static void Write(IList<SheetViewSettings> views, BinaryWriter writer)
		{
			throw ChartRecordSerializer.NotSupported();
		}
	}
}
