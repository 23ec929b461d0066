namespace GrapeCity.ActiveReports.Win.Services
{
    using Document;
    using Document.Drawing;
    using System.Drawing;
    using System.Drawing.Imaging;
    using Win.Internal;

#if !DEBUG    // hide in release version
    using System.ComponentModel;
    /// <summary>
    /// Text metrics Gdi service.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
#endif
    public sealed class GdiTextMetricsService : IGdiTextMetrics
    {
        /// <summary>
        /// Instance of <see cref="IGdiTextMetrics"/>.
        /// </summary>
        public static readonly IGdiTextMetrics Instance = new GdiTextMetricsService();

        private GdiTextMetricsService()
        {
            //Loading the assemblies at an early stage (BEFORE using "ImageRendererFactory.CreateRenderer(mimeType)" in an external assembly module and AFTER giving the library to the developer)
            //Assists to avoid performance issues when using dynamic load assembly (
            var t = typeof(Metafile).AssemblyQualifiedName;
        }

        /// <summary>
        /// Measures the size of the string.
        /// </summary>
        /// <param name="font"><see cref="Document.Drawing.Font"/> to draw <see cref="string"/>.</param>
        /// <param name="strText">String object to measure.</param>
        /// <returns>Measured size of string in in inches.</returns>
        public SizeF MeasureString(Document.Drawing.Font font, string strText)
        {
            using (var format = new System.Drawing.StringFormat(System.Drawing.StringFormat.GenericDefault))
            {
                format.FormatFlags |= System.Drawing.StringFormatFlags.FitBlackBox | System.Drawing.StringFormatFlags.MeasureTrailingSpaces | System.Drawing.StringFormatFlags.LineLimit;
                using (var bitmap = new System.Drawing.Bitmap(1, 1))
                using (var graphics = System.Drawing.Graphics.FromImage(bitmap))
                {
                    // text is wrapped at 48 inches
                    var size = graphics.MeasureString(strText, FontConversions.ToGdi(font), (int)(48f * graphics.DpiX), format);
                    size.Width = size.Width / graphics.DpiX;
                    size.Height = size.Height / graphics.DpiY;
                    return size;
                }
            }
        }
    }
}
