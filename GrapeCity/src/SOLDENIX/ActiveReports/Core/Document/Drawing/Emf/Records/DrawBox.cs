using System.Drawing;
using System.IO;

namespace GrapeCity.ActiveReports.Core.Document.Drawing.Emf.Records
{
	/// <summary>
	/// A rectangle of an EMF record as it is stored: left, top, right and bottom.
	/// </summary>
	public struct DrawBox
	{
		public DrawBox(int left, int top, int right, int bottom)
		{
			Left = left;
			Top = top;
			Right = right;
			Bottom = bottom;
		}

		public int Left { get; }

		public int Top { get; }

		public int Right { get; }

		public int Bottom { get; }

		public int Width => Right - Left;

		public int Height => Bottom - Top;

		public static DrawBox Read(BinaryReader reader)
		{
			int left = reader.ReadInt32();
			int top = reader.ReadInt32();
			int right = reader.ReadInt32();
			int bottom = reader.ReadInt32();
			return new DrawBox(left, top, right, bottom);
		}

		public Rectangle ToRectangle()
		{
			return Rectangle.FromLTRB(Left, Top, Right, Bottom);
		}
	}
}
