using System.Collections.Specialized;
using System.ComponentModel;
using GrapeCity.ActiveReports.Drawing;
using System.Drawing;
using System.Globalization;
using GrapeCity.ActiveReports.Rendering.Tools;
using System.Numerics;
using FontStyle = GrapeCity.ActiveReports.Drawing.FontStyle;

namespace GrapeCity.ActiveReports.ImageRenderers.PageControl
{
    /// <summary>
    /// Provides watermark settings.
    /// </summary>
    public class WatermarkSettings
    {
        /// <summary>
        /// Creates instance of <see cref="WatermarkSettings"/> class.
        /// </summary>
        public WatermarkSettings()
        {
            // These match the fallbacks SetSettings uses when keys are missing or unparsable.
            Font = new FontInfo("Arial", 20);
            Color = Color.Gray;
        }
        /// <summary>
        /// Gets and sets the watermark's title.
        /// </summary>
        [DefaultValue(null)]
        public string Title { get; set; }
        /// <summary>
        /// Gets and sets the watermark's text angle.
        /// </summary>
        [DefaultValue(0)]
        public float Angle { get; set; }
        /// <summary>
        /// Gets and sets the watermark's color.
        /// </summary>
        public Color Color { get; set; }
        /// <summary>
        /// Gets and sets the watermark's font.
        /// </summary>
        public FontInfo Font { get; set; }
        /// <summary>
        /// Gets and sets the watermark's property to show watermark only in Print Mode.
        /// </summary>
        public bool PrintOnly { get; set; }
    }

    /// <summary>
    /// Contains methods for watermark handling.
    /// </summary>
    public static class WatermarkExtensions
    {
        /// <summary>
        /// Sets the specified <see cref="WatermarkSettings"/> properties values to <see cref="NameValueCollection"/> settings.
        /// </summary>
        /// <param name="settings">The settings to set properties values to.</param>
        /// <param name="data">Data of watermark</param>
        public static void SetSettings(this NameValueCollection settings, WatermarkSettings data)
        {
            // Either argument being null makes this a silent no-op rather than an error.
            if (settings == null || data == null)
            {
                return;
            }
            float angle;
            // Invariant culture keeps the angle format independent of locale. Missing or invalid
            // text falls back to 0.
            if (!float.TryParse((string)settings["WatermarkAngle"] ?? "0", NumberStyles.Float, CultureInfo.InvariantCulture, out angle))
            {
                angle = 0;
            }
            string fontName = (string)settings["WatermarkFontName"] ?? "Arial";
            float fontSize;
            if (!float.TryParse((string)settings["WatermarkFontSize"] ?? "20", NumberStyles.Any, CultureInfo.InvariantCulture, out fontSize))
            {
                fontSize = 20;
            }
            FontStyle fontStyle = FontStyle.Normal;
            FontWeight fontWeight = FontWeight.Normal;
            FontDecoration fontDecoration = FontDecoration.None;

            // Style is a comma list, case-insensitive. Unknown words are ignored, and underline
            // and strikeout combine.
            if (!string.IsNullOrEmpty(settings["WatermarkFontStyle"]))
            {
                var styles = settings["WatermarkFontStyle"].Split(',');
                foreach (var style in styles)
                {
                    switch (style.Trim().ToLower())
                    {
                        case "italic":
                            fontStyle = FontStyle.Italic;
                            break;
                        case "bold":
                            fontWeight = FontWeight.Bold;
                            break;
                        case "underline":
                            fontDecoration |= FontDecoration.Underline;
                            break;
                        case "strikeout":
                            fontDecoration |= FontDecoration.Linethrough;
                            break;
                    }
                }
            }

            // A missing title stays null, and Draw then skips the watermark.
            data.Title = settings["WatermarkTitle"];
            data.Angle = angle;
            data.Font = new FontInfo(fontName, fontSize, fontStyle, fontWeight, fontDecoration);
            data.Color = ParseColor(settings["WatermarkColor"]);
            bool printOnly;
            // An unparsable value leaves PrintOnly unchanged instead of resetting it to false.
            if (bool.TryParse((string)settings["WatermarkPrintOnly"] ?? "false", out printOnly))
            {
                data.PrintOnly = printOnly;
            }
        }

        private static Color ParseColor(string s)
        {
            int colorValue;
            // A plain integer is read as packed ARGB. Any other text is parsed by name, and Gray
            // is the fallback.
            if (int.TryParse(s, out colorValue))
            {
                return Color.FromArgb(colorValue);
            }
            Color color = ColorExtension.ToColor(s, Color.Gray);
            if (!color.IsEmpty)
            {
                return color;
            }
            return Color.Gray;
        }

        /// <summary>
        /// Updates the specified <paramref name="collection"/> settings with watermark data.
        /// </summary>
        /// <param name="collection">The collection to update.</param>
        /// <param name="settings">Data of watermark</param>
        public static void UpdateSettings(this NameValueCollection collection, WatermarkSettings settings)
        {
            if (collection == null || settings == null)
            {
                return;
            }
            // A null title is stored as empty, so a round trip still means no watermark.
            collection["WatermarkTitle"] = settings.Title ?? string.Empty;
            collection["WatermarkAngle"] = settings.Angle.ToString(CultureInfo.InvariantCulture);
            collection["WatermarkFontName"] = settings.Font.Family;
            collection["WatermarkFontSize"] = settings.Font.Size.ToString(CultureInfo.InvariantCulture);
            // Font.Style.ToString() may not use the comma words SetSettings parses, so style may
            // not round-trip.
            collection["WatermarkFontStyle"] = settings.Font.Style.ToString();
            collection["WatermarkColor"] = settings.Color.ToRgbString();
            collection["WatermarkPrintOnly"] = settings.PrintOnly.ToString();
        }

        /// <summary>
        /// Draws watermark on a canvas.
        /// </summary>
        /// <param name="settings">Watermark settings</param>
        /// <param name="canvas">The canvas to draw on.</param>
        /// <param name="pageSize">Page size.</param>
        public static void Draw(this WatermarkSettings settings, IDrawingCanvas canvas, RectangleF pageSize)
        {
            if (string.IsNullOrEmpty(settings.Title))
            {
                return;
            }

            var font = settings.Font;
            using (var brush = canvas.CreateSolidBrush(settings.Color))
            {
                var stringFormat = new StringFormatEx
                {
                    Alignment = StringAlignmentEx.Center,
                    LineAlignment = StringLineAlignmentEx.Center,
                    WrapMode = WrapMode.WordWrap
                };

                var tempTransfor = canvas.Transform;
                var newTransform = Matrix3x2.Identity;
                // The negated angle, taken as 2π minus radians, rotates counter-clockwise about
                // the page centre for a positive Angle.
                newTransform = MatrixEx.RotateAt(newTransform, (float)(2f * System.Math.PI - settings.Angle * System.Math.PI / 180), new Vector2(pageSize.Width / 2, pageSize.Height / 2), MatrixOrderEx.Append);
                // The transform replaces the canvas transform instead of composing with it, and
                // line 607 restores the old one.
                canvas.Transform = newTransform;
                canvas.DrawString(settings.Title, font, brush, new RectangleF(pageSize.X, pageSize.Y, pageSize.Width, pageSize.Height), stringFormat);
                canvas.Transform = tempTransfor;
            }
        }
    }
}
