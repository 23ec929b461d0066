/*
 * Enum type converter for PDF versions whose Comparer property returns its own PdfVersionComparer,
 * so that comparer decides how versions are ordered.
 */
namespace GrapeCity.ActiveReports.Export.Pdf.Internal
{
	internal class PdfVersionConverter : EnumTypeConverter
	{
		private PdfVersionComparer _comparer = new PdfVersionComparer();

		public PdfVersionConverter(System.Type type) : base(type)
		{
		}

		override protected System.Collections.IComparer Comparer
		{
			get { return _comparer; }
		}
	}
}
