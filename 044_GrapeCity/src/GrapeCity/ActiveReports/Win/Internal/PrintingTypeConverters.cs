/*
 * Extension methods convert printing values between System.Drawing.Printing types and the
 * library's own printing types. Enum kinds convert by plain numeric casts. Paper sizes, paper
 * sources, margins and resolutions are rebuilt as new objects from their fields, and nothing is
 * cached between calls.
 */
using GdiPaperKind = System.Drawing.Printing.PaperKind;
using GdiPaperSourceKind = System.Drawing.Printing.PaperSourceKind;
using GdiDuplex = System.Drawing.Printing.Duplex;
using GdiMargins = System.Drawing.Printing.Margins;
using GdiPaperSize = System.Drawing.Printing.PaperSize;
using GdiPaperSource = System.Drawing.Printing.PaperSource;
using GdiPrinterResolution = System.Drawing.Printing.PrinterResolution;

namespace GrapeCity.ActiveReports.Win.Internal
{
	internal static class PrintingTypeConverters
	{
		internal static GrapeCity.ActiveReports.Printing.PaperKind ToCommon(this GdiPaperKind paperKind)
		{
			// The cast keeps the underlying integer, so a value with no named member on the other
			// side still passes through unchanged.
			return (GrapeCity.ActiveReports.Printing.PaperKind)paperKind;
		}

		internal static GdiPaperKind ToGdi(this GrapeCity.ActiveReports.Printing.PaperKind paperKind)
		{
			return (GdiPaperKind)paperKind;
		}

		internal static GrapeCity.ActiveReports.Printing.PaperSourceKind ToCommon(this GdiPaperSourceKind paperSourceKind)
		{
			return (GrapeCity.ActiveReports.Printing.PaperSourceKind)paperSourceKind;
		}
		internal static GdiDuplex ToGdi(this GrapeCity.ActiveReports.Printing.Duplex duplex)
		{
			return (GdiDuplex)duplex;
		}


		internal static GrapeCity.ActiveReports.Printing.PaperSize ToCommon(this GdiPaperSize paperSize)
		{
			// The kind comes from Kind and is converted, while the reverse method carries RawKind
			// instead; width and height stay in GDI units, hundredths of an inch.
			return new GrapeCity.ActiveReports.Printing.PaperSize(paperSize.Kind.ToCommon(), paperSize.PaperName,
				paperSize.Width, paperSize.Height);
		}

		internal static GdiPaperSize ToGdi(this GrapeCity.ActiveReports.Printing.PaperSize paperSize)
		{
			// This name-and-size constructor gives a custom paper, and assigning RawKind
			// afterwards puts back the original kind number.
			return new GdiPaperSize(paperSize.PaperName, paperSize.Width, paperSize.Height)
			{
				RawKind = paperSize.RawKind
			};
		}

		internal static GrapeCity.ActiveReports.Printing.PaperSource ToCommon(this GdiPaperSource paperSource)
		{
			// RawKind is cast directly, so source numbers beyond the named kinds survive the
			// conversion.
			return new GrapeCity.ActiveReports.Printing.PaperSource(((GrapeCity.ActiveReports.Printing.PaperSourceKind)paperSource.RawKind),
				paperSource.SourceName);
		}

		internal static GdiPaperSource ToGdi(this GrapeCity.ActiveReports.Printing.PaperSource paperSource)
		{
			return new GdiPaperSource()
			{
				RawKind = paperSource.RawKind,
				SourceName = paperSource.SourceName
			};
		}

		internal static GrapeCity.ActiveReports.Printing.Margins ToCommon(this GdiMargins margins)
		{
			// Arguments go in left, right, top, bottom order on both sides, matching the GDI
			// Margins constructor.
			return new GrapeCity.ActiveReports.Printing.Margins(margins.Left, margins.Right, margins.Top, margins.Bottom);
		}

		internal static GdiMargins ToGdi(this GrapeCity.ActiveReports.Printing.Margins margins)
		{
			return new GdiMargins(margins.Left, margins.Right, margins.Top, margins.Bottom);
		}

		internal static GrapeCity.ActiveReports.Printing.PrinterResolution ToCommon(this GdiPrinterResolution printerResolution)
		{
			// Kind is handed over as the GDI enum value itself with no cast, and X and Y are
			// copied as numbers.
			return new GrapeCity.ActiveReports.Printing.PrinterResolution(printerResolution.Kind, printerResolution.X, printerResolution.Y);
		}

		internal static GdiPrinterResolution ToGdi(this GrapeCity.ActiveReports.Printing.PrinterResolution printerResolution)
		{
			return new GdiPrinterResolution()
			{
				Kind = printerResolution.Kind,
				X = printerResolution.X,
				Y = printerResolution.Y
			};
		}
	}
}
