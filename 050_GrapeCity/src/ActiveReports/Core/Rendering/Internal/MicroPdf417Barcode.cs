/*
 * Runs a barcode value through the base barcode pipeline into the bit-stream encoder, then sizes
 * and draws the encoder's module matrix row by row. The value is preprocessed, validated as GS1
 * and handed to the encoder as its composite component B. The encoder's text encoding is kept in
 * step with the base class in both the constructor and the Encoding setter, so a change made
 * before encoding reaches the encoder.
 */
using GrapeCity.ActiveReports.Extensibility.Rendering.Components.Barcode;
using System;
using System.Drawing;
using System.Text;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
	/// <summary>
	/// Micro pdf417 composite component barcode.
	/// </summary>
	internal class MicroPdf417Barcode : BarcodeBase
	{
		private readonly MicroPdf417Encoder encoder;

		/// <summary>
		/// Initializes a new instance of the <see cref="MicroPdf417Barcode"/> class.
		/// </summary>
		public MicroPdf417Barcode(int column)
		{
			encoder = new MicroPdf417Encoder();
			encoder.Column = column;
			encoder.Encoding = base.Encoding;
		}

		public override Encoding Encoding
		{
			get { return base.Encoding; }
			set
			{
				base.Encoding = value;
				encoder.Encoding = base.Encoding;
			}
		}

		public override bool HasFnc1Support
		{
			get { return true; }
		}

		protected override string PreprocessValue(string value)
		{
			if (!string.IsNullOrEmpty(value))
				return value.Replace("\r", "").Replace('\n', '\u2000');
			return value;
		}

		protected override void ValidateAndEncode()
		{
			// GS1 is required before the base validation runs. The processed value then goes to
			// the encoder, which builds the bit stream and the row count that sizing and drawing
			// read later.
			RequiresGs1 = true;
			base.ValidateAndEncode();
			encoder.CCB_Value = ProcessedValue;
			encoder.LinkageStatus = BarcodeEncoder.Linkage.Linkage920;
			encoder.GenerateBarcodeValue();
		}

		protected override void CalculateModuleSize()
		{
			throw new NotSupportedException();
		}

		protected override SizeF CalculateRealSize()
		{
			// Each row is two modules tall, so 11 rows give 22 modules.
			int heightInModules = encoder.Row * 2;
			effectiveModuleSize = InnerModuleSize;
			// The module size is scaled by DpiY/DpiX unless DpiX is -1, then raised to at least 1.
			// MinHeight only grows: a module of 2 with 11 rows gives 44, which replaces a
			// MinHeight of 30 but not one of 60.
			if (DpiX != -1)
				effectiveModuleSize = effectiveModuleSize * DpiY / DpiX;
			if (effectiveModuleSize < 1d)
				effectiveModuleSize = 1d;
			double height = effectiveModuleSize * heightInModules;
			if (MinHeight == -1d)
				MinHeight = height;
			if (MinHeight < height)
				MinHeight = height;
			return new SizeF(-1f, (int)MinHeight);
		}

		protected override void DrawBars(IDrawingDevice device)
		{
			double rowHeight = ScaleBarWidth(InnerModuleSize * 2d);
			double x = 0d;
			double y = 0d;
			bool[,] matrix = encoder.DrawBar();
			// Drawing starts one module in from the left, and each true cell becomes a bar one
			// module wide and two modules tall.
			for (int rowIndex = 0; rowIndex < encoder.Row; rowIndex++)
			{
				double left = x + ScaleBarWidth(InnerModuleSize);
				double columns = encoder.GetModuleColumnCount();
				for (int columnIndex = 0; columnIndex < columns; columnIndex++)
				{
					if (matrix[rowIndex, columnIndex])
						DrawBar(device, left, y, left + ScaleBarWidth(InnerModuleSize), y + rowHeight);
					left += ScaleBarWidth(InnerModuleSize);
				}
				y += rowHeight;
			}
		}
	}
}
