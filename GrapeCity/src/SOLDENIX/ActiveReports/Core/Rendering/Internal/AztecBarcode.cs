/*
 * Draws text as an Aztec symbol. ValidateInput encodes Value with the ZXing Aztec writer into a
 * square module matrix, and the sizing and drawing overrides then read that matrix, so
 * ValidateInput must run before them. Each module has a minimum width and can grow to fill the
 * clip width. Its height is adjusted when the horizontal and vertical DPI differ.
 */
using System.Collections.Generic;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components.Barcode;
using ZXing;
using ZXing.Aztec;
using ZXing.Common;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
    internal class AztecBarcode : BarcodeBase
    {
        /// <summary>
        /// This is the smallest module width before any DPI scaling or clip widening is applied.
        /// </summary>
        private const double MinModuleSize = 250;
        /// <summary>
        /// Both values go to the encoder as hints. ErrorCorrection is the percentage of
        /// error-correction words, and a Layers value of 0 lets ZXing pick the minimum layer count.
        /// </summary>
        public int? ErrorCorrection = 25;
        public int? Layers = 0;

        /// <summary>
        /// This is the encoded symbol. It stays null until ValidateInput runs.
        /// </summary>
        private BitMatrix matrix;

        /// <summary>
        /// The module width is widened so that the symbol's modules span the clip width. For
        /// example, dim 15 and a clip width of 7500 give 500 per module, unless the floor value is
        /// larger.
        /// </summary>
        protected override void CalculateAutoModuleSize()
        {
            double dim = matrix.Dimension;
            InnerModuleSize = System.Math.Max(InnerModuleSize, MinModuleSize);

            if (DpiX != -1) ApplyDpiScaling();

            if (ClipSize.Width > 0)
                InnerModuleSize = System.Math.Max(ClipSize.Width / dim, InnerModuleSize);
        }

        protected override System.Drawing.SizeF MeasureContentSize()
        {
            double dim = matrix.Dimension;

            // The vertical module size is the horizontal size times DpiY/DpiX, clamped to at least
            // 1, so that modules stay square on devices with unequal DPI.
            scaledModuleSize = InnerModuleSize;
            if (DpiX != -1)
                scaledModuleSize = scaledModuleSize * DpiY / DpiX;

            if (scaledModuleSize < 1)
                scaledModuleSize = 1;

            barcodeWidth = System.Math.Round(dim * InnerModuleSize);
            return new System.Drawing.SizeF((float) barcodeWidth, (float) System.Math.Round(dim * scaledModuleSize));
        }

        protected override void ValidateInput()
        {
            base.ValidateInput();

            // A width and height of 0 are passed so that the matrix keeps one cell per module
            // instead of being scaled.
            matrix = new AztecWriter().encode(Value, BarcodeFormat.AZTEC, 0, 0, new Dictionary<EncodeHintType, object>
            {
                { EncodeHintType.AZTEC_LAYERS, Layers },
                { EncodeHintType.ERROR_CORRECTION, ErrorCorrection },
                { EncodeHintType.CHARACTER_SET, Encoding.BodyName }
            });
        }

        /// <summary>
        /// The matrix is walked row by row: i is the row and j is the column passed as the x index.
        /// Coordinates are truncated to int.
        /// </summary>
        protected override void DrawContent(IDrawingDevice device)
        {
            int dim = matrix.Dimension;
            double l = 0;
            for (int i = 0; i < dim; i++)
            {
                double c = 0;
                for (int j = 0; j < dim; c += InnerModuleSize, j++)
                {
                    if (!matrix[j, i]) continue;
                    int x  = (int) c;
                    int y  = (int) l;
                    int x2 = (int) (c + InnerModuleSize);
                    int y2 = (int) (l + scaledModuleSize);

                    // The last column and last row are stretched to the rounded total size so that
                    // truncation leaves no gap at the right or bottom edge.
                    if (j == dim - 1)
                        x2 = (int) System.Math.Round(dim * InnerModuleSize);
                    if (i == dim - 1)
                        y2 = (int) System.Math.Round(dim * scaledModuleSize);

                    DrawBar(device, x, y, x2, y2);
                }
                l += scaledModuleSize;
            }
        }
    }
}
