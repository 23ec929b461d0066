/*
 * Lists the available export formats and writes the report in a chosen ExportType to a stream the
 * caller supplies.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;

namespace GrapeCity.Viewer.Common.Model
{
	[EditorBrowsable(EditorBrowsableState.Never)]
	public interface IExportableReport
	{
		IEnumerable<ExportFormatInfo> ExportFormats { get; }
		void ExportToStream(ExportType type, Stream toStream);
	}
}
