/*
 * Wraps a Gs1CompositeComponentEncoder as a barcode part with its own size and drawing.
 * ValidateInput passes the normalized GS1 value into the component and runs its encoding, so Row
 * and DrawBar are ready before MeasureContentSize and DrawContent read them. The Encoding setter
 * keeps both encoders on the same text encoding.
 */
using System.Drawing;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components.Barcode;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
	internal class Gs1CompositeLinearSegmentEncoder : BarcodeBase
	{
		private readonly Gs1CompositeComponentEncoder componentEncoder;

		public Gs1CompositeLinearSegmentEncoder(int column)
		{
			componentEncoder = new Gs1CompositeComponentEncoder();
			componentEncoder.Column = column;
			componentEncoder.Encoding = Encoding;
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
				componentEncoder.Encoding = base.Encoding;
			}
		}
		public override bool HasFnc1Support => true;

		protected override string NormalizeValue(string value)
		{
			if (!string.IsNullOrEmpty(value))
			{
				// Carriage returns are dropped and line feeds become the U+2000 separator that
				// CCB_Value accepts, so CRLF yields a single separator.
				return value.Replace("\r", "").Replace('\n', '\u2000');
			}
			return value;
		}

		protected override void ValidateInput()
		{
			RequiresGs1Encoding = true;
			base.ValidateInput();
			componentEncoder.CCB_Value = EncodedValue;
			componentEncoder.LinkageStatus = MicroPdf417Encoder.Linkage.L920;
			// The component must be fully encoded here, because measuring and drawing rely on its
			// row count and module grid.
			componentEncoder.__n131650c50f7f051204527ec2();
		}

		protected override void CalculateAutoModuleSize()
		{
			throw new System.NotSupportedException();
		}

		protected override SizeF MeasureContentSize()
		{
			// Each row is drawn two modules tall; for example, 8 rows at module size 1.0 need a
			// height of 16. The width is left as -1.
			int moduleRows = componentEncoder.Row * 2;
			scaledModuleSize = InnerModuleSize;
			if (DpiX != -1)
			{
				scaledModuleSize = scaledModuleSize * DpiY / DpiX;
			}
			if (scaledModuleSize < 1.0)
			{
				scaledModuleSize = 1.0;
			}
			double requiredHeight = scaledModuleSize * (double)moduleRows;
			if (MinHeight == -1.0)
			{
				MinHeight = requiredHeight;
			}
			if (MinHeight < requiredHeight)
			{
				MinHeight = requiredHeight;
			}
			return new SizeF(-1f, (float)(int)MinHeight);
		}

		protected override void DrawContent(IDrawingDevice device)
		{
			double barHeight = ScaleByBarRatio(InnerModuleSize * 2.0);
			double left = 0.0;
			double top = 0.0;
			bool[,] modules = componentEncoder.DrawBar();
			for (int row = 0; row < componentEncoder.Row; row++)
			{
				// Each row begins one module in from the left edge.
				double x = left + ScaleByBarRatio(InnerModuleSize);
				double columnCount = (double)componentEncoder.aomu();
				for (int column = 0; (double)column < columnCount; column++)
				{
					if (modules[row, column])
					{
						DrawBar(device, x, top, x + ScaleByBarRatio(InnerModuleSize), top + barHeight);
					}
					x += ScaleByBarRatio(InnerModuleSize);
				}
				top += barHeight;
			}
		}
	}
}
