using System.IO;
using GrapeCity.Documents.Metafile.Tools;

namespace GrapeCity.ActiveReports.Core.Document.Drawing.Emf.Records
{
	/// <summary>
	/// The EMF LogPenEx object of an extended create-pen record: style, width, brush style, COLORREF colour, hatch
	/// and the user style entries.
	/// </summary>
	internal sealed class ExtLogPen
	{
		public Win32PenStyles Style { get; private set; }
		public float Width { get; private set; }
		public int BrushStyle { get; private set; }
		public int Color { get; private set; }
		public int BrushHatch { get; private set; }
		public int[] StyleEntries { get; private set; }

		/// <summary>
		/// Reads the object from the <paramref name="size"/> bytes left in the record; style entries past them are not read.
		/// </summary>
		public static ExtLogPen Read(BinaryReader reader, int size)
		{
			var pen = new ExtLogPen
			{
				Style = (Win32PenStyles)reader.ReadUInt32(),
				Width = reader.ReadUInt32(),
				BrushStyle = reader.ReadInt32(),
				Color = reader.ReadInt32(),
				BrushHatch = reader.ReadInt32()
			};
			int count = reader.ReadInt32();
			int room = (size - 24) / 4;
			if (count > room)
				count = room < 0 ? 0 : room;
			pen.StyleEntries = new int[count];
			for (int i = 0; i < count; i++)
				pen.StyleEntries[i] = reader.ReadInt32();
			return pen;
		}
	}
}
