/*
 * Stores a pen style as a canvas item whose payload is one 16-bit value holding the PenStyles
 * enum, the same for every file version.
 */
using System.IO;
using GrapeCity.ActiveReports.Core.Document;
using System.ComponentModel;

namespace GrapeCity.ActiveReports.Document.Section
{
	public class PenStyle : CanvasItem
	{
		private PenStyles m_psStyle;

		private PenStyle() : base(CanvasType.PenStyle) {}
		public PenStyle(PenStyles psStyle) : base(CanvasType.PenStyle)
		{
			m_psStyle = psStyle;
		}

		public override CanvasItem Clone()
		{
			return new PenStyle(m_psStyle);
		}

		public override string ToString()
		{
			return  string.Format("PenStyle Style:{0}", m_psStyle);
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public static PenStyle CreateRead(BinaryReader reader, short fileVersion)
		{
			PenStyle ci = new PenStyle();
			ci.Read(reader, fileVersion);
			return ci;
		}

		internal override void Read(BinaryReader reader, short fileVersion)
		{
			// Only the low byte of the short is kept, so a stored 0x0102 reads as style 2.
			m_psStyle = (PenStyles) ((byte) reader.ReadInt16());
		}

		internal override void Write(BinaryWriter writer, short fileVersion)
		{
			base.Write(writer, fileVersion);
			// The enum is narrowed to a byte before it is widened to a short, so values above 255
			// lose their high bits, mirroring Read.
			writer.Write((short) ((byte) m_psStyle));
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public PenStyles Style { get { return m_psStyle; } }
	}
}
