/*
 * Draws a GS1 composite component as a grid of modules produced by Gs1CompositeEncoder. The
 * value's line breaks become a special character that the base class encodes as one byte, and
 * ValidateAndEncode passes the processed text to the encoder. CalculateRealSize derives the height
 * from the encoder's row count, and DrawBars fills one rectangle for each set cell, row by row.
 */
using GrapeCity.ActiveReports.BarCodes;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components.Barcode;
using System;
using System.Drawing;
#pragma warning disable 1591
namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
    internal class CompositeBarcode : BarcodeBase
    {
        readonly Gs1CompositeEncoder _encoder;

        protected override string PreprocessValue(string a)
        {
            // CR is removed and LF becomes U+2000, which EncodeSpecialCharacters turns into byte
            // 240; null stays null.
            return a?.Replace("\r", "").Replace('\n', '\u2000');
        }

        protected override void ValidateAndEncode()
        {
            base.ValidateAndEncode();
            // The encoder receives the processed string, not the binaryData bytes built by the
            // base class.
            _encoder.CCA_Value = this.ProcessedValue;
            _encoder.CodeConv();
        }


        protected override void CalculateModuleSize()
        {
            // CalculateSize reaches this only when IsAutoModuleSize is true, so callers must turn
            // it off and set FixedMoudleSize.
            throw new NotSupportedException();
        }

        protected override SizeF CalculateRealSize()
        {
            // Each encoder row is two modules high.
            int num = this._encoder.Row * 2;
            this.effectiveModuleSize = this.InnerModuleSize;
            if (this.DpiX != -1)
            {
                this.effectiveModuleSize = this.effectiveModuleSize * (double)this.DpiY / (double)this.DpiX;
            }
            if (this.effectiveModuleSize < 1)
            {
                this.effectiveModuleSize = 1;
            }
            // Example: 5 rows, module 2 and equal DPI give 2 * 10 = 20. MinHeight only grows to
            // this value; a larger preset height is kept. Width is returned as -1.
            double num2 = this.effectiveModuleSize * (double)num;
            if (this.MinHeight == -1)
            {
                this.MinHeight = num2;
            }
            if (this.MinHeight < num2)
            {
                this.MinHeight = num2;
            }
            return new SizeF(-1, (float)((int)this.MinHeight));
        }

        protected override void DrawBars(IDrawingDevice cs)
        {
            double num = 0, num2 = 0;
            // Row height is two scaled modules; DrawBars uses InnerModuleSize directly, not
            // effectiveModuleSize.
            double num3 = this.ScaleBarWidth(this.InnerModuleSize * 2);
            int row = this._encoder.Row;
            bool[,] array = this._encoder.DrawBar();

            for (int i = 0; i < this._encoder.Row; i++)
            {
                // Every row starts one module in from the left edge. Example: module 2 with
                // BarRatio 100 fills cell (i, j) from x = 2 + 2j to 4 + 2j and y = 4i to 4i + 4.
                double num4 = num + this.ScaleBarWidth(this.InnerModuleSize);
                int elementCount = this._encoder.GetElementCount();
                for (int j = 0; j < elementCount; j++)
                {
                    if (array[i, j])
                    {
                        this.DrawBar(cs, num4, num2, num4 + this.ScaleBarWidth(this.InnerModuleSize), num2 + num3);
                    }
                    num4 += this.ScaleBarWidth(this.InnerModuleSize);
                }
                // Row advance equals the bar height.
                num2 += num3;
            }
        }

        public CompositeBarcode(int column)
        {
            _encoder = new Gs1CompositeEncoder();
            _encoder.Column = column;
            // Sets the encoder's encoding at construction so it matches the base class before any
            // value is set.
            _encoder.Encoding = base.Encoding;
        }
        public override System.Text.Encoding Encoding
        {
            get { return base.Encoding; }
            // The base setter replaces null with the default, so the encoder is given the
            // normalized encoding.
            set { base.Encoding = value; _encoder.Encoding = base.Encoding; }
        }

        public override bool HasFnc1Support
        {
            get { return true; }
        }
    }
}
