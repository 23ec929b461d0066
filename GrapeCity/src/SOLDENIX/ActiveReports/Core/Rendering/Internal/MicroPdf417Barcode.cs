/*
 * Lays out and draws a MicroPDF417 symbol. ValidateInput copies the settings onto a
 * MicroPdf417Encoder, CalculateAutoModuleSize fits the module width to the clip width,
 * MeasureContentSize works out the pixel size and row height, and DrawContent paints the encoder's
 * module grid. rowHeight and scaledModuleSize are set while measuring and read while drawing, so
 * measuring must come first.
 */
using GrapeCity.ActiveReports.Core.Rendering.Internal;
using GrapeCity.ActiveReports.BarCodes;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components.Barcode;
using System;
using System.Drawing;
using System.Text;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
    internal class MicroPdf417Barcode : BarcodeBase
    {
        private MicroPdf417Encoder encoder;

        private double rowHeight;

        public MicroPDF417SymbolVersion SymbolVersion;

        public MicroPDF417SymbolCompactionMode CompactionMode;

        public int SegmentIndex;

        public int SegmentCount;

        public int FileID;

        public string OptionInformation = string.Empty;

        public MicroPdf417Encoder.Linkage LinkageStatus;

        public MicroPdf417Barcode()
        {
            encoder = new MicroPdf417Encoder();
            encoder.Encoding = Encoding;
        }

        /// <summary>
        /// Module columns per row, as DrawContent uses aomu, plus two for a one-module margin on
        /// each side.
        /// </summary>
        private double GetTotalColumns()
        {
            return encoder.aomu() + 2.0;
        }

        protected override void CalculateAutoModuleSize()
        {
            double width = GetTotalColumns();
            // 191 is the minimum module size; it may be DPI-scaled before the comparison below.
            InnerModuleSize = 191.0;
            if (DpiX != -1)
            {
                ApplyDpiScaling();
            }

            double moduleSize;

            double clipWidth = ClipSize.Width;
            if (clipWidth < 0.0)
            {
                clipWidth = 0.0;
            }

            // With a clip width, the module is that width divided by the total columns, because
            // the *10 and /10 cancel. For example, 30000 over 100 columns gives 300, while 10000
            // gives 100 and is raised to the minimum. Without a clip (-1) the minimum is used, and
            // a negative width counts as 0.
            moduleSize = ((ClipSize.Width != -1f) ? (clipWidth * 10.0 / width / 10.0) : InnerModuleSize);
            if (moduleSize < InnerModuleSize)
            {
                moduleSize = InnerModuleSize;
            }

            InnerModuleSize = moduleSize;

        }

        protected override SizeF MeasureContentSize()
        {
            double height;
            double columns = GetTotalColumns();
            // The two margin columns are added back, so the total width equals the column count
            // times the module size.
            barcodeWidth = (columns - 2.0) * InnerModuleSize;
            double width = barcodeWidth + InnerModuleSize * 2.0;
            scaledModuleSize = InnerModuleSize;
            if (DpiX != -1)
            {
                // Scaled by DpiY/DpiX so that row heights follow the vertical resolution, with a
                // floor of 1.
                scaledModuleSize = scaledModuleSize * DpiY / DpiX;
            }

            if (scaledModuleSize < 1.0)
            {
                scaledModuleSize = 1.0;
            }

            rowHeight = ScaleByBarRatio(scaledModuleSize * 2.0);
            // Each row is two modules tall, plus two modules above and below; for example, 10 rows
            // at module size 191 give 10*382 + 764 = 4584, truncated to an int.
            height = (double)encoder.SymbolRow * scaledModuleSize * 2.0 + 4.0 * scaledModuleSize;
            return new SizeF((float)(int)width, (float)(int)height);
        }

        protected override void DrawContent(IDrawingDevice device)
        {
            _ = m_DrawSize.Height;
            double x = 0.0;
            // Starts two modules down for the top margin, and each row starts one module in for
            // the left margin.
            double y = scaledModuleSize * 2.0;
            bool[,] modules = encoder.DrawBar();
            for (int i = 0; i < encoder.SymbolRow; i++)
            {
                double currentX = x + ScaleByBarRatio(InnerModuleSize);
                int columnCount = encoder.aomu();
                for (int j = 0; j < columnCount; j++)
                {
                    if (modules[i, j])
                    {
                        DrawBar(device, currentX, y, currentX + ScaleByBarRatio(InnerModuleSize), y + rowHeight);
                    }

                    currentX += ScaleByBarRatio(InnerModuleSize);
                }

                y += rowHeight;
            }

        }

        protected override void ValidateInput()
        {
            base.ValidateInput();
            encoder.SegmentCount = SegmentCount;
            encoder.SegmentIndex = SegmentIndex;
            encoder.FileID = FileID;
            encoder.OptionInformation = OptionInformation;
            // Copied just before the encoder call, so each validation pushes the current settings;
            // linkage is set to None here.
            encoder.LinkageStatus = MicroPdf417Encoder.Linkage.None;
            encoder.SymbolVersion = SymbolVersion;
            encoder.CompactionMode = CompactionMode;
            encoder.Encoding = Encoding;
            encoder.Value = EncodedValue;
            encoder.__n131650c50f7f051204527ec2();
        }
        protected override string NormalizeValue(string value)
        {
            if (!string.IsNullOrEmpty(value))
            {
                // CR is removed and LF is replaced with U+2000.
                return value.Replace("\r", "").Replace('\n', '\u2000');
            }

            return value;
        }

        public override bool HasFnc1Support
        {
            get
            {
                return true;
            }
        }

        public override Encoding Encoding
        {
            get
            {
                return base.Encoding;
            }
            set
            {
                base.Encoding = value;
                // Keeps the encoder's encoding in step with the barcode's, as the constructor also
                // does.
                encoder.Encoding = base.Encoding;
            }
        }
    }
}
