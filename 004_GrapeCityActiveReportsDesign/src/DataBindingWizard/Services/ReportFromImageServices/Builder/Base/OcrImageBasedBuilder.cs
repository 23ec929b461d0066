/*
 * Base for OCR builders that add page report items to a Report. CreateImage cuts the region given
 * by a polygon's bounds out of the source image and stores it as a PNG embedded image. It then
 * returns an Image item that points to that embedded image by name and fits it proportionally. The
 * base class's SetBounds places the item.
 */
using GrapeCity.ActiveReports.Design.AI.Contracts.Types.ReportFromImage;
using GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels;
using GrapeCity.ActiveReports.Design.DataBindingWizard.Services.Builders.Common;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Rdl.Tools;
using GrapeCity.ActiveReports.Expressions.Remote;
using GrapeCity.Enterprise.Data.Expressions;
using System;
using System.IO;
using System.Linq;
using GrapeCity.ActiveReports;
using System.Drawing.Imaging;
using System.Drawing;
using Image = GrapeCity.ActiveReports.PageReportModel.Image;
using Rectangle = System.Drawing.Rectangle;

namespace GrapeCity.ActiveReports.Design.DataBindingWizard.Services.ReportFromImageServices.Builder.Base
{
	using PageSettings = GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels.PageSettings;

	internal abstract class OcrImageBasedBuilder : OcrBuilderBase
	{
		protected Report Report { get; init; }

		protected OcrImageBasedBuilder(Report report, System.Drawing.Image sourceImage, PageSettings pageSettings, ReportFromImageSettings model, IReportWizardNameCreationService nameCreationService) : base(sourceImage, pageSettings, model, nameCreationService)
		{
			Report = report;
		}

		protected Image CreateImage(Polygon bounds)
		{
			var imageData = Convert.ToBase64String(GetCroppedImageBytes(SourceImage, bounds));
			// The name index counts Image report items already in the report, not embedded images.
			// For example, two existing Image items give "Image3".
			var imageCount = Report.GetAllReportItems().Count(x => x.GetType() == typeof(Image));
			var newImageName = $"Image{imageCount + 1}";
			// The embedded image and the Image item share the new name, and that name is the
			// Image's Value expression that links the two.
			Report.EmbeddedImages.Add(new EmbeddedImage { ImageData = imageData, Name = newImageName, MIMEType = "image/png" });
			var result = new Image
			{
				Name = newImageName,
				Value = (ExpressionInfo)newImageName,
				MIMEType = (ExpressionInfo)"image/png",
				Source = ImageSource.Embedded,
				Sizing = ImageSizing.FitProportional
			};

			SetBounds(bounds, result);
			return result;
		}
		private static byte[] GetCroppedImageBytes(System.Drawing.Image sourceImage, Polygon bounds)
		{
			// The cropped bitmap and the stream are disposed once the PNG bytes have been copied
			// out.
			using var figureImage = CropFigureRegion(sourceImage, bounds);
			using var ms = new MemoryStream();
			figureImage.Save(ms, ImageFormat.Png);
			return ms.ToArray();
		}

		private static Bitmap CropFigureRegion(System.Drawing.Image sourceImage, Polygon bounds)
		{
			// The origin is floored and the size is ceiled, so the crop covers the whole region.
			// For example, X 10.4, Y 5.7, width 20.2 and height 8.1 give (10, 5, 21, 9).
			var rect = new Rectangle(
				(int)Math.Floor(bounds.X),
				(int)Math.Floor(bounds.Y),
				(int)Math.Ceiling(bounds.Width),
				(int)Math.Ceiling(bounds.Height));

			// The source is copied into a Bitmap and drawn into a new bitmap the size of the crop.
			// The caller owns and disposes the returned bitmap.
			using var bitmap = new Bitmap(sourceImage);
			var croppedBitmap = new Bitmap(rect.Width, rect.Height);
			using (var graphics = Graphics.FromImage(croppedBitmap))
			{
				graphics.DrawImage(bitmap, new Rectangle(0, 0, croppedBitmap.Width, croppedBitmap.Height), rect, GraphicsUnit.Pixel);
			}

			return croppedBitmap;
		}
	}
}
