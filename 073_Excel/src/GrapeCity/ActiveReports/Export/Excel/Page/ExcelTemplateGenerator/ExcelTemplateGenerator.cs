using System;
using System.IO;

namespace GrapeCity.ActiveReports.Export.Excel.Page.ExcelTemplateGenerator
{
    /// <summary>
    /// Writes an empty Xls template file.
    /// </summary>
    [Obsolete("This class doesn't work anymore.")]
    [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
    public sealed class ExcelTemplateGenerator
    {
        /// <summary>
        /// Creates new xls file on the disk by the <see cref="FileInfo"/>.
        /// </summary>
        /// <param name="definition">The <see cref="PageReport"/>; not used.</param>
        /// <param name="pathToSave">The path to the file on the disk.</param>
        [Obsolete("This class doesn't work anymore.")]
        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        public void GenerateTemplate(PageReport definition, FileInfo pathToSave)
        {
            // GetManifestResourceStream returns null if no resource has this name, which makes the
            // Length access below throw NullReferenceException.
            using (Stream stream = GetType().Assembly.GetManifestResourceStream("GrapeCity.ActiveReports.Export.Excel.Page.ExcelTemplateGenerator.Empty.xls"))
            {
                byte[] bytes = new byte[stream.Length];
                // A single Read call can return fewer bytes than requested, and the return value
                // is not checked here.
                stream.Read(bytes, 0, bytes.Length);
                // WriteAllBytes overwrites any existing file at this path.
                File.WriteAllBytes(pathToSave.FullName, bytes);
            }
        }

        /// <summary>
        /// Creates new xls file on the disk by the <see cref="Stream"/>.
        /// </summary>
        /// <param name="definition">The <see cref="PageReport"/>; not used.</param>
        /// <param name="streamToSave">The stream for the output file.</param>
        [Obsolete("This class doesn't work anymore.")]
        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        public void GenerateTemplate(PageReport definition, Stream streamToSave)
        {
            // Copying starts at the current position of streamToSave, and the caller keeps
            // ownership of that stream, which is not closed here.
            using (Stream stream = GetType().Assembly.GetManifestResourceStream("GrapeCity.ActiveReports.Export.Excel.Page.ExcelTemplateGenerator.Empty.xls"))
                stream.CopyTo(streamToSave);
        }
    }
}
