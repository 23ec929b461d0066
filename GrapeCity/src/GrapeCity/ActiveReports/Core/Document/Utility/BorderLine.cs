using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Text;
using GrapeCity.ActiveReports.Document.Drawing.Drawing2D;

namespace GrapeCity.ActiveReports.Core.Document.Utility
{
	/// <summary>
	/// Border line
	/// </summary>
	public sealed class BorderLine
	{
		/// <summary>
		/// Start Point
		/// </summary>
		PointF ptStart = PointF.Empty;
		/// <summary>
		/// End Point
		/// </summary>
		PointF ptEnd = PointF.Empty;
		/// <summary>
		/// Line Thickness
		/// </summary>
		float thickness = 1.0F;
		/// <summary>
		/// Line Color
		/// </summary>
		Color color = Color.Black;
		/// <summary>
		/// Dash Style
		/// </summary>
		DashStyle style;

		/// <summary>
		/// default constructor
		/// </summary>
		public BorderLine()
		{
		}

		/// <summary>
		/// constructor
		/// </summary>
		/// <param name="style">Dash Style</param>
		/// <param name="thickness">Line Thickness</param>
		/// <param name="color">Line Color</param>
		/// <param name="ptStart">Start Point</param>
		/// <param name="ptEnd">End Point</param>
		public BorderLine(DashStyle style, float thickness, Color color, PointF ptStart, PointF ptEnd)
		{
			this.ptStart = ptStart;
			this.ptEnd = ptEnd;
			this.thickness = thickness;
			this.color = color;
			this.style = style;
		}

		/// <summary>
		/// Start Point
		/// </summary>
		public PointF StartPoint
		{
			get { return ptStart; }
			set { ptStart = value; }
		}

		/// <summary>
		/// End Point
		/// </summary>
		public PointF EndPoint
		{
			get { return ptEnd; }
			set { ptEnd = value; }
		}

		/// <summary>
		/// Line Thickness
		/// </summary>
		[DefaultValue(1)]
		public float Thickness
		{
			get { return thickness; }
			set { thickness = value; }
		}

		/// <summary>
		/// Line Color
		/// </summary>
		[DefaultValue(typeof(Color), "Black")]
		public Color Color
		{
			get { return color; }
			set { color = value; }
		}

		/// <summary>
		/// Dash Style
		/// </summary>
		public DashStyle Style
		{
			get { return style; }
			set { style = value; }
		}

		/// <summary>
		/// Return Text as string
		/// </summary>
		public override string ToString()
		{
			StringBuilder builder = new StringBuilder();
			// Colour is not part of this text.
			builder.AppendFormat("Thickness {0} Style {1} Start Point {2} End Point {3}", thickness, style, ptStart, ptEnd);
			return builder.ToString();
		}
		/// <summary>
		/// Must read in the exact order Write uses: style, start X and Y, end X and Y, thickness,
		/// then ARGB colour, 28 bytes in all.
		/// </summary>
		internal void Read(BinaryReader reader, short fileVersion)
		{
			// Stored as a 32-bit integer, so any value loads even if it names no DashStyle member.
			this.style = (DashStyle)reader.ReadInt32();

			//PointF
			this.ptStart.X = reader.ReadSingle();
			this.ptStart.Y = reader.ReadSingle();

			//PointF
			this.ptEnd.X = reader.ReadSingle();
			this.ptEnd.Y = reader.ReadSingle();

			this.thickness = reader.ReadSingle();

			//Color
			int colorToArgbValue = reader.ReadInt32();
			// Only the ARGB value is stored, so a named colour loads as an unnamed one. Under
			// Color equality it no longer equals Color.Black, the declared default.
			color = Color.FromArgb(colorToArgbValue);
		}

		/// <summary>
		/// Field order mirrors Read; changing one side alone misaligns every later value.
		/// </summary>
		internal void Write(BinaryWriter write, short fileVersion)
		{
			write.Write((int)style);
			write.Write(ptStart.X);
			write.Write(ptStart.Y);
			write.Write(ptEnd.X);
			write.Write(ptEnd.Y);
			write.Write(thickness);
			write.Write(color.ToArgb());
		}
	}
}
