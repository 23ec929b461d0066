using GrapeCity.ActiveReports.BarCodes;
using GrapeCity.ActiveReports.Drawing;
using System;
using System.Drawing;
using System.Numerics;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
	internal abstract class BarcodeBase
	{
		protected abstract void CalculateAutoModuleSize();

		protected abstract SizeF MeasureContentSize();

		protected const char SpecialCharFrom = '\u2000';
		protected const char SpecialCharTo = '\u200F';
		internal const short SpecialCharConv = 7952;
		protected const float TWIPS_PER_INCH = 1440;
		private static readonly System.Text.Encoding DEFAULT_ENCODING = BarCodeOptionsBase.DEFAULT_ENCODING;

		/// <summary>
		/// Value of the code.
		/// </summary>
		private string codeValue;

		/// <summary>
		/// If Value is fill this flag is false, else this flag is true.
		/// </summary>
		protected bool hasBinaryValue;

		/// <summary>
		/// byte[] of Value.
		/// </summary>
		protected byte[] binaryData;

		protected byte[] altBinaryData;

		protected double barcodeWidth;

		protected double barcodeHeight;

		protected double scaledModuleSize;

		/// <summary>
		/// Distance of the horizontal adjustment number of pixels.
		/// </summary>
		public int BarAdjustX;

		/// <summary>
		/// Distance of the vertical adjustment the number of pixels.
		/// </summary>
		public int BarAdjustY;

		/// <summary>
		/// Size of actuall rendering in user coordinate. (twips)
		/// </summary>
		public SizeF m_RealSize;

		public SizeF m_DrawSize;

		/// <summary>
		/// Size of rendering interval in user coordinate. (Width is -1) (twips)
		/// </summary>
		public SizeF m_AllSize;

		private PointF renderOrigin;

		private bool isConverted;

		private bool requiresGs1Encoding;

		/// <summary>
		/// type of composite barcode. If not composite, then None
		/// </summary>
		public GS1CompositeType GS1CompositeType = GS1CompositeType.None;

		protected bool RequiresGs1Encoding
		{
			get
			{
				return this.requiresGs1Encoding;
			}
			set
			{
				this.requiresGs1Encoding = value;
			}
		}

		private string encodedValue;
		internal string EncodedValue
		{
			get
			{
				return this.encodedValue;
			}
			private set
			{
				this.encodedValue = value;
			}
		}

		public double FixedMoudleSize
		{
			get
			{
				return this.fixedModuleSize;
			}
			set
			{
				this.fixedModuleSize = value;
			}
		}

		public bool IsAutoModuleSize
		{
			get
			{
				return this.isAutoModuleSize;
			}
			set
			{
				this.isAutoModuleSize = value;
			}
		}

		private System.Text.Encoding encoding = DEFAULT_ENCODING;
		public virtual System.Text.Encoding Encoding
		{
			get
			{
				return this.encoding ?? DEFAULT_ENCODING;
			}
			set
			{
				this.encoding = value ?? DEFAULT_ENCODING;
			}
		}

		public bool CheckDigit = true;

		public double InnerModuleSize = -1;

		private double fixedModuleSize = -1;

		public string Value
		{
			get
			{
				return this.codeValue;
			}
			set
			{
				this.codeValue = value;

				this.isConverted = false;

				this.EncodedValue = NormalizeValue(this.codeValue);

				if (this.codeValue != null)
				{
					this.hasBinaryValue = false;
					// Setting a string value replaces any binary value. A null string leaves
					// binaryData and hasBinaryValue as they were.
					this.binaryData = EncodeWithSpecialChars(this.EncodedValue, this.Encoding);
				}
			}
		}

		public byte[] BinaryValue
		{
			get
			{
				return this.binaryData;
			}
			set
			{
				this.hasBinaryValue = true;
				// isConverted is reset, so the new bytes are validated and encoded again.
				this.binaryData = value;
				this.isConverted = false;
			}
		}

		/// <summary>
		/// Characters U+2000 to U+200F each become one raw byte (char minus 7952), so U+2000
		/// becomes 0x10. Runs between them go through the given encoding.
		/// </summary>
		internal static byte[] EncodeWithSpecialChars(string inputString, System.Text.Encoding encode)
		{
			if (string.IsNullOrEmpty(inputString))
			{
				return new byte[0];
			}

			//特殊文字、漢字等が混在した文字列から２バイトのbyte[]を作成する
			int i;
			int codeCount = 0;
			int startIndex = codeCount;
			int startSpecialIndex = startIndex;

			// Sized for the whole string in the encoding. The result is trimmed to the bytes
			// actually written at the end.
			byte[] buffer = new byte[encode.GetByteCount(inputString.ToCharArray())];

			for (i = startIndex; i < inputString.Length; i++)
			{
				if ('\u2000' <= inputString[i] && inputString[i] <= '\u200F')
				{
					if (i != startSpecialIndex)
					{
						byte[] binary = encode.GetBytes(inputString.Substring(startSpecialIndex, i - startSpecialIndex));

						System.Array.Copy((Array)binary, 0, (Array)buffer, codeCount, binary.Length);

						codeCount += binary.Length;
					}

					startSpecialIndex = i + 1;
					// startSpecialIndex moves past the special character so it is not also encoded
					// as text.
					buffer[codeCount++] = (byte)(inputString[i] - SpecialCharConv);
				}
			}

			// Flushes the plain-text run after the last special character, or the whole string if
			// there was none.
			if (i != startSpecialIndex)
			{
				byte[] binary = encode.GetBytes(inputString.Substring(startSpecialIndex, i - startSpecialIndex));

				System.Array.Copy((Array)binary, 0, (Array)buffer, codeCount, binary.Length);

				codeCount += binary.Length;
			}

			byte[] byte_array = new byte[codeCount];
			System.Array.Copy((Array)buffer, 0, (Array)byte_array, 0, codeCount);
			return byte_array;

		}

		protected BarcodeBase()
		{
		}

		protected virtual string NormalizeValue(string label)
		{
			return (label);
		}

		public virtual string Label
		{
			get
			{
				return this.codeValue;
			}
		}

		public virtual bool HasFnc1Support
		{
			get
			{
				return false;
			}
		}

		/// <summary>
		/// Converted barcodes.
		/// </summary>
		public void ConvertCode()
		{
			// Validation runs once per value; setting Value clears the flag.
			if (this.isConverted)
			{
				return;
			}
			this.ValidateInput();
			this.isConverted = true;
		}

		protected virtual void ValidateInput()
		{
			// An empty string is allowed when a binary value was set. Empty binary data is still
			// rejected below.
			if (string.IsNullOrEmpty(this.codeValue) && this.hasBinaryValue == false)
			{
				throw new BarCodeException(BarCodeException.ErrorCodes.HaveNoValue);
			}
			if (this.binaryData == null || this.binaryData.Length == 0)
			{
				throw new BarCodeException(BarCodeException.ErrorCodes.BadValue);
			}

			if (GS1CompositeType != GS1CompositeType.None)
			{
				this.RequiresGs1Encoding = true;
			}
		}

		public SizeF CalculateSize()
		{
			this.ConvertCode();

			// Either the subclass picks the module size, or the fixed size is copied in. A fixed
			// size of -1 carries through as -1.
			if (this.isAutoModuleSize)
			{
				this.CalculateAutoModuleSize();
			}
			else
			{
				// specified module size
				this.InnerModuleSize = this.FixedMoudleSize;
			}

			// Both sizes hold the same measurement; m_DrawSize takes a copy of it at render time.
			return this.m_AllSize = this.m_RealSize = this.MeasureContentSize();
		}

		/// <summary>
		/// Rendering.
		/// </summary>
		/// <param name="graph">Conversion device.</param>
		public void Render(GrapeCity.ActiveReports.Extensibility.Rendering.Components.Barcode.IDrawingDevice graph, PointF position)
		{
			// Every draw helper adds this origin, so content coordinates stay relative to the
			// barcode.
			this.renderOrigin = position;
			this.m_DrawSize = this.m_RealSize;
			this.ConvertCode();

			this.DrawContent(graph);
		}

		protected abstract void DrawContent(GrapeCity.ActiveReports.Extensibility.Rendering.Components.Barcode.IDrawingDevice graph);


		protected virtual void ApplyDpiScaling()
		{
			if (this.InnerModuleSize != -1)
			{
				// The module size is truncated to an int before conversion, and the result is
				// floored at 1.
				this.InnerModuleSize = this.ConvertUnits((int)this.InnerModuleSize, this.DpiX);

				if (this.InnerModuleSize < 1)
				{
					this.InnerModuleSize = 1;
				}
			}
		}

		private bool isAutoModuleSize = true;

		public double MinHeight = -1;

		/// <summary>
		/// Resolution (size of one inch print dot)
		/// </summary>
		public int DpiX = 96;

		/// <summary>
		/// Resolution (print dot number of vertical 1 inch)
		/// </summary>
		public int DpiY = 96;

		/// <summary>
		/// Bar ratio.(%)
		/// </summary>
		public int BarRatio = 100;

		/// <summary>
		/// Clip range of the maximum.
		///Bar width takes precedence when conflicting with the specified MinHeight.
		/// </summary>
		public SizeF ClipSize = new SizeF(-1, -1);	// specified overall size (twips)

		/// <summary>
		/// Number of characters of code.
		/// </summary>
		public int FixLength = -1;

		protected double ScaleByBarRatio(double barWidth)
		{
			// A zero width returns 1 instead of 0, so a bar never disappears.
			if (barWidth == 0)
			{	// special disposal of impossible with 0 purpose
				return 1;
			}
			return barWidth * this.BarRatio / 100;
		}

		protected double ConvertUnits(int src, int srcDpi)
		{
			// Converts thousandths of a millimetre to dots. For example, 254 at 96 dpi gives 0.96.
			return (double)src * srcDpi / 25400;
		}

		/// <summary>
		/// Square bar.
		/// </summary>
		/// <param name="graph">Conversion device.</param>
		/// <param name="left">Left end.</param>
		/// <param name="top">Upper end.</param>
		/// <param name="right">Right edge.</param>
		/// <param name="bottom">Lower limit.</param>
		protected void DrawTrimmedBar(GrapeCity.ActiveReports.Extensibility.Rendering.Components.Barcode.IDrawingDevice graph, double left, double top, double right, double bottom, int paperHeight, int yOffset, int itemHeight, int measure, int lastMeasure)
		{
			// Nothing is drawn when the item lies wholly outside the measured band. Otherwise the
			// edges are trimmed by one module for each row that falls outside the band.
			if (!TrimBarRange(paperHeight, yOffset, itemHeight, measure, lastMeasure, out int vAdjUpper, out int vAdjLower))
			{
				if (vAdjUpper != 0)
				{
					left += this.InnerModuleSize * vAdjUpper;	// Page exceeds the ** are scrolled one module.
				}

				if (vAdjLower != 0)
				{
					right -= this.InnerModuleSize * vAdjLower;
				}

				this.DrawBar(graph, left, top, right, bottom);  // If you are within two pages, normal processing.
			}

		}

		/// <summary>
		/// Square bar.
		/// </summary>
		/// <param name="graph">Conversion device.</param>
		/// <param name="left">Left end.</param>
		/// <param name="top">Upper end.</param>
		/// <param name="right">Right edge.</param>
		/// <param name="bottom">Lower limit.</param>
		protected void DrawBar(GrapeCity.ActiveReports.Extensibility.Rendering.Components.Barcode.IDrawingDevice graph, double left, double top, double right, double bottom)
		{
			// Swapped edges are reordered, so callers may pass the left and right edges in either
			// order.
			if (right < left)
			{
				double tmp = left;
				left = right;
				right = tmp;
			}

			// Edges become a width and a height here, so the adjustments below act on sizes.
			right -= left;
			bottom -= top;

			int adjX = this.BarAdjustX;
			int adjY = this.BarAdjustY;

			// With DpiX set to -1, no bar is drawn at all.
			if (this.DpiX != -1)
			{	// adjustment. (If Dpi, because sometimes the specified does not execute.)
				if (adjX != 0)
				{	// + or - size of 1-dot line width.
					right += adjX;
					// A negative adjustment can never shrink a bar below one unit.
					if (right < 1)
					{
						right = 1;
					}
				}
				if (adjY != 0)
				{	// + or - height 1-dot line width.
					bottom += adjY;
					if (bottom < 1)
					{
						bottom = 1;
					}
				}
				this.FillTranslatedRectangle(graph, new RectangleF((float)left, (float)top, (float)right, (float)bottom));

				return;
			}
		}

		protected void FillPolygonShape(GrapeCity.ActiveReports.Extensibility.Rendering.Components.Barcode.IDrawingDevice device, PointF[] points)
		{
			PointF[] translatedPoints = new PointF[points.Length];
			for (int i = 0; i < points.Length; i++)
			{
				PointF point = points[i];
				translatedPoints[i] = new PointF(
					point.X + this.renderOrigin.X,
					point.Y + this.renderOrigin.Y);
			}
			device.FillPolygon(translatedPoints);
		}

		protected void DrawDot(GrapeCity.ActiveReports.Extensibility.Rendering.Components.Barcode.IDrawingDevice device, PointF center, float width, float height, float penWidth)
		{
			device.DrawEllipse(
				new PointF(
					center.X + this.renderOrigin.X,
					center.Y + this.renderOrigin.Y),
				width,
				height,
				penWidth);
		}

		protected static bool TrimBarRange(int paperHeight, int yOffset, int itemHeight, int measure, int lastMeasure, out int topRate, out int bottomRate)
		{
			topRate = bottomRate = 0;

			int measureArea = measure;
			// The last usable row is inclusive, hence the -1. For example, paperHeight 100 with
			// lastMeasure 10 gives row 89.
			int lastArea = paperHeight - lastMeasure - 1;

			int itemTop = yOffset;
			int itemBottom = yOffset + itemHeight - 1;

			// If it is out measure, ignore the
			if (itemBottom < measureArea || itemTop > lastArea)
			{
				return true;
			}

			// Page exceeds upper scope
			if (itemTop < measureArea && itemBottom >= measureArea)
			{
				topRate = measureArea - itemTop;
			}

			// Page exceeds the lower scope
			if (itemTop <= lastArea && itemBottom > lastArea)
			{
				bottomRate = itemBottom - lastArea;
			}

			return false;
		}

		private void FillTranslatedRectangle(GrapeCity.ActiveReports.Extensibility.Rendering.Components.Barcode.IDrawingDevice graph, RectangleF rectangle)
		{
			RectangleF r = new RectangleF(
				 rectangle.X + this.renderOrigin.X,
				 rectangle.Y + this.renderOrigin.Y,
				 rectangle.Width,
				 rectangle.Height);
			graph.FillRectangle(r);
		}

	}



	internal class CompositeBarcode : BarcodeBase
	{
		private readonly Gs1CompositeEncoder encoder;

		public CompositeBarcode(int col)
		{
			this.encoder = new Gs1CompositeEncoder();
			this.encoder.Column = col;
			// Copied at construction. Later changes reach the encoder through the Encoding
			// override.
			this.encoder.Encoding = this.Encoding;
		}

		public override System.Text.Encoding Encoding
		{
			get
			{
				return base.Encoding;
			}
			set
			{
				base.Encoding = value;

				this.encoder.Encoding = this.Encoding;
			}
		}

		public override bool HasFnc1Support
		{
			get
			{
				return true;
			}
		}

		protected override string NormalizeValue(string label)
		{
			if (!string.IsNullOrEmpty(label))
			{
				// Carriage returns are dropped and line feeds become U+2000, which is later
				// written as byte 0x10.
				return label.Replace("\r", "").Replace('\n', '\u2000');
			}

			return label;
		}

		protected override void ValidateInput()
		{
			base.ValidateInput();
			// The normalised value goes to the encoder only after the base checks pass.
			this.encoder.CCA_Value = this.EncodedValue;
			this.encoder.CodeConv();
		}

		protected override void CalculateAutoModuleSize()
		{
			// Only a fixed module size is supported; CalculateSize throws while IsAutoModuleSize
			// is true.
			throw new NotSupportedException();
		}

		protected override SizeF MeasureContentSize()
		{
			// Number of bar codes
			int barRow = this.encoder.Row * 2;

			// Get the width of the bar's second module size
			this.scaledModuleSize = this.InnerModuleSize;

			// Modify the module size for Screen DPI, since user coordinates are in Inches
			if (DpiX != -1)
			{
				// Rescaled by DpiY/DpiX. For example, 3 at 96/96 stays 3.
				this.scaledModuleSize = this.scaledModuleSize * DpiY / DpiX;
			}

			if (this.scaledModuleSize < 1)
			{
				this.scaledModuleSize = 1;
			}

			// Calculate Barcode height, by multiplying the bar's second module
			// size by the number of bar codes
			double barcodeHeight = this.scaledModuleSize * barRow;

			// If the minimum height has not been modified, allow it to equal the
			// calculated barcodeHeight
			if (this.MinHeight == -1)
			{
				// MinHeight is written back, so a later measurement starts from this value instead
				// of -1.
				this.MinHeight = barcodeHeight;
			}

			// If the minimum height is greater than the current barcode height,
			// expand the barcode height to equal the current length
			if (this.MinHeight < barcodeHeight)
			{
				this.MinHeight = barcodeHeight;
			}

			// Final step, return the Size calculated.
			return new SizeF(-1, (int)this.MinHeight);
		}

		protected override void DrawContent(GrapeCity.ActiveReports.Extensibility.Rendering.Components.Barcode.IDrawingDevice graph)
		{
			double y = 0;
			double x = 0;

			// Create the bars, based on InnerModuleSize
			double barHeight = this.ScaleByBarRatio(this.InnerModuleSize * 2);
			// Must run before GetElementCount and Row are read during drawing.
			bool[,] ba = this.encoder.DrawBar();   // have to call drawBar to make the barcode

			// Loop through the rows, rendering a code line for each row
			for (int r = 0; r < this.encoder.Row; r++)
			{
				// create starting X (left margin)
				double pos = x + this.ScaleByBarRatio(this.InnerModuleSize);

				// Loop through the characters in this row, and write the appropriate bar/space
				int len = this.encoder.GetElementCount();
				for (int i = 0; i < len; i++)
				{

					// true == black
					if (ba[r, i])
					{
						this.DrawBar(graph, pos, y, pos + this.ScaleByBarRatio(this.InnerModuleSize), y + barHeight);
					}
					pos += this.ScaleByBarRatio(this.InnerModuleSize);
				}
				// The row step equals the drawn bar height.
				y += barHeight;
			}
		}
	}
}
