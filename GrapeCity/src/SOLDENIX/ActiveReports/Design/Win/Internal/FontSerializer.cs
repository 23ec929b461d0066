/*
 * Writes a Font to a binary stream as a fixed sequence of fields and rebuilds it from one; Load
 * must read exactly the order Save writes.
 */
using System.IO;
using System.Drawing;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	internal static class FontSerializer
	{
		#region Serialization helpers
		internal static void Save(BinaryWriter w, Font font)
		{
			w.Write( font.Name );
			w.Write( font.Bold );
			w.Write( font.GdiCharSet );
			w.Write( font.GdiVerticalFont );
			w.Write( font.Size );
			w.Write( font.Italic );
			w.Write( font.Underline );
			w.Write( font.Strikeout );
			w.Write( (int)font.Unit );
		}

		/// <summary>
		/// Rebuilds the style from four flags; for example, bold and underline both true give Bold
		/// | Underline. The unit is stored as its integer value and cast back.
		/// </summary>
		internal static Font Load(BinaryReader r)
		{
			string name = r.ReadString();
			bool bold = r.ReadBoolean();
			byte charset = r.ReadByte();
			bool vertical = r.ReadBoolean();
			float size = r.ReadSingle();
			bool italic = r.ReadBoolean();
			bool underline = r.ReadBoolean();
			bool strikeout = r.ReadBoolean();
			GraphicsUnit unit = (GraphicsUnit)r.ReadInt32();
			FontStyle style = FontStyle.Regular;
			if ( bold )
				style |= FontStyle.Bold;
			if ( italic )
				style |= FontStyle.Italic;
			if ( underline )
				style |= FontStyle.Underline;
			if ( strikeout )
				style |= FontStyle.Strikeout;

			return new Font( name, size, style, unit, charset, vertical );
		}
		#endregion
	}
}
