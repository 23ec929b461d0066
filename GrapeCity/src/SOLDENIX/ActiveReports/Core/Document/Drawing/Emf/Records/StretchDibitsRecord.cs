/*
 * Parses an EMF StretchDIBits record. It reads the destination and source rectangles, the raster
 * operation and the bitmap that follows, then wraps that bitmap in a file header so it can be
 * drawn as a standalone BMP. Render draws the image, shrinking both rectangles when the output
 * frame is smaller than the record bounds. Without image data it can only paint black or white
 * rectangles for those two raster operations.
 */
using System;
using System.Drawing;
using System.Globalization;
using System.IO;
using GrapeCity.Documents.Drawing;
using GrapeCity.Documents.Metafile;
using GrapeCity.Documents.Metafile.Emf;
using GrapeCity.Documents.Metafile.Tools;

namespace GrapeCity.ActiveReports.Core.Document.Drawing.Emf.Records
{
    using SolidBrush = GrapeCity.Documents.Drawing.SolidBrush;
    internal class StretchDibitsRecord : EmfRecord
    {
        #region private fields

        private readonly DrawBox bounds;
        private readonly int xDest;
        private readonly int yDest;
        private readonly int xSrc;
        private readonly int ySrc;
        private readonly int cxSrc;
        private readonly int cySrc;
        private readonly int offBmiSrc;
        private readonly int cbBmiSrc;
        private readonly int offBitsSrc;
        private readonly int cbBitsSrc;
        private readonly DibColorTableType usageSrc;
        private readonly GdiRasterOperation rasterOperation;
        private readonly int cxDest;
        private readonly int cyDest;
        /// <summary>
        /// Complete BMP file bytes built in the constructor, or null when the size checks fail.
        /// Render tests it before drawing.
        /// </summary>
        private readonly byte[] imageData;

        #endregion private fields

        public StretchDibitsRecord(BinaryReader reader, EmfRecordType recordType, int recordSize)
            : base(recordType, recordSize, reader.BaseStream.Position)
        {
            if (recordType != EmfRecordType.StretchDIBits)
                throw new ArgumentException("Invalid record type.", "recordType");

            bounds = DrawBox.Read(reader);
            xDest = reader.ReadInt32();
            yDest = reader.ReadInt32();
            xSrc = reader.ReadInt32();
            ySrc = reader.ReadInt32();
            cxSrc = reader.ReadInt32();
            cySrc = reader.ReadInt32();
            offBmiSrc = reader.ReadInt32();
            cbBmiSrc = reader.ReadInt32();
            offBitsSrc = reader.ReadInt32();
            cbBitsSrc = reader.ReadInt32();
            usageSrc = (DibColorTableType)reader.ReadInt32();
            rasterOperation = (GdiRasterOperation)reader.ReadInt32();
            cxDest = reader.ReadInt32();
            cyDest = reader.ReadInt32();

            // The sum is computed as a long so two large int sizes cannot overflow before the
            // comparison. The bitmap is copied only when both parts are non-empty and together fit
            // within both the record size and the remaining stream.
            long bitmapSize = (long)cbBmiSrc + cbBitsSrc;
            if (cbBmiSrc > 0 && cbBitsSrc > 0
                && bitmapSize <= recordSize
                && bitmapSize <= reader.BaseStream.Length - reader.BaseStream.Position)
            {
                // The info block and the pixel bits are read back to back from the current stream
                // position.
                byte[] bitmapInfo = new byte[cbBmiSrc];
                reader.Read(bitmapInfo, 0, bitmapInfo.Length);

                byte[] bitmapBits = new byte[cbBitsSrc];
                reader.Read(bitmapBits, 0, bitmapBits.Length);

                // The file is laid out as the file header, then the info block, then the bits, so
                // its length is BitmapFileHeader.SizeOf plus both sizes.
                MemoryStream ms = new MemoryStream(BitmapFileHeader.SizeOf + cbBmiSrc + cbBitsSrc);

                BitmapFileHeader fileHeader = new BitmapFileHeader();
                fileHeader.SetSize(BitmapFileHeader.SizeOf + cbBmiSrc + cbBitsSrc);
                fileHeader.SetOffBits(BitmapFileHeader.SizeOf + cbBmiSrc - 2);
                fileHeader.WriteTo(ms);

                ms.Write(bitmapInfo, 0, bitmapInfo.Length);
                ms.Write(bitmapBits, 0, bitmapBits.Length);

                imageData = ms.ToArray();
            }
        }

        public override void Render(IGraphicsContext renderDevice)
        {
            if (imageData != null && cbBitsSrc > 0 && cbBmiSrc > 0)
            {
                Rectangle dstRect = new Rectangle(xDest, yDest, cxDest, cyDest);
                Rectangle bmpRect = new Rectangle(xSrc, ySrc, cxSrc, cySrc);
                float width = renderDevice.Frame.Width;
                float height = renderDevice.Frame.Height;
                float emfWidth = bounds.ToRectangle().Width;
                float emfHeight = bounds.ToRectangle().Height;
                bool isStretched = false;
                float xStretch = 1;
                float yStretch = 1;
                // Example: a frame 50 wide for bounds 100 wide gives xStretch 0.5, so cxDest 80
                // becomes 40 and cxSrc 200 becomes 100. A frame at least as large as the bounds
                // leaves the sizes unchanged.
                if (width < emfWidth)
                {
                    isStretched = true;
                    xStretch = width / emfWidth;
                }
                if (height < emfHeight)
                {
                    isStretched = true;
                    yStretch = height / emfHeight;
                }
                if (isStretched)
                {
                    // Only widths and heights are scaled; the x and y origins stay as read.
                    dstRect.Width = (int)(cxDest * xStretch);
                    dstRect.Height = (int)(cyDest * yStretch);
                    bmpRect.Width = (int)(cxSrc * xStretch);
                    bmpRect.Height = (int)(cySrc * yStretch);
                }
                renderDevice.DrawImage(imageData, dstRect, bmpRect, false);
                return;
            }

            {
                // The current brush is saved and restored after the fill, so the record leaves the
                // context's brush as it found it.
                var brush = renderDevice.Brush;

                // Without image data only Blackness and Whiteness draw anything; other raster
                // operations leave the output untouched.
                if (rasterOperation == GdiRasterOperation.Blackness)
                {
                    renderDevice.Brush = new SolidBrush(Color.Black);
                    renderDevice.Rectangle(new Rectangle(xDest, yDest, cxDest, cyDest));
                }
                else if (rasterOperation == GdiRasterOperation.Whiteness)
                {
                    renderDevice.Brush = new SolidBrush(Color.White);
                    renderDevice.Rectangle(new Rectangle(xDest, yDest, cxDest, cyDest));
                }
                renderDevice.Brush = brush;
            }
        }

        public override string ToString()
        {
            return string.Format(CultureInfo.InvariantCulture, "{0} Rect:[{1}]",
                RecordType, bounds);
        }
    }
}
