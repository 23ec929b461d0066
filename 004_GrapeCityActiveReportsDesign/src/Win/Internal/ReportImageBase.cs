/*
 * Base for OCR report-item builders that turns a region of the source image into an embedded PNG
 * image item. CreateImage crops the region, stores it base64-encoded in Report.EmbeddedImages, and
 * returns an Image item that references it by name and is positioned by the inherited SetBounds.
 */
using System;
using System.IO;
using System.Linq;
using GrapeCity.ActiveReports.Design.AI.Contracts.Types.ReportFromImage;
using GrapeCity.ActiveReports.Rdl.Tools;
using Convert = System.Convert;
using Image = System.Drawing.Image;
using Polygon = GrapeCity.ActiveReports.Design.AI.Contracts.Types.ReportFromImage.Polygon;
using RdlImage = GrapeCity.ActiveReports.PageReportModel.Image;
using ReportItem = GrapeCity.ActiveReports.PageReportModel.ReportItem;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
    internal abstract class ReportImageBase : OcrReportItemBuilder
    {
        protected GrapeCity.ActiveReports.PageReportModel.Report Report { get; init; }

        protected ReportImageBase(
            GrapeCity.ActiveReports.PageReportModel.Report report,
            Image sourceImage,
            PageLayoutSettings pageSettings,
            ReportFromImageOptions model,
            NameCreationService2 nameCreationService)
            : base(sourceImage, pageSettings, model, nameCreationService)
        {
            Report = report;
        }

        protected RdlImage CreateImage(Polygon bounds)
        {
            var imageData = Convert.ToBase64String(GetCroppedImageBytes(SourceImage, bounds));
            // The count includes only items whose type is exactly the RDL Image, so with two
            // already in the report the new name is "Image3". This method only returns the new
            // item; the count sees it once the caller adds it to the report.
            var imagesCount = Report.GetAllReportItems().Count(x => x.GetType() == typeof(RdlImage));
            var name = "Image" + (imagesCount + 1);
            Report.EmbeddedImages.Add(new GrapeCity.ActiveReports.PageReportModel.EmbeddedImage()
            {
                ImageData = imageData,
                Name = name,
                MIMEType = "image/png"
            });
            // Value holds the same name and Source is Embedded, which ties the item to the
            // embedded image added above.
            var rdlImage = new RdlImage()
            {
                Name = name,
                Value = name,
                MIMEType = "image/png",
                Source = GrapeCity.ActiveReports.PageReportModel.ImageSource.Embedded,
                Sizing = GrapeCity.ActiveReports.PageReportModel.ImageSizing.FitProportional
            };
            SetBounds(bounds, rdlImage);

            return rdlImage;
        }

        private static byte[] GetCroppedImageBytes(Image sourceImage, Polygon bounds)
        {
            var image = CropFigureRegion(sourceImage, bounds);
            using var ms = new MemoryStream();
            image.Save(ms, System.Drawing.Imaging.ImageFormat.Png);
            return ms.ToArray();
        }

        private static System.Drawing.Bitmap CropFigureRegion(Image sourceImage, Polygon bounds)
        {
            // Bounds are widened to whole pixels by flooring X and Y and ceiling width and height,
            // so X=10.4, Width=20.2 gives x=10, width=21. A width or height that rounds to 0 makes
            // the Bitmap constructor throw.
            var rect = new System.Drawing.Rectangle((int)Math.Floor(bounds.X), (int)Math.Floor(bounds.Y), (int)Math.Ceiling(bounds.Width), (int)Math.Ceiling(bounds.Height));
            using var originalBitmap = new System.Drawing.Bitmap(sourceImage);
            var croppedBitmap = new System.Drawing.Bitmap(rect.Width, rect.Height);
            using (var graphics = System.Drawing.Graphics.FromImage(croppedBitmap))
            {
                // Copies the rectangle pixel for pixel to the origin of the new bitmap.
                graphics.DrawImage(originalBitmap, new System.Drawing.Rectangle(0, 0, croppedBitmap.Width, croppedBitmap.Height), rect, System.Drawing.GraphicsUnit.Pixel);
            }

            return croppedBitmap;
        }
    }
}
