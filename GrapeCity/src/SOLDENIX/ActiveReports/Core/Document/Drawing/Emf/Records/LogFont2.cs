using System;
using System.IO;
using System.Text;
using GrapeCity.Documents.Text;

namespace GrapeCity.ActiveReports.Core.Document.Drawing.Emf.Records
{
	/// <summary>
	/// The EMF LogFont object of a create-font record: height, width, escapement, orientation, weight, italic,
	/// underline, strike-out, character set, precisions, quality, pitch and family, and a 32-character face name.
	/// </summary>
	internal sealed class LogFont2
	{
		public int Height { get; private set; }
		public int Width { get; private set; }
		public int Escapement { get; private set; }
		public int Orientation { get; private set; }
		public int Weight { get; private set; }
		public bool Italic { get; private set; }
		public bool Underline { get; private set; }
		public bool StrikeOut { get; private set; }
		public byte CharSet { get; private set; }
		public string FaceName { get; private set; }

		public static LogFont2 Read(BinaryReader reader)
		{
			var font = new LogFont2
			{
				Height = reader.ReadInt32(),
				Width = reader.ReadInt32(),
				Escapement = reader.ReadInt32(),
				Orientation = reader.ReadInt32(),
				Weight = reader.ReadInt32(),
				Italic = reader.ReadByte() != 0,
				Underline = reader.ReadByte() != 0,
				StrikeOut = reader.ReadByte() != 0,
				CharSet = reader.ReadByte()
			};
			reader.ReadBytes(4); // out precision, clip precision, quality, pitch and family
			var name = Encoding.Unicode.GetString(reader.ReadBytes(64));
			int end = name.IndexOf('\0');
			font.FaceName = end < 0 ? name : name.Substring(0, end);
			return font;
		}

		/// <summary>
		/// The font the handle table keeps for a select-object record: the face name (a leading '@' marks vertical
		/// text), the height in logical units, bold from weight 600, italic, underline and strike-out.
		/// </summary>
		public object ToFont(bool isWordPad)
		{
			var style = FontStyle.Regular;
			if (Weight >= 600)
				style |= FontStyle.Bold;
			if (Italic)
				style |= FontStyle.Italic;
			var decorations = TextDecorations.None;
			if (Underline)
				decorations |= TextDecorations.Underline;
			if (StrikeOut)
				decorations |= TextDecorations.Strikethrough;
			bool vertical = FaceName.StartsWith("@", StringComparison.Ordinal);
			var name = vertical ? FaceName.Substring(1) : FaceName;
			return new FontDescriptor(name, Math.Abs(Height), style, decorations, vertical, Escapement);
		}
	}
}
