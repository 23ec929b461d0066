using System.IO;

namespace GrapeCity.ActiveReports.Export.Html
{
    /// <summary>
    /// Provides data for the OutputCreateRequest event of the HTML renderer.
    /// </summary>
    public class HtmlOutputInfoArgs
    {
        /// <summary>
        /// Both values are fixed at construction so a handler sees one stream paired with one
        /// output kind.
        /// </summary>
        private readonly HtmlOutputKind outputKind;
        private readonly Stream outputStream;

        /// <summary>
        /// Initializes a new instance of the HtmlOutputInfoArgs class.
        /// </summary>
        /// <param name="outputKind">Output kind.</param>
        /// <param name="outputStream">Output stream.</param>
        public HtmlOutputInfoArgs(HtmlOutputKind outputKind, Stream outputStream)
        {
            this.outputKind = outputKind;
            this.outputStream = outputStream;
        }

        /// <summary>
        /// Gets the kind of file that the stream will contain.
        /// </summary>
        public HtmlOutputKind OutputKind => outputKind;

        /// <summary>
        /// Gets the <see cref="Stream" /> into which the file contents must be written.
        /// </summary>
        public Stream OutputStream => outputStream;
    }
}
