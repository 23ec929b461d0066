/*
 * Renders multi-line description text into a label-sized bitmap, either kept in full color or
 * reduced to one bit per pixel. createBitmap converts the label width and a fixed maximum height
 * from millimetres to printer dots through mmPerDot. It measures one text line with the font from
 * DescBitmapUtil.GetFont, sizes the canvas to fit the lines, and draws each line centred in black
 * on white. Unless true color is requested, it passes the drawing to Create1bppImage. The caller
 * owns the returned bitmap and must dispose it.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;

namespace Teltavik.Slp.Utils
{
    public class DescBitmap
    {
        /// <summary>
        /// Maximum label height in millimetres. At 0.125 mm per dot it becomes 800 dots; at 0.08333
        /// mm per dot it becomes 1200 dots.
        /// </summary>
        private const int MAX_LABEL_HEIGHT = 100;

        /// <summary>
        /// labelWidth is in millimetres and lineSpacing is in dots. Example: two lines, lineSpacing
        /// 4, a measured line height of 23 and labelWidth 50 on the 0.125 mm printer give a 400 ×
        /// 58 canvas, since 4 + 2 × (4 + 23) = 58.
        /// </summary>
        public static Bitmap createBitmap(string descText, int labelWidth, int fontSize, int lineSpacing, bool bIs12DotPrinter, bool bTrueColor = false)
        {
            //ラベル最大高さ(ドット)
            int nMaxHeight = (int)Math.Floor((double)(MAX_LABEL_HEIGHT / mmPerDot(bIs12DotPrinter)));
            double dLineHeight;
            Bitmap bitmapResult = null;

            using (Font font = DescBitmapUtil.GetFont(fontSize))
            {
                //1行の高さを測る
                using (Bitmap bitmapMeasure = new Bitmap(200, MAX_LABEL_HEIGHT))
                using (Graphics g = Graphics.FromImage(bitmapMeasure))
                using (StringFormat formatMeasure = new StringFormat(StringFormat.GenericTypographic))
                {
                    // A fixed sample string, measured with the typographic format, gives the line
                    // height rounded to whole dots. The 200-pixel width only bounds the
                    // measurement.
                    SizeF size = g.MeasureString("AAAA", font, 200, formatMeasure);
                    dLineHeight = Math.Round((double)size.Height);
                }

                string[] asLines = descText.Replace("\r\n", "\n").Split('\n');
                // The height is a top gap plus each line with its following gap. It is then
                // clamped to the label maximum, so surplus lines are cut off.
                int nHeight = (int)Math.Floor(lineSpacing + asLines.Length * (lineSpacing + dLineHeight));
                int nWidth = (int)Math.Floor((double)(labelWidth / mmPerDot(bIs12DotPrinter)));
                if (nHeight > nMaxHeight)
                {
                    nHeight = nMaxHeight;
                }
                // Empty text still splits into one empty line, but it gets a 10 × 10 blank bitmap
                // instead of a full-width one.
                if (descText == "")
                {
                    nHeight = 10;
                    nWidth = 10;
                }

                using (Bitmap bitmap = new Bitmap(nWidth, nHeight))
                {
                    using (Graphics g = Graphics.FromImage(bitmap))
                    using (StringFormat format = new StringFormat())
                    {
                        float fTop = lineSpacing;
                        // A new bitmap starts as transparent black, so it is painted white first.
                        // Otherwise Create1bppImage, which ignores alpha, would turn every undrawn
                        // pixel black.
                        g.FillRectangle(Brushes.White, g.VisibleClipBounds);
                        format.Alignment = StringAlignment.Center;
                        for (int i = 0; i < asLines.Length; i++)
                        {
                            RectangleF rect = new RectangleF(0f, fTop, (float)nWidth, (float)dLineHeight);
                            g.DrawString(asLines[i], font, Brushes.Black, rect, format);
                            // Each line is drawn in a box of the measured height starting at fTop.
                            // fTop then moves past the line and the next gap, and the loop stops
                            // once that start lies below the canvas, so the last drawn line may be
                            // clipped.
                            fTop += (float)(dLineHeight + lineSpacing);
                            //ラベルからはみ出たら終了
                            if (fTop > nHeight)
                            {
                                break;
                            }
                        }
                    }

                    if (bTrueColor)
                    {
                        // A copy is returned because bitmap is disposed when its using block ends.
                        bitmapResult = new Bitmap(bitmap);
                    }
                    else
                    {
                        bitmapResult = Create1bppImage(bitmap);
                    }
                }
            }

            return bitmapResult;
        }

        /// <summary>
        /// 白黒2値の画像を作成する
        /// </summary>
        private static Bitmap Create1bppImage(Bitmap img)
        {
            Bitmap bitmapResult = null;
            BitmapData dataDest = null;
            BitmapData dataSrc = null;
            try
            {
                // The source is read in its own pixel format, with blue, green and red expected as
                // the first three bytes of each pixel. This holds for the 32-bit ARGB bitmaps
                // createBitmap makes; the alpha byte is ignored.
                PixelFormat format = img.PixelFormat;
                int nBytesPerPixel = Image.GetPixelFormatSize(format) / 8;
                dataSrc = img.LockBits(new Rectangle(0, 0, img.Width, img.Height), ImageLockMode.ReadOnly, format);
                byte[] abSrc = new byte[dataSrc.Stride * img.Height];
                Marshal.Copy(dataSrc.Scan0, abSrc, 0, abSrc.Length);

                // Destination bytes start at zero, which is black in the default 1bpp palette, so
                // only bright pixels need a bit set.
                bitmapResult = new Bitmap(img.Width, img.Height, PixelFormat.Format1bppIndexed);
                dataDest = bitmapResult.LockBits(new Rectangle(0, 0, bitmapResult.Width, bitmapResult.Height), ImageLockMode.WriteOnly, bitmapResult.PixelFormat);
                byte[] abDest = new byte[dataDest.Stride * dataDest.Height];

                for (int y = 0; y < dataDest.Height; y++)
                {
                    for (int x = 0; x < dataDest.Width; x++)
                    {
                        int nPos = y * dataSrc.Stride + x * nBytesPerPixel;
                        byte bBlue = abSrc[nPos];
                        byte bGreen = abSrc[nPos + 1];
                        byte bRed = abSrc[nPos + 2];
                        // Weighted brightness from red, green and blue: pure white gives 255. Only
                        // values above 170 become white; everything else stays black.
                        float fBrightness = 0.299f * bRed + 0.587f * bGreen + 0.114f * bBlue;
                        //明るい点は白にする
                        if (170f < fBrightness)
                        {
                            // Each row packs eight pixels per byte, with the leftmost pixel in the
                            // high bit. For example, x = 10 sets mask 0x20 in byte 1 of its row.
                            int nIndex = (x >> 3) + dataDest.Stride * y;
                            abDest[nIndex] |= (byte)(0x80 >> (x & 7));
                        }
                    }
                }

                // Bits are placed by the destination stride, which may include row padding, so the
                // whole buffer, padding included, is copied back.
                Marshal.Copy(abDest, 0, dataDest.Scan0, abDest.Length);
            }
            finally
            {
                // The finally block releases both locks even when copying throws, and bitmapResult
                // is unlocked before the caller receives it.
                if (dataSrc != null)
                {
                    img.UnlockBits(dataSrc);
                }
                if (bitmapResult != null && dataDest != null)
                {
                    bitmapResult.UnlockBits(dataDest);
                }
            }

            return bitmapResult;
        }

        /// <summary>
        /// Millimetres per printer dot: about 1/12 mm when bIs12DotPrinter is true, otherwise 1/8
        /// mm.
        /// </summary>
        private static float mmPerDot(bool bIs12DotPrinter)
        {
            if (bIs12DotPrinter)
            {
                return 0.08333f;
            }
            return 0.125f;
        }
    }
}
