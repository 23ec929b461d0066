/*
 * Extension methods that cast printing enums between System.Drawing.Printing and ActiveReports by
 * numeric value, so each ToGdi and ToCommon pair round-trips a value unchanged.
 */
namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	internal static class PrintingEnumConverters
	{
		internal static GrapeCity.ActiveReports.Printing.PaperKind ToCommon(this System.Drawing.Printing.PaperKind paperKind)
		{
			// A plain cast never throws: a number with no matching name in the target enum passes
			// through as that number.
			return (GrapeCity.ActiveReports.Printing.PaperKind)paperKind;
		}

		internal static System.Drawing.Printing.PaperKind ToGdi(this GrapeCity.ActiveReports.Printing.PaperKind paperKind)
		{
			return (System.Drawing.Printing.PaperKind)paperKind;
		}

		internal static System.Drawing.Printing.Duplex ToGdi(this GrapeCity.ActiveReports.Printing.Duplex duplex)
		{
			return (System.Drawing.Printing.Duplex)duplex;
		}

		internal static GrapeCity.ActiveReports.Printing.Duplex ToCommon(this System.Drawing.Printing.Duplex duplex)
		{
			return (GrapeCity.ActiveReports.Printing.Duplex)duplex;
		}

		/// <summary>
		/// Like the other pairs, this holds only while both enums give the same number to the same
		/// meaning.
		/// </summary>
		internal static System.Drawing.Printing.PaperSourceKind ToGdi(this GrapeCity.ActiveReports.Printing.PaperSourceKind paperSourceKind)
		{
			return (System.Drawing.Printing.PaperSourceKind)paperSourceKind;
		}

		internal static GrapeCity.ActiveReports.Printing.PaperSourceKind ToCommon(this System.Drawing.Printing.PaperSourceKind paperSourceKind)
		{
			return (GrapeCity.ActiveReports.Printing.PaperSourceKind)paperSourceKind;
		}
	}
}
