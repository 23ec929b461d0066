using System.Text;
using System.IO;

namespace GrapeCity.ActiveReports.VisualStudio.Converter
{
    /// <summary>
    /// Provides access to files read and written by the converter.
    /// </summary>
    interface IFileSystem
    {
        /// <summary>
        /// Isolates file access so the converter can run without touching the disk.
        /// </summary>
        bool Exists(string path);
        Stream OpenRead(string path);
        void WriteText(string path, string content, Encoding encoding);
    }
}
