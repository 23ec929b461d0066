using System.IO;

namespace GrapeCity.ActiveReports.Design.ArDesigner
{
    /// <summary>
    /// The PreviewResult is generated after the preview processes an input file.
    /// </summary>
    public class PreviewResult
    {
        /// <summary>Creates a new PreviewResult object</summary>
        public PreviewResult(Stream stream, byte[] printerSettings)
        {
            // Both arguments are stored as given. Neither is checked for null or copied, so later
            // changes to the stream or array show through.
            Stream = stream;
            PrinterSettings = printerSettings;
        }

        /// <summary>
        /// The <see cref="Stream"/> object contains the resulting RDF file after the preview generates the preview.
        /// </summary>
        public Stream Stream { get; }

        /// <summary>
        /// An array of <see cref="byte"/> objects that represent the printer settings.
        /// </summary>
        public byte[] PrinterSettings { get; }
    }
}
