/*
 * Contract for a TIFF exporter that takes settings, the filtered pages, the section document and a
 * page range, and writes the image to a stream.
 */
using System.Drawing.Imaging;
using GrapeCity.ActiveReports.Document;
using GrapeCity.ActiveReports.Export.Image.Tiff.Section.Internal;
using System.Collections.Generic;
using System.IO;

namespace GrapeCity.ActiveReports.Export.Image.Tiff.Section.Internal
{
	public interface ITiffExport
	{
		void Export(
			ExportSettings settings, 
			IEnumerable<GrapeCity.ActiveReports.Document.Section.Document.Filters.IFilteredPage> pages,
			SectionDocument document,
			string pageRange,
			Stream outputStream);
	}
}
