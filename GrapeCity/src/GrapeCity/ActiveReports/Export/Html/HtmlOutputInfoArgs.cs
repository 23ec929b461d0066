using System.IO;

namespace GrapeCity.ActiveReports.Export.Html
{
    /// <summary>
    /// Represents the arguments of the <see cref="HtmlGcProvider.OutputInfoNeeded"/> event. 
    /// </summary>
    public class HtmlOutputInfoArgs
    {
        /// <summary>
        /// Both values are fixed at construction; the arguments only carry them to event handlers.
        /// </summary>
        private readonly HtmlOutputKind outputKind;
        private readonly Stream outputStream;
        /// <summary>
        /// Initializes a new instance of the <see cref="HtmlOutputInfoArgs"/> class.
        /// </summary>
        /// <param name="outputKind">Output kind of the provider.</param>
        /// <param name="outputStream">Stream which was provided by export</param>
        public HtmlOutputInfoArgs(HtmlOutputKind outputKind, Stream outputStream)
        {
            this.outputKind = outputKind;
            this.outputStream = outputStream;
        }

        /// <summary>
        /// Gets an output kind of the provider.
        /// </summary>
        public HtmlOutputKind OutputKind
        {
            get { return outputKind; }
        }

        /// <summary>
        /// Gets an output stream which was provided by export.
        /// </summary>
        public Stream OutputStream
        {
            // This is the stream handed over by the export, returned as given, possibly null.
            get { return outputStream; }
        }
    }
}
