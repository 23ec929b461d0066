using GrapeCity.Documents.Drawing;
using GrapeCity.Documents.Text;
using Color = System.Drawing.Color;

namespace GrapeCity.ActiveReports.Core.Document.Drawing.Emf.Records
{
	/// <summary>
	/// The EMF stock objects (the StockObject values without their high bit), as a select-object record names them.
	/// </summary>
	internal enum GdiStockObject
	{
		WhiteBrush = 0,
		LightGrayBrush = 1,
		GrayBrush = 2,
		DarkGrayBrush = 3,
		BlackBrush = 4,
		NullBrush = 5,
		WhitePen = 6,
		BlackPen = 7,
		NullPen = 8,
		OemFixedFont = 10,
		AnsiFixedFont = 11,
		AnsiVarFont = 12,
		SystemFont = 13,
		DeviceDefaultFont = 14,
		DefaultPalette = 15,
		SystemFixedFont = 16,
		DefaultGuiFont = 17,
		DcBrush = 18,
		DcPen = 19
	}

	/// <summary>The kind of object a stock object is.</summary>
	internal enum GdiObjectKind
	{
		None,
		Pen,
		Brush,
		Font,
		Palette
	}

	/// <summary>
	/// Makes the stock objects a select-object record names (written from its caller): the brushes and pens in
	/// their colours (the null ones transparent, the DC ones white and black), the fixed fonts as Courier New and
	/// the others as Arial at the context's default size.
	/// </summary>
	internal static class GdiObjects
	{
		private const float DefaultFontSize = 9f;

		public static object CreateStockObject(GdiStockObject stockObject, out GdiObjectKind kind)
		{
			switch (stockObject)
			{
				case GdiStockObject.WhiteBrush:
				case GdiStockObject.DcBrush:
					return Brush(Color.White, out kind);
				case GdiStockObject.LightGrayBrush:
					return Brush(Color.FromArgb(0xC0, 0xC0, 0xC0), out kind);
				case GdiStockObject.GrayBrush:
					return Brush(Color.FromArgb(0x80, 0x80, 0x80), out kind);
				case GdiStockObject.DarkGrayBrush:
					return Brush(Color.FromArgb(0x40, 0x40, 0x40), out kind);
				case GdiStockObject.BlackBrush:
					return Brush(Color.Black, out kind);
				case GdiStockObject.NullBrush:
					return Brush(Color.Transparent, out kind);
				case GdiStockObject.WhitePen:
					kind = GdiObjectKind.Pen;
					return new Pen(Color.White);
				case GdiStockObject.BlackPen:
				case GdiStockObject.DcPen:
					kind = GdiObjectKind.Pen;
					return new Pen(Color.Black);
				case GdiStockObject.NullPen:
					kind = GdiObjectKind.Pen;
					return new Pen(Color.Transparent);
				case GdiStockObject.OemFixedFont:
				case GdiStockObject.AnsiFixedFont:
				case GdiStockObject.SystemFixedFont:
					kind = GdiObjectKind.Font;
					return new FontDescriptor("Courier New", DefaultFontSize, FontStyle.Regular, TextDecorations.None, false, 0);
				case GdiStockObject.AnsiVarFont:
				case GdiStockObject.SystemFont:
				case GdiStockObject.DeviceDefaultFont:
				case GdiStockObject.DefaultGuiFont:
					kind = GdiObjectKind.Font;
					return new FontDescriptor("Arial", DefaultFontSize, FontStyle.Regular, TextDecorations.None, false, 0);
				case GdiStockObject.DefaultPalette:
					kind = GdiObjectKind.Palette;
					return null;
				default:
					kind = GdiObjectKind.None;
					return null;
			}
		}

		private static object Brush(Color color, out GdiObjectKind kind)
		{
			kind = GdiObjectKind.Brush;
			return new SolidBrush(color);
		}
	}
}
