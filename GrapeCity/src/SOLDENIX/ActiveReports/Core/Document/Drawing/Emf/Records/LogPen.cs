using System.IO;
using GrapeCity.Documents.Drawing;
using GrapeCity.Documents.Metafile.Tools;

namespace GrapeCity.ActiveReports.Core.Document.Drawing.Emf.Records
{
	/// <summary>
	/// The EMF LogPen object of a create-pen record: style, width (x; y is unused) and COLORREF colour.
	/// </summary>
	internal struct LogPen
	{
		public Win32PenStyles Style;
		public int WidthX;
		public int WidthY;
		public int Color;

		public static LogPen Read(BinaryReader reader)
		{
			LogPen pen;
			pen.Style = (Win32PenStyles)reader.ReadUInt32();
			pen.WidthX = reader.ReadInt32();
			pen.WidthY = reader.ReadInt32();
			pen.Color = reader.ReadInt32();
			return pen;
		}

		public Pen CreateNetPen()
		{
			return new Pen(ColorConverter.FromWin32(Color), WidthX);
		}
	}
}
