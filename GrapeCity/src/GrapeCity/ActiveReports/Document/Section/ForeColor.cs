/*
 * Holds a foreground color canvas item with two stored layouts chosen by file version. Below
 * version 3 it is a reserved short followed by a 32-bit value that packs red, green and blue into
 * its low three bytes. From version 3 on it is the full ARGB integer.
 */
using System.IO;
using GrapeCity.ActiveReports.Core.Document;
using System.Drawing;
using System.ComponentModel;

namespace GrapeCity.ActiveReports.Document.Section
{
	public class ForeColor : CanvasItem
	{
		private Color m_crFore;

		private ForeColor() : base(CanvasType.ForeColor) {}
		public ForeColor(Color crFore) : base(CanvasType.ForeColor)
		{
			m_crFore = crFore;
		}

		public override CanvasItem Clone()
		{
			return new ForeColor(m_crFore);
		}

		public override string ToString()
		{
			return  string.Format("ForeColor Color: {0}", Color.FromArgb(m_crFore.ToArgb()));
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public static ForeColor CreateRead(BinaryReader reader, short fileVersion)
		{
			ForeColor ci = new ForeColor();
			ci.Read(reader, fileVersion);
			return ci;
		}

		internal override void Read(BinaryReader reader, short fileVersion)
		{
			if (fileVersion < 3)
			{
				reader.ReadInt16();

				uint color = reader.ReadUInt32();
				// Red is unpacked from bits 0–7, green from bits 8–15 and blue from bits 16–23;
				// alpha becomes 255 and the top byte is ignored.
				m_crFore = Color.FromArgb((byte)color, (byte)(color >> 8), (byte)(color >> 16));
			}
			else
			{
				int value = reader.ReadInt32();
				m_crFore = Color.FromArgb(value);
			}
		}

		internal override void Write(BinaryWriter writer, short fileVersion)
		{
			base.Write(writer, fileVersion);
			if (fileVersion < 3)
			{
				short reserved = 0;
				writer.Write(reserved);

				// Alpha is lost in the old layout; for example R=255, G=0, B=128 packs to
				// 0x8000FF.
				int color = m_crFore.R + (m_crFore.G << 8) + (m_crFore.B << 16);
				writer.Write(color);
			}
			else
			{
				writer.Write(m_crFore.ToArgb());
			}
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public Color Color { get { return m_crFore; } }
	}
}
