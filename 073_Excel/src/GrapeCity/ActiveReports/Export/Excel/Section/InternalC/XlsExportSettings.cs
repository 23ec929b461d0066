using GrapeCity.SpreadBuilder;

namespace GrapeCity.ActiveReports.Export.Excel.Section.InternalC
{
	/// <summary>The export's options that the page item factory reads.</summary>
	internal sealed class XlsExportSettings
	{
		public XlsExportSettings(bool canUseCellMerging, int tweak, FileFormat fileFormat, float minRowHeight, float minColumnWidth)
		{
			CanUseCellMerging = canUseCellMerging;
			Tweak = tweak;
			FileFormat = fileFormat;
			MinRowHeight = minRowHeight;
			MinColumnWidth = minColumnWidth;
		}

		public bool CanUseCellMerging { get; }
		public int Tweak { get; }
		public FileFormat FileFormat { get; }
		public float MinRowHeight { get; }
		public float MinColumnWidth { get; }
	}
}
