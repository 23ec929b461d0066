/*
 * Declares the Picture coder from the Control, Location and Border base plus the image bytes as
 * Base64 and the display properties. Pipe adds one more step that writes a MimeType key derived
 * from the image's raw format. MimeType is output only: its decode step does nothing, so reading
 * relies on the Image bytes alone.
 */
using GrapeCity.ActiveReports.Document.Drawing.Imaging;
using GrapeCity.ActiveReports.SectionReportModel;
using static GrapeCity.ActiveReports.Aspnetcore.Designer.Serialization.JsonCoders;
using static GrapeCity.ActiveReports.Aspnetcore.Designer.Serialization.Coders;
using static GrapeCity.ActiveReports.Aspnetcore.Designer.Serialization.ReportControlCoders;
using System.Collections.Generic;
using Encoder = GrapeCity.ActiveReports.Aspnetcore.Designer.Serialization.Coder<GrapeCity.ActiveReports.SectionReportModel.Picture>;

namespace GrapeCity.ActiveReports.Aspnetcore.Designer.Serialization {
    internal static class PictureMap
    {
        public static readonly Encoder Instance;

        /// <summary>
        /// Static field initializers run before the static constructor body, so MimeTypes is
        /// already filled here even though it is declared below.
        /// </summary>
        static PictureMap()
        {
            Instance =

                Coders.Pipe(
                ReportControlCoders.Border(ReportControlCoders.Location(ReportControlCoders.Control(Class<Picture>(), "Picture")))
                    .Prop("Image", c => c.ImageBytes, Coders.Default<byte[]>(Base64String, null))
                    .Prop("HyperLink", c => c.HyperLink, OptionalString)
                    .Prop("Title", c => c.Title, OptionalString)
                    .Prop("Description", c => c.Description, OptionalString)
                    .Prop("SizeMode", c => c.SizeMode, Enum(SizeModes.Clip))
                    .Prop("PictureAlignment", c => c.PictureAlignment, Enum(PictureAlignment.Center))
                    .Prop("BackColor", c => c.BackColor, Color(System.Drawing.Color.Transparent))
                    .Prop("LineColor", c => c.LineColor, Color(System.Drawing.Color.Transparent))
                    .Prop("LineStyle", c => c.LineStyle, Enum(LineStyle.Transparent))
                    .Prop("LineWeight", c => c.LineWeight, Coders.Default(Float, 0f))

                    .End(),
                    (b, i) => { if (b.Image != null) ((JsonObject)i).Props["MimeType"] = Encoders.String(MimeType(b)); },
                    (b, i) => { }
                    );
        }

        /// <summary>
        /// Maps each listed image format Guid to its MIME type string. Formats not in the table get
        /// no match.
        /// </summary>
        private static readonly Dictionary<System.Guid, string> MimeTypes = new Dictionary<System.Guid, string>
        {
            {ImageFormat.Bmp.Guid, "image/bmp"},
            {ImageFormat.Jpeg.Guid, "image/jpeg"},
            {ImageFormat.Gif.Guid, "image/gif"},
            {ImageFormat.Emf.Guid, "image/x-emf"},
            {ImageFormat.Wmf.Guid, "image/x-wmf"},
            {ImageFormat.Tiff.Guid, "image/tiff"},
            {ImageFormat.Png.Guid, "image/png"},
            {ImageFormat.Icon.Guid, "image/x-icon"}
        };

        /// <summary>
        /// Called only after the encode step has checked that b.Image is non-null. Returns null
        /// when the raw format is not in MimeTypes.
        /// </summary>
        private static string MimeType(Picture b) => MimeTypes.TryGetValue(b.Image.RawFormat.Guid, out var mime) ? mime : null;
    }
}
