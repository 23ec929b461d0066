/*
 * Immutable holder pairing a page orientation and paper size with a DefaultPaperSize flag. All
 * three are set once in the constructor and are only read afterwards.
 */
namespace GrapeCity.Viewer.Common.Model
{
	public sealed class PageSettings
	{
		public PageSettings(global::GrapeCity.Viewer.Common.Model.PageSetup.Orientation orientation, global::GrapeCity.Viewer.Common.Model.PageSetup.PaperSize paperSize, bool defaultPaperSize)
		{
			Orientation = orientation;
			PaperSize = paperSize;
			DefaultPaperSize = defaultPaperSize;
		}

		public global::GrapeCity.Viewer.Common.Model.PageSetup.Orientation Orientation
		{
			get;
		}

		public global::GrapeCity.Viewer.Common.Model.PageSetup.PaperSize PaperSize
		{
			get;
		}

		public bool DefaultPaperSize
		{
			get;
		}
	}
}
