/*
 * Stores a pen thickness as a canvas item whose two-byte payload is written and read as a short,
 * identically for every file version.
 */
using System.IO;
using GrapeCity.ActiveReports.Core.Document;
using System.Globalization;
using System.ComponentModel;

namespace GrapeCity.ActiveReports.Document.Section
{
	public class PenWidth : CanvasItem
	{
		private short m_nPenThickness;

		private PenWidth() : base(CanvasType.PenWidth) {}
		public PenWidth(short penThickness) : base(CanvasType.PenWidth)
		{
			m_nPenThickness = penThickness;
		}

		public override CanvasItem Clone()
		{
			return new PenWidth(m_nPenThickness);
		}

		public override string ToString()
		{
			// InvariantCulture keeps the text the same across machine cultures.
			return  string.Format(CultureInfo.InvariantCulture, "PenWidth Thickness: {0}", this.m_nPenThickness);
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public static PenWidth CreateRead(BinaryReader reader, short fileVersion)
		{
			PenWidth ci = new PenWidth();
			ci.Read(reader, fileVersion);
			return ci;
		}

		internal override void Read(BinaryReader reader, short fileVersion)
		{
			// There is no version branch; the reader must sit just after the type code, as
			// CreateRead expects, or the thickness comes from the wrong bytes.
			m_nPenThickness = reader.ReadInt16();
		}

		internal override void Write(BinaryWriter writer, short fileVersion)
		{
			base.Write(writer, fileVersion);
			writer.Write(m_nPenThickness);
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public short PenThickness { get { return m_nPenThickness; } }
	}
}
