/*
 * Renders a Micro QR barcode. EncodeValue builds a square module matrix from Value using the
 * version, error level, mask and code page fields. AdjustModuleSize then picks the horizontal
 * module size, GetBarcodeSize derives the vertical step eyu and the overall size, and DrawModules
 * walks the matrix, passing the integer corners of each dark cell to ezk. The matrix must exist
 * before size adjustment, and eyu must be set before drawing.
 */
using System;
using System.Collections;
using GrapeCity.ActiveReports.BarCodes;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components.Barcode;
using com.google.zxing;
using System.Text;
using System.Drawing;

namespace GrapeCity.ActiveReports.Core.Rendering.Barcodes
{
    internal class MicroQRBarcodeRenderer : BarcodeRendererBase
    {
        public MicroQRCodeErrorLevel ErrorLevel = MicroQRCodeErrorLevel.L;
        public MicroQRCodeMask Mask = MicroQRCodeMask.Auto;
        public MicroQRVersion Version = MicroQRVersion.Auto;

        private const double MinModuleSize = 250.0;

        private QrMatrix matrix;
        public int EncodingCodePage;

        protected override void AdjustModuleSize()
        {
            // The row count serves as the side length for both axes, here and in the other
            // methods.
            var moduleCount = matrix.Array.Length;
            InnerModuleSize = Math.Max(InnerModuleSize, MinModuleSize);
            if (DpiX != -1)
            {
                __n258cf5fc0db750e348b7ab62();
            }

            if (ClipSize.Width > 0f)
            {
                // With 11 modules and a clip width of 4400, the size becomes at least 400 per
                // module.
                InnerModuleSize = Math.Max((double) ClipSize.Width/moduleCount, InnerModuleSize);
            }
        }

        protected override SizeF GetBarcodeSize()
        {
            var moduleCount = matrix.Array.Length;
            // When the DPI is known, the vertical step follows the DPI ratio: a module of 300 at
            // 96 by 192 DPI gives a step of 600.
            eyu = InnerModuleSize;
            if (DpiX != -1)
            {
                eyu = eyu*DpiY/DpiX;
            }

            if (eyu < 1.0)
            {
                eyu = 1.0;
            }

            eyt = Math.Round(moduleCount*InnerModuleSize);
            return new SizeF((float) eyt, (float) Math.Round(moduleCount*eyu));
        }

        protected override void EncodeValue()
        {
            base.EncodeValue();
            matrix = new QrEncoder().encode(Value, new Hashtable { 
                                                    {EncodeHintType.MICROQRCODE_VERSION, Version},
                                                    {EncodeHintType.ERROR_CORRECTION, ErrorLevel},
                                                    {EncodeHintType.CHARACTER_SET, System.Text.Encoding.GetEncoding(EncodingCodePage).WebName},
                                                    {EncodeHintType.MASK, Mask}
                                                });
        }

        protected override void DrawModules(IDrawingDevice dc)
        {
            int n = matrix.Array.Length;
            var top = 0.0;
            for (var i = 0; i < n; i++)
            {
                var left = 0.0;
                for (var j = 0; j < n; j++)
                {
                    if (matrix.Array[i][j] == 1)
                    {
                        int x = (int)left;
                        int y = (int)top;
                        int right = (int)(left + InnerModuleSize);
                        int bottom = (int)(top + eyu);
                        // The last column and row snap to the rounded totals returned by
                        // GetBarcodeSize, so per-cell truncation cannot leave the barcode short:
                        // with 11 modules of 250.6, the last right edge would truncate to 2756 but
                        // becomes 2757.
                        if (j == n - 1)
                        {
                            right = (int)Math.Round(n * InnerModuleSize);
                        }

                        if (i == n - 1)
                        {
                            bottom = (int)Math.Round(n * eyu);
                        }

                        ezk(dc, x, y, right, bottom);
                    }

                    left += InnerModuleSize;
                }

                top += eyu;
            }
        }
    }
}
