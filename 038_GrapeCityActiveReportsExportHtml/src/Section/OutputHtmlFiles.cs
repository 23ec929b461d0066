using System.IO;
using System.Resources;
using System.Text;
using GrapeCity.ActiveReports.Export.Html.Internal;

namespace GrapeCity.ActiveReports.Export.Html.Section
{
    /// <summary>
    /// Default realization of IHTMLOutput
    /// </summary>
    public class OutputHtmlFiles : IOutputHtml
    {
        /// <summary>
        /// Htmlexport output file
        /// </summary>
        private readonly FileInfo _fileInfo;

        /// <summary>
        /// Count of .htm files
        /// </summary>
        private int htmlFileCountPostFix;

        /// <summary>
        /// Count of image files
        /// </summary>
        private int imageFileCountPostFix;

        /// <summary>
        /// Htmlexport instance
        /// </summary>
        protected readonly HtmlExport htmlExport;

        /// <summary>
        /// Initializes a new instance of the <see cref="OutputHtmlFiles"/> class
        /// </summary>
        /// <param name="filePath">Html file path and name</param>
        /// <param name="htmlExport">Initial htmlexport</param>
        public OutputHtmlFiles(string filePath, HtmlExport htmlExport)
        {
            this.htmlExport = htmlExport;
            this._fileInfo = new FileInfo(filePath);
        }

        /// <summary>
        /// Each call writes one file next to the output file and returns only its bare name, for
        /// relative links.
        /// </summary>
        string IOutputHtml.OutputHtmlData(HtmlOutputInfoArgs info)
        {
            string fileName;
            switch (info.OutputKind)
            {
                case HtmlOutputKind.BitmapImage:
                    // Image numbers are pre-incremented, so the first image is report1.png, and
                    // PNG and JPEG share one counter.
                    fileName = this.GenNewFileName(".png", ++this.imageFileCountPostFix, false);
                    break;
                case HtmlOutputKind.JpegImage:
                    fileName = this.GenNewFileName(".jpg", ++this.imageFileCountPostFix, false);
                    break;
                case HtmlOutputKind.Html:
                    // The first HTML page uses the chosen output name itself; later pages get a
                    // number, so pages come out as report.html, report1.html, report2.html.
                    if (htmlFileCountPostFix == 0)
                    {
                        fileName = this._fileInfo.Name;
                        ++this.htmlFileCountPostFix;
                    }
                    else
                    {
                        fileName = this.GenNewFileName(".html", this.htmlFileCountPostFix++, false);
                    }
                    break;
                case HtmlOutputKind.TableOfContent:
                    // A postfix of -1 leaves out the number, so there is a single report.toc.html
                    // and each new call overwrites it.
                    fileName = this.GenNewFileName(".toc.html", -1, false);
                    break;
                case HtmlOutputKind.Frame:
                    fileName = this.GenNewFileName(".frame.html", -1, false);
                    break;
                default:
                    // Post-increment here shares the counter with HTML pages, so the two kinds
                    // never get the same number.
                    fileName = this.GenNewFileName(".html", this.htmlFileCountPostFix++, false);
                    break;
            }
            var str = info.OutputStream;
            // The stream length is used as buffer size, so it must fit in an int.
            var fs = File.Create(_fileInfo.DirectoryName + Path.DirectorySeparatorChar + fileName,(int)str.Length);
            try
            {
                // Rewound so the whole stream is written however far the producer read it.
                str.Seek(0L, SeekOrigin.Begin);
                if (str is MemoryStream stream)
                    stream.WriteTo(fs);
                else
                {
                    var buffer = new byte[str.Length];
                    // A single Read call is used; it can return fewer bytes than asked, and the
                    // full buffer is written regardless.
                    str.Read(buffer, 0, (int) str.Length);
                    fs.Write(buffer, 0, buffer.Length);
                }
            }
            finally
            {
                fs?.Dispose();
            }
            return fileName;
        }

        void IOutputHtml.Finish()
        {
        }

        /// <summary>
        /// Generate new file name
        /// </summary>
        /// <param name="fileExtensionWithDot">Output file extension</param>
        /// <param name="uniquePostFix">Unique pages number</param>
        /// <param name="includeFolderPath">Adds folder path at file begin if true</param>
        private string GenNewFileName(string fileExtensionWithDot, int uniquePostFix, bool includeFolderPath)
        {

            var builder = new StringBuilder(96);
            builder.Append(this._fileInfo.DirectoryName);
            builder.Append(Path.DirectorySeparatorChar);
            builder.Append(Path.GetFileNameWithoutExtension(this._fileInfo.Name));
            // A negative postfix means no number, keeping fixed names such as the frame page.
            if (uniquePostFix >= 0) builder.Append(uniquePostFix);
            builder.Append(fileExtensionWithDot);
            var str = builder.ToString();
            // With includeFolderPath false, only the name remains; the folder is added back when
            // the file is created.
            if (!includeFolderPath)
                str = Path.GetFileName(str);
            return str;
        }
    }
}
