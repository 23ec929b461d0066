/*
 * Shared base for barcode symbologies: it holds the input value, turns it into bytes, works out
 * the module size and overall size, and draws rectangles and polygons shifted by the render
 * location. A value set through Value is preprocessed and byte-encoded at once, while BinaryValue
 * supplies bytes directly, and either setter clears the converted flag. ConvertCode validates and
 * encodes once per value, and both CalculateSize and Render call it. CalculateSize fills
 * m_RealSize, which Render copies into m_DrawSize before DrawBars, so size should be calculated
 * before rendering. Subclasses supply module size, real size and bar drawing, and call the
 * protected drawing helpers.
 */
using System;
using System.Text;
using System.Drawing;
using GrapeCity.ActiveReports.BarCodes;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components.Barcode;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
    internal abstract class BarcodeBase
    {
        public bool CheckDigit = true;
        public double InnerModuleSize = -1;

        private double _fixedModuleSize = -1;

        private bool _isAutoModuleSize = true;

        public double FixedMoudleSize
        {
            get { return _fixedModuleSize; }
            set { _fixedModuleSize = value; }
        }
        public bool IsAutoModuleSize
        {
            get { return _isAutoModuleSize; }
            set { _isAutoModuleSize = value; }
        }

        public double MinHeight = -1;
        public int DpiX = 96, DpiY = 96;
        public int BarAdjustX = 0, BarAdjustY = 0;
        public int BarRatio = 100;
        public SizeF ClipSize = new SizeF(-1, -1);
        public int FixLength = -1;
        public SizeF m_RealSize;
        public SizeF m_DrawSize;
        public SizeF m_AllSize;
        public GS1CompositeType GS1CompositeType;
        /// <summary>
        /// Subtracting this from a character in U+2000..U+200F gives one byte: U+2000 (8192)
        /// becomes 240 and U+200F becomes 255.
        /// </summary>
        internal const short SpecialCharConv = 7952;
        protected const float TWIPS_PER_INCH = 1440F;
        protected const char SpecialCharFrom = '\u2000';
        protected const char SpecialCharTo = '\u200f';
        private string _value;

        #region Encoding
        private static readonly Encoding DEFAULT_ENCODING = BarCodeOptionsBase.DEFAULT_ENCODING;
        private Encoding _encoding = DEFAULT_ENCODING;

        public virtual Encoding Encoding
        {
            get { return this._encoding ?? DEFAULT_ENCODING; }
            set { this._encoding = value ?? DEFAULT_ENCODING; }
        }

        public string Value
        {
            get
            {
                return this._value;
            }
            set
            {
                this._value = value;
                this._converted = false;
                // Preprocessing runs even for null, so ProcessedValue follows every assignment;
                // setting null leaves hasBinaryValue and binaryData as they were.
                this.ProcessedValue = this.PreprocessValue(this._value);
                if (this._value != null)
                {
                    this.hasBinaryValue = false;
                    // Setting text replaces any earlier BinaryValue, since the flag is cleared and
                    // the bytes are rebuilt from ProcessedValue.
                    this.binaryData = EncodeSpecialCharacters(this.ProcessedValue, this.Encoding);
                }
            }
        }
        #endregion


        protected bool RequiresGs1 { get; set; }
        internal string ProcessedValue { get; private set; }

        protected bool hasBinaryValue;
        protected byte[] binaryData;
        protected byte[] encodedBytes;
        protected double legacyScaleA;
        protected double effectiveModuleSize;
        public byte[] BinaryValue
        {
            get
            {
                return this.binaryData;
            }
            set
            {
                this.hasBinaryValue = true;
                this.binaryData = value;
                this._converted = false;
            }
        }

        private PointF _location;

        internal static byte[] EncodeSpecialCharacters(string a, Encoding encoding)
        {
            if (string.IsNullOrEmpty(a))
            {
                return new byte[0];
            }
            byte[] array = new byte[encoding.GetByteCount(a.ToCharArray())];
            int num2 = 0;
            int sourceIndex = 0;
            int i = 0;
            for (; i < a.Length; i++)
            {
                if (a[i] >= SpecialCharFrom && a[i] <= SpecialCharTo)
                {
                    if (i != num2)
                    {
                        byte[] bytes = encoding.GetBytes(a.Substring(num2, i - num2));
                        Array.Copy(bytes, 0, array, sourceIndex, bytes.Length);
                        sourceIndex += bytes.Length;
                    }
                    // The next ordinary run starts after the special character.
                    num2 = i + 1;
                    array[sourceIndex++] = (byte)(a[i] - SpecialCharConv);
                }
            }
            // Flushes the ordinary run after the last special character, or the whole string if
            // there was none.
            if (i != num2)
            {
                byte[] bytes = encoding.GetBytes(a.Substring(num2, i - num2));
                Array.Copy(bytes, 0, array, sourceIndex, bytes.Length);
                sourceIndex += bytes.Length;
            }
            byte[] array2 = new byte[sourceIndex];
            Array.Copy(array, 0, array2, 0, sourceIndex);
            return array2;
        }

        public virtual string Label { get { return _value; } }

        public virtual bool HasFnc1Support { get { return false; } }

        private bool _converted = false;
        /// <summary>
        /// Validation and encoding run once per value; later calls do nothing until Value or
        /// BinaryValue is set again.
        /// </summary>
        public void ConvertCode()
        {
            if (this._converted) return;
            ValidateAndEncode();
            this._converted = true;
        }

        public SizeF CalculateSize()
        {
            this.ConvertCode();
            if (this._isAutoModuleSize)
            {
                this.CalculateModuleSize();
            }
            else
            {
                // With a fixed size the stored value is used as is, without subclass calculation.
                this.InnerModuleSize = this.FixedMoudleSize;
            }
            this.m_AllSize = this.m_RealSize = this.CalculateRealSize();
            return this.m_AllSize;
        }
        public void Render(IDrawingDevice dc, PointF location)
        {
            this._location = location;
            // Takes the size from the last CalculateSize; if that never ran, m_RealSize is still
            // default.
            this.m_DrawSize = this.m_RealSize;
            ConvertCode();
            this.DrawBars(dc);
        }

        protected abstract void CalculateModuleSize();
        protected abstract SizeF CalculateRealSize();
        protected abstract void DrawBars(IDrawingDevice p0);

        protected virtual string PreprocessValue(string a)
        {
            return a;
        }

        /// <summary>
        /// Throws HaveNoValue when there is neither text nor binary input, and BadValue when the
        /// input encoded to no bytes. Any composite type other than None turns on RequiresGs1 for
        /// subclasses.
        /// </summary>
        protected virtual void ValidateAndEncode()
        {
            if (string.IsNullOrEmpty(_value) && !this.hasBinaryValue)
            {
                throw new BarCodeException(BarCodeException.ErrorCodes.HaveNoValue);
            }
            if (this.binaryData == null || this.binaryData.Length == 0)
            {
                throw new BarCodeException(BarCodeException.ErrorCodes.BadValue);
            }
            if (GS1CompositeType != GS1CompositeType.None)
            {
                RequiresGs1 = true;
            }
        }

        /// <summary>
        /// Returns a * b / 25400; for example a = 300 and b = 96 give about 1.13.
        /// </summary>
        protected double ScaleByDpi(int a, int b)
        {
            return (double)a * (double)b / 25400f;
        }

        protected virtual void AdjustModuleSize()
        {
            if (this.InnerModuleSize != -1)
            {
                // The current size is truncated to an integer before scaling, then clamped to at
                // least 1; for example 100 at 96 DPI scales to 0.378 and becomes 1.
                this.InnerModuleSize = this.ScaleByDpi((int)this.InnerModuleSize, this.DpiX);
                if (this.InnerModuleSize < 1)
                {
                    this.InnerModuleSize = 1;
                }
            }
        }
        #region Create Rectangle and Circle for Renderer

        /// <summary>
        /// Applies BarRatio as a percentage: with BarRatio 50, a width of 3 becomes 1.5. A zero
        /// width returns 1 so a bar never disappears.
        /// </summary>
        protected double ScaleBarWidth(double a)
        {
            if (a == 0.0)
            {
                return 1.0;
            }
            return (double)this.BarRatio * a / 100.0;
        }

        /// <summary>
        /// Clips a bar that covers module positions c through c+d-1 to the window from e to b-f-1.
        /// A bar wholly outside is skipped. Otherwise each end is pulled inward by InnerModuleSize
        /// for every module cut off on that side.
        /// </summary>
        protected void DrawClippedBar(IDrawingDevice dc, double nX1, double nY1, double nX2, double nY2, int b, int c, int d, int e, int f)
        {
            int num;
            int num2;

            if (!ClipBarRange(b, c, d, e, f, out num, out num2))
            {
                if (num != 0)
                {
                    nX1 += this.InnerModuleSize * (double)num;
                }
                if (num2 != 0)
                {
                    nX2 -= this.InnerModuleSize * (double)num2;
                }
                DrawBar(dc, nX1, nY1, nX2, nY2);
            }
        }

        protected void DrawBar(IDrawingDevice dc, double nX1, double nY1, double nX2, double nY2)
        {
            // Puts the edges in order so the width computed next is not negative.
            if (nX2 < nX1)
            {
                double num = nX1;
                nX1 = nX2;
                nX2 = num;
            }
            nX2 -= nX1;
            nY2 -= nY1;
            // With DpiX set to -1 nothing is drawn at all.
            if (this.DpiX != -1)
            {
                if (this.BarAdjustX != 0)
                {
                    // BarAdjustX and BarAdjustY are added in device units and may be negative, but
                    // the result is kept at least 1 so a bar stays visible.
                    nX2 += this.BarAdjustX;
                    if (nX2 < 1f)
                        nX2 = 1f;
                }
                if (this.BarAdjustY != 0)
                {
                    nY2 += this.BarAdjustY;
                    if (nY2 < 1f)
                        nY2 = 1;
                }
                FillTranslatedRectangle(dc, new RectangleF(Convert.ToSingle(nX1), Convert.ToSingle(nY1), Convert.ToSingle(nX2), Convert.ToSingle(nY2)));
                return;
            }
        }

        /// <summary>
        /// Copies the points shifted by the location saved in Render; the caller's array is left
        /// unchanged.
        /// </summary>
        protected void FillOffsetPolygon(IDrawingDevice dc, PointF[] pointFs)
        {
            PointF[] drawBarPointFs = new PointF[pointFs.Length];

            for (int i = 0; i < pointFs.Length; i++)
            {
                var pointF = pointFs[i];
                drawBarPointFs[i] = new PointF(pointF.X + this._location.X, pointF.Y + this._location.Y);
            }

            dc.FillPolygon(drawBarPointFs);
        }

        protected void DrawOffsetEllipse(IDrawingDevice dc, PointF point, float rx, float ry, float strokeWidth)
        {
            dc.DrawEllipse(new PointF(point.X + this._location.X, point.Y + this._location.Y), rx, ry, strokeWidth);
        }

        /// <summary>
        /// The visible window runs from d to a-e-1 and the bar from b to b+c-1. Returns true when
        /// they do not overlap. Otherwise f counts the bar positions left of the window and g those
        /// right of it. Example: a=20, e=2, d=3 gives window 3..17; a bar with b=1, c=4 spans 1..4,
        /// so f=2 and g=0.
        /// </summary>
        protected static bool ClipBarRange(int a, int b, int c, int d, int e, out int f, out int g)
        {
            f = (g = 0);
            int num = d;
            int num2 = a - e - 1;
            int num3 = b;
            int num4 = b + c - 1;
            if (num4 < num || num3 > num2)
            {
                return true;
            }
            if (num3 < num && num4 >= num)
            {
                f = num - num3;
            }
            if (num3 <= num2 && num4 > num2)
            {
                g = num4 - num2;
            }
            return false;
        }

        private void FillTranslatedRectangle(IDrawingDevice dc, RectangleF rect)
        {
            // Shifts only the position; the width and height are passed on unchanged.
            RectangleF translatedRect = new RectangleF(rect.X + this._location.X, rect.Y + this._location.Y, rect.Width, rect.Height);
            dc.FillRectangle(translatedRect);
        }
        #endregion Create Rectangle and Circle for Renderer
    }
}
