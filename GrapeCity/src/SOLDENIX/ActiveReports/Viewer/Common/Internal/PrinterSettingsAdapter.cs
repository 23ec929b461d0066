/*
 * Presents a System.Drawing printer settings object as the viewer's own printer settings model:
 * the printer name goes to the base constructor, and paper sizes are built from the wrapped object
 * when requested.
 */
using System.Collections.Generic;
using System.Linq;
using GrapeCity.Viewer.Common;
using GrapeCity.Viewer.Common.Model.PageSetup;

namespace GrapeCity.ActiveReports.Viewer.Common.Internal
{
	internal sealed class PrinterSettingsAdapter : GrapeCity.Viewer.Common.Model.PageSetup.PrinterSettings
	{
		/// <summary>
		/// Kept so that paper sizes are read from the live object, not copied at construction.
		/// </summary>
		private readonly System.Drawing.Printing.PrinterSettings _settings;

		/// <summary>
		/// The settings must not be null, because PrinterName is read for the base call before the
		/// body runs.
		/// </summary>
		public PrinterSettingsAdapter(System.Drawing.Printing.PrinterSettings settings)
			: base(settings.PrinterName)
		{
			_settings = settings;
		}

		/// <summary>
		/// The query is deferred and only runs when the result is enumerated; a Custom paper kind
		/// sets the custom flag.
		/// </summary>
		protected override IEnumerable<GrapeCity.Viewer.Common.Model.PageSetup.PaperSize> PopulatePaperSizes()
		{
			// PaperSize is in hundredths of an inch, so 850x1100 becomes 8.5x11. Sizes with a zero
			// or negative side are dropped.
			return _settings.PaperSizes.Cast<System.Drawing.Printing.PaperSize>()
				.Where(wps => wps.Width > 0 && wps.Height > 0)
				.Select(wps => new GrapeCity.Viewer.Common.Model.PageSetup.PaperSize(wps.PaperName, wps.Kind == System.Drawing.Printing.PaperKind.Custom, PaperSizeUnit.US, new GrapeCity.Viewer.Common.Size(wps.Width, wps.Height) * 0.01));
		}
	}
}
