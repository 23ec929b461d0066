/*
 * Renders each filtered report page to a bitmap at the requested DPI and writes all pages as
 * frames of one multi-frame TIFF through GDI+. For each page, a bitmap is drawn at frame size,
 * rotated when the page is landscape, and copied onto a second bitmap sized by ScalePage, which
 * uses a fixed fax size for G3Fax2D and G4Fax. The first frame is saved with MultiFrame, later
 * frames are added to it with SaveAdd(FrameDimensionPage), and a closing Flush ends the file, so
 * the first frame must stay alive until then. Fax frames are converted to 1-bpp before encoding,
 * and TiffTagWriter adds tags before the first save and patches the written stream afterwards.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Imaging;
using System.Drawing.Text;
using System.IO;
using System.Runtime.InteropServices;
using GrapeCity.ActiveReports.Core.Document;
using GrapeCity.ActiveReports.Core.Document.Drawing.Gdi;
using GrapeCity.ActiveReports.Document;
using GrapeCity.ActiveReports.Document.Section;
using GrapeCity.ActiveReports.Document.Section.Document.Filters;
using GrapeCity.ActiveReports.Export.Image.Tiff.Section;
using GrapeCity.ActiveReports.Export.Image.Win.Internal;
using Page = GrapeCity.ActiveReports.Document.Section.Page;

namespace GrapeCity.ActiveReports.Export.Image.Win
{
    /// <summary>
    /// Provides public access to the TIFF-specific implementation of <see cref="T:GrapeCity.ActiveReports.Export.Image.Tiff.Section.Internal.ITiffExport" />.
    /// </summary>
    /// <exclude />
    [EditorBrowsable(EditorBrowsableState.Never)]
    public class TiffExportService : Tiff.Section.Internal.ITiffExport
    {
        /// <summary>
        /// Referencing GdiTextLayoutService loads its type when this class is first used; the name
        /// itself is discarded.
        /// </summary>
        static TiffExportService()
        {
            _ = typeof(GdiTextLayoutService).AssemblyQualifiedName;
        }

        /// <summary>
        /// Holds the final frame size in pixels and the factors used to draw the page into it;
        /// ScalePage builds it.
        /// </summary>
        private struct PageSizeInfo
        {
            public readonly int PageWidthPixels;
            public readonly int PageHeightPixels;
            public readonly float ScaleFactorX;
            public readonly float ScaleFactorY;

            public PageSizeInfo(int pageWidthPixels, int pageHeightPixels, float scaleFactorX, float scaleFactorY)
            {
                PageWidthPixels = pageWidthPixels;
                PageHeightPixels = pageHeightPixels;
                ScaleFactorX = scaleFactorX;
                ScaleFactorY = scaleFactorY;
            }
        }

        /// <summary>
        /// Exports given report <paramref name="document" /> pages (considering the <paramref name="pageRange" />)
        /// data into given <paramref name="outputStream" /> based on given <paramref name="exportSettings" />.
        /// </summary>
        /// <param name="exportSettings">The <see cref="ExportSettings" /> object that defines export settings.</param>
        /// <param name="pages">The <see cref="IEnumerable{T}" /> enumerable of <see cref="T:GrapeCity.ActiveReports.Document.Section.Document.Filters.IFilteredPage" /> filtered pages that defines pages to export.</param>
        /// <param name="document">The report <see cref="T:GrapeCity.ActiveReports.Document.SectionDocument" /> to export from.</param>
        /// <param name="pageRange">The string that defines the pages to export.</param>
        /// <param name="outputStream">The <see cref="Stream" /> object that defines output stream to write exported file to.</param>
        public void Export(
            ExportSettings exportSettings,
            IEnumerable<IFilteredPage> pages,
            SectionDocument document,
            string pageRange,
            Stream outputStream)
        {
            // Owns the TIFF encoder once saved: every later frame is added through it, so it is
            // disposed only after the final Flush.
            Bitmap firstFrameImage = null;
            ImageCodecInfo tiffCodecInfo = ImageCodecHelper.GetImageCodecInfo("image/tiff");
            // True until the first frame is written, not only for one-page exports.
            bool isSinglePageExported = true;
            foreach (IFilteredPage filteredPage in pages)
            {
                bool isLandscape = filteredPage.Orientation == PageOrientation.Landscape;
                // Page size in inches; multiplied by DPI it gives the render bitmap, for example
                // 8.5 x 11 at 200 dpi gives 1700 x 2200.
                SizeF frameInches = filteredPage.Size;

                //inches -> pixels
                Size frameSizeInPixels = new Size(
                    (int) (frameInches.Width * exportSettings.DpiX),
                    (int) (frameInches.Height * exportSettings.DpiY));

                // Landscape dimensions are swapped inside ScalePage because the render bitmap is
                // rotated later.
                PageSizeInfo pageSizeInfo = ScalePage(
                    frameInches.Width,
                    frameInches.Height,
                    exportSettings.DpiX,
                    exportSettings.DpiY,
                    exportSettings.CompressionScheme,
                    isLandscape);

                Bitmap pageBmp = null;
                try
                {
                    // An ArgumentException here, such as a zero or oversized dimension, is turned
                    // into a general exception with a resource message.
                    pageBmp = new Bitmap(frameSizeInPixels.Width, frameSizeInPixels.Height);
                }
                catch (ArgumentException)
                {
                    throw new Exception(Resources.Create_Bitmap_Exception);
                }

                // Giving both bitmaps the same resolution makes the later DrawImage copy pixel for
                // pixel.
                pageBmp.SetResolution(exportSettings.DpiX, exportSettings.DpiY);
                using (Graphics bmpGr = Graphics.FromImage(pageBmp))
                {
                    try
                    {
                        // Content is drawn from the top-left corner and shrunk by ScalePage's
                        // factors, so a factor below 1 leaves unused space right and below.
                        document.Pages.GetPageByIdentifier(filteredPage.PageIdentifier).Draw(
                            bmpGr,
                            new RectangleF(new PointF(0, 0), frameInches),
                            TextRenderingHint.SingleBitPerPixelGridFit,
                            pageSizeInfo.ScaleFactorX, //scale
                            pageSizeInfo.ScaleFactorY, //scale
                            DrawOptions.ByRendering | DrawOptions.Scale);
                    }
                    catch (Exception)
                    {
                        // A page that fails to draw stops the export and its error reaches the
                        // caller; its bitmap is left undisposed here.
                        throw;
                    }
                }

                if (isLandscape)
                {
                    // The clockwise rotation moves content drawn at the top-left to the top-right,
                    // which the landscape offset below undoes.
                    pageBmp.RotateFlip(RotateFlipType.Rotate90FlipNone);
                }

                Bitmap scaledPageBmp = null;
                try
                {
                    // For fax compression this is always 1728 x 2376; otherwise it equals the page
                    // pixels with width and height swapped for landscape.
                    scaledPageBmp = new Bitmap(pageSizeInfo.PageWidthPixels, pageSizeInfo.PageHeightPixels);
                }
                catch (ArgumentException)
                {
                    throw new Exception(Resources.Create_Bitmap_Exception);
                }
                         
                scaledPageBmp.SetResolution(exportSettings.DpiX, exportSettings.DpiY);
                if (isSinglePageExported)
                {
                    // This frame becomes the encoder object; PreprocessImage may later replace it
                    // with a converted copy.
                    firstFrameImage = scaledPageBmp;
                }

                using (Graphics g = Graphics.FromImage(scaledPageBmp))
                {
                    g.PageUnit = GraphicsUnit.Pixel;
                    // White background, so padding around a page smaller than the fax size is not
                    // left transparent.
                    g.FillRectangle(Brushes.White, 0, 0, scaledPageBmp.Width, scaledPageBmp.Height);

                    int horizontalScaledL = 0;

                    if (isLandscape)
                    {
                        // Zero when the factor is 1, negative when smaller; it shifts the rotated
                        // content back to x = 0, for example 8.5 in at 300 dpi with factor 0.72
                        // gives -714.
                        horizontalScaledL = Convert.ToInt32(
                            frameInches.Height * exportSettings.DpiX * (pageSizeInfo.ScaleFactorX - 1));
                    }

                    try
                    {
                        g.DrawImage(pageBmp, horizontalScaledL, 0);
                    }
                    catch (System.OutOfMemoryException)
                    {
                        // GDI+ reports some drawing failures as OutOfMemoryException; they are
                        // rethrown with a resource message.
                        throw new Exception(Resources.Draw_Bitmap_Exception);
                    }
                }

                // The rendered page has been copied onto the frame, so it is released before
                // encoding.
                if (pageBmp != null)
                {
                    pageBmp.Dispose();
                }
                
                if (isSinglePageExported)
                {
                    // Done before the tags and the save, because conversion replaces the bitmap
                    // and its earlier property items would be lost with it.
                    PreprocessImage(ref firstFrameImage, exportSettings.CompressionScheme, exportSettings.Dither);
                    // Tags go only on the first frame, which carries the encoder settings for the
                    // whole file.
                    TiffTagWriter.WriteAdditionalTags(firstFrameImage, exportSettings.CompressionScheme);
                    firstFrameImage.Save(
                        outputStream,
                        tiffCodecInfo,
                        CreateEncoderParameters(EncoderValue.MultiFrame, exportSettings.CompressionScheme));

                    isSinglePageExported = false;
                }
                else
                {
                    // Later frames get the same 1-bpp conversion so every frame matches the fax
                    // compression.
                    PreprocessImage(ref scaledPageBmp, exportSettings.CompressionScheme, exportSettings.Dither);
                    try
                    {
                        // Appends this bitmap as a new page of the TIFF started by the first
                        // frame's Save.
                        firstFrameImage.SaveAdd(scaledPageBmp, CreateEncoderParameters(EncoderValue.FrameDimensionPage,
                            exportSettings.CompressionScheme));
                    }
                    catch (Exception ex)
                    {
                        // For CCITT4, a GDI+ ExternalException is reported as a size-limit error;
                        // any other error is rethrown unchanged.
                        if (IsBigTiffException(ex, exportSettings))
                        {
                            throw new Exception(Resources.BigTiffExceptionMessage);
                        }
                        throw;
                    }

                    // Appended frames are no longer needed once added; only the first frame lives
                    // to the end.
                    scaledPageBmp.Dispose();
                }
            }

            // Null only when no page was enumerated; then no Flush is sent.
            if (firstFrameImage != null)
            {
                // Flush ends the multi-frame file; without it the encoder leaves the TIFF
                // unfinished.
                firstFrameImage.SaveAdd(CreateEncoderParameters(EncoderValue.Flush, exportSettings.CompressionScheme));
                firstFrameImage.Dispose();
            }

            outputStream.Flush();
            // Runs after the flush, because it reads and rewrites the bytes already in the stream;
            // it does nothing unless the stream can seek, read and write.
            TiffTagWriter.UpdateAddtionalTagsManually(outputStream, exportSettings.CompressionScheme);
        }

        private static void PreprocessImage(ref Bitmap frameImage, CompressionScheme compression, bool dither)
        {
            // Outside full trust, frames keep their original pixel format.
            if (!AppDomain.CurrentDomain.IsFullyTrusted)
            {
                return;
            }
            // CCITT4 is not converted here, while G3Fax1D is, although ScalePage does not resize
            // G3Fax1D pages.
            if (compression == CompressionScheme.G3Fax2D || compression == CompressionScheme.G3Fax1D ||
                compression == CompressionScheme.G4Fax)
            {
                // The converted bitmap replaces the caller's variable through ref, and the
                // original is disposed, so the caller must not use its old reference.
                Bitmap buf = BitmapIndexedConverter.RgbBmpTo1BppIndexed(frameImage, dither);
                frameImage.Dispose();
                frameImage = buf;
            }
        }

        private static EncoderParameters CreateEncoderParameters(EncoderValue tiffFrameParam,
            CompressionScheme compression)
        {
            // Schemes not listed below, including CCITT4, are encoded with CompressionNone.
            EncoderValue encoding = EncoderValue.CompressionNone;

            switch (compression)
            {
                case CompressionScheme.LZW:
                    encoding = EncoderValue.CompressionLZW;
                    break;
                case CompressionScheme.G3Fax2D:
                    encoding = EncoderValue.CompressionCCITT3;
                    break;
                case CompressionScheme.G3Fax1D:
                    // G3Fax1D is written with GDI+'s RLE compression value.
                    encoding = EncoderValue.CompressionRle;
                    break;
                case CompressionScheme.G4Fax:
                    encoding = EncoderValue.CompressionCCITT4;
                    break;
            }

            // Two parameters: the frame step (MultiFrame, FrameDimensionPage or Flush) and the
            // compression.
            EncoderParameters eps = new EncoderParameters(2);
            eps.Param[0] = ImageCodecHelper.CreateEncoderParamTiffFrame(tiffFrameParam);
            eps.Param[1] = ImageCodecHelper.CreateEncoderParamCompression(encoding);
            return eps;
        }

        /// <summary>
        /// Gets the value indicating whether exception is probably caused by TIFF compression type.
        /// </summary>
        /// <returns>Returns <c>true</c> if exception is probably caused by TIFF compression type, otherwise - <c>false</c>.</returns>
        /// <remarks>
        /// In GDI+ error ExternalException caused by "Ramdom compression type" image size limitation appears.
        /// More detail information about this image size limitation can be found at http://support.microsoft.com/?kbid=831419.  
        /// </remarks>
        private static bool IsBigTiffException(Exception ex, ExportSettings exportSettings)
        {
            // Matches the exact type only, so subclasses of ExternalException fall through to
            // false.
            if (ex.GetType() == typeof(ExternalException) && ex.Source == "System.Drawing")
            {
                // Only CCITT4 is treated as the size-limit case.
                return (exportSettings.CompressionScheme == CompressionScheme.CCITT4);
            }
            return false;
        }

        /// <remarks>
        /// For fax compression the image size is fixed to 1728 x 2376 pixels.
        /// Pages that exceed it are resized proportionally not to exceed the maximum image size.
        /// </remarks> 
        private static PageSizeInfo ScalePage(float pageWidthInches, float pageHeightInches,
            int dpiX, int dpiY, CompressionScheme compressionScheme, bool isLandscape)
        {
            int pageWidthPixels = 0;
            int pageHeightPixels = 0;

            // Landscape swaps inches to match the bitmap after its 90-degree turn, for example 11
            // x 8.5 in at 100 dpi gives 850 x 1100.
            if (isLandscape)
            {
                pageWidthPixels = (int) (pageHeightInches * dpiX);
                pageHeightPixels = (int) (pageWidthInches * dpiY);
            }
            else
            {
                pageWidthPixels = (int) (pageWidthInches * dpiX);
                pageHeightPixels = (int) (pageHeightInches * dpiY);
            }

            // Only G3Fax2D and G4Fax get the fixed fax frame; every other scheme keeps the page's
            // own size with factor 1.
            if (compressionScheme != CompressionScheme.G3Fax2D && compressionScheme != CompressionScheme.G4Fax)
            {
                return new PageSizeInfo(pageWidthPixels, pageHeightPixels, 1, 1);
            }

            float scaleFactor = 1;
            int widthDifference = 1728 - pageWidthPixels;
            int heightDifference = 2376 - pageHeightPixels;
            // Pages that fit keep factor 1 and are padded; only a page exceeding either limit is
            // shrunk.
            if (widthDifference < 0 || heightDifference < 0)
            {
                // The smaller ratio keeps both sides inside the limit, for example 2550 x 3300
                // gives min(0.678, 0.72) = 0.678.
                float scaleFactorX = (float) 1728 / pageWidthPixels;
                float scaleFactorY = (float) 2376 / pageHeightPixels;
                scaleFactor = Math.Min(scaleFactorX, scaleFactorY);
            }

            // The frame is 1728 x 2376 whether the page was shrunk or padded.
            return new PageSizeInfo(1728, 2376, scaleFactor, scaleFactor);
        }
    }
}
