/*
 * Extension methods convert printing values between System.Drawing.Printing types and
 * ActiveReports' own printing types, some in one direction only. Enum conversions are plain
 * numeric casts, so they rely on both enums sharing numeric values; object conversions build new
 * instances that copy the name, dimensions, kind or margins.
 */
using System.Drawing.Printing;

namespace GrapeCity.ActiveReports.Win.Internal
{
	internal static class PrinterConversions
	{
		internal static GrapeCity.ActiveReports.Printing.PaperKind ToCommon(this System.Drawing.Printing.PaperKind kind)
		{
			return (GrapeCity.ActiveReports.Printing.PaperKind)kind;
		}
		
		internal static System.Drawing.Printing.PaperKind ToGdi(this GrapeCity.ActiveReports.Printing.PaperKind kind)
		{
			return (System.Drawing.Printing.PaperKind)kind;
		}

		internal static GrapeCity.ActiveReports.Printing.PaperSourceKind ToCommon(this System.Drawing.Printing.PaperSourceKind kind)
		{
			return (GrapeCity.ActiveReports.Printing.PaperSourceKind)kind;
		}

		internal static System.Drawing.Printing.Duplex ToGdi(this GrapeCity.ActiveReports.Printing.Duplex duplex)
		{
			return (System.Drawing.Printing.Duplex)duplex;
		}
				
		internal static GrapeCity.ActiveReports.Printing.PaperSize ToCommon(this System.Drawing.Printing.PaperSize size)
		{
			// The kind is mapped through ToCommon here, while ToGdi sets RawKind instead, so the
			// paper name, width and height travel in both directions along with the kind.
			return new GrapeCity.ActiveReports.Printing.PaperSize(size.Kind.ToCommon(), size.PaperName, size.Width, size.Height);
		}
		
		internal static System.Drawing.Printing.PaperSize ToGdi(this GrapeCity.ActiveReports.Printing.PaperSize size)
		{
			return new System.Drawing.Printing.PaperSize(size.PaperName, size.Width, size.Height) { RawKind = size.RawKind };
		}
		
		internal static GrapeCity.ActiveReports.Printing.PaperSource ToCommon(this System.Drawing.Printing.PaperSource source)
		{
			// RawKind is cast straight to the common enum, so a driver-specific source number
			// outside the named values survives as an unnamed enum value.
			return new GrapeCity.ActiveReports.Printing.PaperSource((GrapeCity.ActiveReports.Printing.PaperSourceKind)source.RawKind, source.SourceName);
		}
		
		internal static System.Drawing.Printing.PaperSource ToGdi(this GrapeCity.ActiveReports.Printing.PaperSource source)
		{
			return new System.Drawing.Printing.PaperSource() { RawKind = source.RawKind, SourceName = source.SourceName };
		}
		
		internal static GrapeCity.ActiveReports.Printing.Margins ToCommon(this System.Drawing.Printing.Margins margins)
		{
			// Arguments are passed in Left, Right, Top, Bottom order on both sides, matching the
			// Margins constructor.
			return new GrapeCity.ActiveReports.Printing.Margins(margins.Left, margins.Right, margins.Top, margins.Bottom);
		}
		
		internal static System.Drawing.Printing.Margins ToGdi(this GrapeCity.ActiveReports.Printing.Margins margins)
		{
			return new System.Drawing.Printing.Margins(margins.Left, margins.Right, margins.Top, margins.Bottom);
		}
	}
}
