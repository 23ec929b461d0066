using System;
using System.Collections;

namespace GrapeCity.ActiveReports.Export.Pdf.Internal
{
	/// <summary>
	/// Orders PDF versions by name (Pdf11 ... Pdf20, then PDFA1a, PDFA1b, PDFA2a ...), not by their numbers, in which
	/// each PDF/A "b" level comes before its "a" level.
	/// </summary>
	internal sealed class PdfVersionComparer : IComparer
	{
		public int Compare(object x, object y) => string.CompareOrdinal(x?.ToString(), y?.ToString());
	}
}
