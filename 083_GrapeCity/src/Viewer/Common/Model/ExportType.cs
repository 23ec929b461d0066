/*
 * Export formats; None has value 7 and Docx 8, so None is not last.
 */
using System.ComponentModel;

namespace GrapeCity.Viewer.Common.Model
{
	[EditorBrowsable(EditorBrowsableState.Never)]
	public enum ExportType
	{
		Csv,
		Image,
		Pdf,
		Html,
		Word,
		Xls,
		Xml,
		None,
		Docx
	}
}
