using System.Drawing;
using GrapeCity.ActiveReports.Drawing;
using GrapeCity.ActiveReports.Extensibility.Rendering;

namespace GrapeCity.ActiveReports.Core.Export.Excel.Page
{
	/// <summary>
	/// What <see cref="ReportVisitor"/> writes to, with the export's options. The data export writes values only: the
	/// renderers, resolution, direction and font names that the exports hand in do not change the tables.
	/// </summary>
	internal sealed class VisitContext
	{
		public VisitContext(IExportContext writer, IRenderersFactory renderersFactory, SizeF dpi, bool rightToLeft, IFontNameResolver fontNameResolver)
		{
			Writer = writer;
		}

		public IExportContext Writer { get; }
	}
}
