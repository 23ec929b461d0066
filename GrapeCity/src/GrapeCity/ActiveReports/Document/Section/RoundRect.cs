/*
 * Describes a rounded rectangle as a canvas item that holds position, size and two corner sizes,
 * and converts them between two stored layouts. Files below version 3 store a reserved short and
 * six 32-bit twip values, which Read converts to inches with the Globals helpers. Later versions
 * store six floats directly. Bounds, R1 and R2 expose the stored values.
 */
using System.IO;
using System.Globalization;
using GrapeCity.ActiveReports.Core.Document;
using System.Drawing;
using System.ComponentModel;

namespace GrapeCity.ActiveReports.Document.Section
{
	public class RoundRect : CanvasItem, IBordered
	{
		private float _left = 0f;
		private float _top = 0f;
		private float _width = 0f;
		private float _height = 0f;
		private float _edgeWidth = 0f;
		private float _edgeHeight = 0f;

		private RoundRect() : base(CanvasType.RoundRect) {}
		public RoundRect(float left, float top, float width, float height, float edgeWidth, float edgeHeight) : base(CanvasType.RoundRect)
		{
			_left = left;
			_top = top;
			_width = width;
			_height = height;
			_edgeWidth = edgeWidth;
			_edgeHeight = edgeHeight;
		}

		public override CanvasItem Clone()
		{
			return new RoundRect(_left,_top,_width,_height,_edgeWidth,_edgeHeight);
		}

		public override string ToString()
		{
			return  string.Format(CultureInfo.InvariantCulture, "RoundRect Left: {0:0.0000} Top: {1:0.0000} Width: {2:0.0000} Height: {3:0.0000} R1: {4:0.0000} R2: {5:0.0000}", _left, _top, _width, _height, _edgeWidth, _edgeHeight);
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public static RoundRect CreateRead(BinaryReader reader, short fileVersion)
		{
			RoundRect ci = new RoundRect();
			ci.Read(reader, fileVersion);
			return ci;
		}

		internal override void Read(BinaryReader reader, short fileVersion)
		{
			// The old layout takes 2 + 6×4 = 26 bytes after the type code, and the new one takes
			// 6×4 = 24.
			if (fileVersion < 3)
			{
				reader.ReadInt16();
				_left = Globals.TwipsToInchesX(reader.ReadInt32());
				_top = Globals.TwipsToInchesY(reader.ReadInt32());
				// Width and height are stored as extents, not as right and bottom edges, so no
				// subtraction is needed.
				_width = Globals.TwipsToInchesX(reader.ReadInt32());
				_height = Globals.TwipsToInchesY(reader.ReadInt32());
				// Horizontal values go through the X conversion and vertical values through the Y
				// conversion, on read and on write alike.
				_edgeWidth = Globals.TwipsToInchesX(reader.ReadInt32());
				_edgeHeight = Globals.TwipsToInchesY(reader.ReadInt32());
			}
			else
			{
				_left = reader.ReadSingle();
				_top = reader.ReadSingle();
				_width = reader.ReadSingle();
				_height = reader.ReadSingle();
				_edgeWidth = reader.ReadSingle();
				_edgeHeight = reader.ReadSingle();
			}
		}

		internal override void Write(BinaryWriter writer, short fileVersion)
		{
			base.Write(writer, fileVersion);
			if (fileVersion < 3)
			{
				short reserved = 0;
				writer.Write(reserved);
				writer.Write(Globals.InchesToTwipsX(_left));
				writer.Write(Globals.InchesToTwipsY(_top));
				writer.Write(Globals.InchesToTwipsX(_width));
				writer.Write(Globals.InchesToTwipsY(_height));
				writer.Write(Globals.InchesToTwipsX(_edgeWidth));
				writer.Write(Globals.InchesToTwipsY(_edgeHeight));
			}
			else
			{
				writer.Write(_left);
				writer.Write(_top);
				writer.Write(_width);
				writer.Write(_height);
				writer.Write(_edgeWidth);
				writer.Write(_edgeHeight);
			}
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public float R1 { get { return _edgeWidth; } }

		[EditorBrowsable(EditorBrowsableState.Never)]
		public float R2 { get { return _edgeHeight; } }

		/// <summary>
		/// A new rectangle is built from the four fields on each call; the corner sizes are not
		/// part of it.
		/// </summary>
		public RectangleF Bounds { get { return new RectangleF(_left, _top, _width, _height); } }
	}
}
