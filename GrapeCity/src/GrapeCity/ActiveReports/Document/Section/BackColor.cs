/*
 * Holds a background color as a canvas item and converts it between two stored layouts. Versions
 * below 3 store a reserved short followed by red, green and blue packed into the low three bytes
 * of a 32-bit value. Later versions store the full ARGB integer.
 */
using System.IO;
using GrapeCity.ActiveReports.Core.Document;
using System.Drawing;
using System.ComponentModel;

namespace GrapeCity.ActiveReports.Document.Section
{
	public class BackColor : CanvasItem
	{
		private Color m_crBack;

		private BackColor() : base(CanvasType.BackColor) {}
		[EditorBrowsable(EditorBrowsableState.Never)]
		public BackColor(Color crBack) : base(CanvasType.BackColor)
		{
			m_crBack = crBack;
		}

		public override CanvasItem Clone()
		{
			return new BackColor(m_crBack);
		}

		public override string ToString()
		{
			return  string.Format("BackColor Color: {0}", Color.FromArgb(m_crBack.ToArgb()));
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public static BackColor CreateRead(BinaryReader reader, short fileVersion)
		{
			BackColor ci = new BackColor();
			ci.Read(reader, fileVersion);
			return ci;
		}

		internal override void Read(BinaryReader reader, short fileVersion)
		{
			if (fileVersion < 3)
			{
				reader.ReadInt16();

				uint color = reader.ReadUInt32();
				// Red comes from the low byte, green from the next and blue from the third; the
				// top byte is ignored and alpha becomes 255.
				m_crBack = Color.FromArgb((byte)color, (byte)((short)color >> 8), (byte)(color >> 16));
			}
			else
			{
				int value = reader.ReadInt32();
				m_crBack = Color.FromArgb(value);
			}
		}

		internal override void Write(BinaryWriter writer, short fileVersion)
		{
			base.Write(writer, fileVersion);
			if (fileVersion < 3)
			{
				short reserved = 0;
				writer.Write(reserved);

				// Alpha is dropped; for example R=0x10, G=0x20, B=0x30 packs to 0x302010.
				int color = m_crBack.R + (m_crBack.G << 8) + (m_crBack.B << 16);
				writer.Write(color);
			}
			else
			{
				writer.Write(m_crBack.ToArgb());
			}
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public Color Color { get { return m_crBack; } }
	}
}
