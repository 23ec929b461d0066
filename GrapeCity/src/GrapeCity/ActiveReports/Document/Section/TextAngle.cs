/*
 * Stores a text rotation angle as a canvas item. Versions below 3 keep a reserved short and the
 * angle with its sign flipped, while later versions store the angle as it is.
 */
using System.IO;
using GrapeCity.ActiveReports.Core.Document;
using System.Globalization;
using System.ComponentModel;

namespace GrapeCity.ActiveReports.Document.Section
{
	public class TextAngle : CanvasItem
	{
		private int m_nTextAngle;

		private TextAngle() : base(CanvasType.TextAngle) {}
		internal TextAngle(int textAngle) : base(CanvasType.TextAngle)
		{
			m_nTextAngle = textAngle;
		}

		public override CanvasItem Clone()
		{
			return new TextAngle(m_nTextAngle);
		}

		public override string ToString()
		{
			return  string.Format(CultureInfo.InvariantCulture, "TextAngle TextAngle: {0}", m_nTextAngle);
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public static TextAngle CreateRead(BinaryReader reader, short fileVersion)
		{
			TextAngle ci = new TextAngle();
			ci.Read(reader, fileVersion);
			return ci;
		}

		internal override void Read(BinaryReader reader, short fileVersion)
		{
			if (fileVersion < 3)
			{
				reader.ReadInt16();

				// The stored value is negated, so a stored -45 reads as 45, and Write reverses the
				// sign, which keeps a round trip exact.
				m_nTextAngle = -reader.ReadInt32();
			}
			else
			{
				m_nTextAngle = reader.ReadInt32();
			}
		}

		internal override void Write(BinaryWriter writer, short fileVersion)
		{
			base.Write(writer, fileVersion);
			if (fileVersion < 3)
			{
				short reserved = 0;
				writer.Write(reserved);

				// The sign is negated to match the old convention that Read undoes.
				writer.Write(- m_nTextAngle);
			}
			else
			{
				writer.Write(m_nTextAngle);
			}
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public int Angle {  get { return m_nTextAngle; } }
	}
}
