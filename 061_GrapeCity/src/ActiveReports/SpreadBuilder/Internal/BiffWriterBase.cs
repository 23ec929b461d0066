using System.IO;
using GrapeCity.SpreadBuilder;

namespace GrapeCity.ActiveReports.SpreadBuilder.Internal
{
    /// <summary>
    /// A workbook writer for one file format, to a file or to a stream.
    /// </summary>
    internal interface BiffWriterBase
    {
        void Export(Workbook workbook, string path);

        void Export(Workbook workbook, Stream outputStream);
    }
}
