/*
 * Describes a rectangle whose four corners each have their own width and height radius. Unlike the
 * resourced items, it needs no page. The stream holds four Single bounds, then four radius pairs
 * in the order top-left, bottom-left, top-right, bottom-right. Only fileVersion 12 or later is
 * handled: Read throws NotSupportedException for earlier versions, and Write emits nothing for
 * them.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using GrapeCity.ActiveReports.Document.Drawing;
using GrapeCity.ActiveReports.Core.Document.Support;

namespace GrapeCity.ActiveReports.Document.Section
{
	/// <summary>
	/// Summary description for RoundRect.
	/// </summary>
	public class RoundRectEx : CanvasItem, IBordered
	{
		float _left;
		float _top;
		float _width;
		float _height;

		/// <summary>
		/// Read, Write and ToString all use the order top-left, bottom-left, top-right,
		/// bottom-right, but the four-edge constructor takes top-left, top-right, bottom-left,
		/// bottom-right.
		/// </summary>
		private CornerRadius _topLeft;
		private CornerRadius _bottomLeft;
		private CornerRadius _topRight;
		private CornerRadius _bottomRight;

		private RoundRectEx() : base(CanvasType.RoundRectEx) { } 
		/// <summary>
		/// Constructor
		/// </summary>
		public RoundRectEx(float left, float top, float width, float height, float edgeWidth, float edgeHeight)
			: base(CanvasType.RoundRectEx)
		{
			_left = left;
			_top = top;
			_width = width;
			_height = height;

			// Each corner gets the same elliptical radius: edgeWidth 0.2 and edgeHeight 0.1 give
			// (0.2, 0.1) at all four corners.
			_topLeft = new CornerRadius(edgeWidth, edgeHeight);
			_bottomLeft = new CornerRadius(edgeWidth, edgeHeight);
			_topRight = new CornerRadius(edgeWidth, edgeHeight);
			_bottomRight = new CornerRadius(edgeWidth, edgeHeight);
		}

		/// <summary>
		/// Constructor
		/// </summary>
		public RoundRectEx(float left, float top, float width, float height, float topLeftEdge, float topRightEdge, float bottomLeftEdge, float bottomRightEdge)
			: base(CanvasType.RoundRectEx)
		{
			_left = left;
			_top = top;
			_width = width;
			_height = height;

			// Each single value serves as both width and height, so a topRightEdge of 0.3 makes
			// _topRight (0.3, 0.3).
			_topLeft = new CornerRadius(topLeftEdge, topLeftEdge);
			_bottomLeft = new CornerRadius(bottomLeftEdge, bottomLeftEdge);
			_topRight = new CornerRadius(topRightEdge, topRightEdge);
			_bottomRight = new CornerRadius(bottomRightEdge, bottomRightEdge);
		}

		/// <summary>
		/// Clone
		/// </summary>
		public override CanvasItem Clone()
		{
			// memberwise copy constructor
			return (RoundRectEx)MemberwiseClone();
		}

		/// <summary>
		/// The override is for debug purpose
		/// </summary>
		public override string ToString()
		{
			// R1 and R2 are the top-left width and height, R3 and R4 bottom-left, R5 and R6
			// top-right, and R7 and R8 bottom-right.
			return string.Format(System.Globalization.CultureInfo.InvariantCulture, "RoundRectEx Left: {0:0.0000} Top: {1:0.0000} Width: {2:0.0000} Height: {3:0.0000}"
				+ " R1: {4:0.0000} R2: {5:0.0000} R3: {6:0.0000} R4: {7:0.0000} R5: {8:0.0000} R6: {9:0.0000}"
				+ " R7: {10:0.0000} R8: {11:0.0000}", _left, _top, _width, _height,
				_topLeft.Width, _topLeft.Height, _bottomLeft.Width, _bottomLeft.Height,
				_topRight.Width, _topRight.Height, _bottomRight.Width, _bottomRight.Height);
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public static RoundRectEx CreateRead(System.IO.BinaryReader reader, short fileVersion)
		{
			// All fields stay zero until Read fills them.
			RoundRectEx obj = new RoundRectEx();
			obj.Read(reader, fileVersion);
			return obj;
		}

		internal override void Read(System.IO.BinaryReader reader, short fileVersion)
		{
		   // Earlier versions cannot be read; the NotSupportedException reaches the caller of
		   // CreateRead.
		   if (fileVersion >= 12)
			{
				// bounds Rect structure
				_left = reader.ReadSingle();
				_top = reader.ReadSingle();
				_width = reader.ReadSingle();
				_height = reader.ReadSingle();
			
				_topLeft = readCornerRadius(reader);
				_bottomLeft = readCornerRadius(reader);
				_topRight = readCornerRadius(reader);
				_bottomRight = readCornerRadius(reader);
			}
			else
			{
				throw new System.NotSupportedException();
			}
		}


		internal override void Write(System.IO.BinaryWriter writer, short fileVersion)
		{
			// base.Write runs first, while Read begins at the bounds, so whatever base.Write emits
			// sits ahead of the bounds in the stream.
			if (fileVersion >= 12)
			{
				base.Write(writer, fileVersion);
				// bounds Rect structure
				writer.Write(_left);
				writer.Write(_top);
				writer.Write(_width);
				writer.Write(_height);
				writeCornerRadius(writer, _topLeft);
				writeCornerRadius(writer, _bottomLeft);
				writeCornerRadius(writer, _topRight);
				writeCornerRadius(writer, _bottomRight);
			}
		}
		/// <summary>
		/// Reads width then height, the same order writeCornerRadius writes them.
		/// </summary>
		private CornerRadius readCornerRadius(System.IO.BinaryReader reader)
		{
			var width = reader.ReadSingle();
			var height = reader.ReadSingle();
			return new CornerRadius(width, height);
		}

		private void writeCornerRadius(System.IO.BinaryWriter writer, CornerRadius radius)
		{
			writer.Write(radius.Width);
			writer.Write(radius.Height);
		}

		#region Properties

		/// <summary>
		/// Each getter exposes one component of a corner; none of them can be set.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public float TopLeftCornerWidth { get { return _topLeft.Width; } }
		[EditorBrowsable(EditorBrowsableState.Never)]
		public float TopLeftCornerHeight { get { return _topLeft.Height; } }
		[EditorBrowsable(EditorBrowsableState.Never)]
		public float BottomLeftCornerWidth { get { return _bottomLeft.Width; } }
		[EditorBrowsable(EditorBrowsableState.Never)]
		public float BottomLeftCornerHeight { get { return _bottomLeft.Height; } }
		[EditorBrowsable(EditorBrowsableState.Never)]
		public float TopRightCornerWidth { get { return _topRight.Width; } }
		[EditorBrowsable(EditorBrowsableState.Never)]
		public float TopRigthCornerHeight { get { return _topRight.Height; } }
		[EditorBrowsable(EditorBrowsableState.Never)]
		public float BottomRightCornerWidth { get { return _bottomRight.Width; } }
		[EditorBrowsable(EditorBrowsableState.Never)]
		public float BottomRightCornerHeight { get { return _bottomRight.Height; } }

		/// <summary>
		/// Gets the rectangle's position on the document page.
		/// </summary>
		public System.Drawing.RectangleF Bounds => new System.Drawing.RectangleF(_left, _top, _width, _height);

		#endregion
	}
}
