using System.IO;
using GrapeCity.ActiveReports.Core;
using GrapeCity.ActiveReports.Core.Document;
using GrapeCity.ActiveReports.Core.Document.Utilities;

namespace GrapeCity.ActiveReports.Document.Section
{
	/// <summary>
	/// Represents a rectangle with rounded corners drawn on a page.
	/// </summary>
	public class RoundRectEx : CanvasItem, IBordered
	{
		private float _left;
		private float _top;
		private float _width;
		private float _height;
		private Dimensions _topLeft;
		private Dimensions _bottomLeft;
		private Dimensions _topRight;
		private Dimensions _bottomRight;

		/// <summary>
		/// Used only by CreateRead; every field stays at its default until Read fills it from the
		/// stream.
		/// </summary>
		private RoundRectEx() : base(CanvasType.RoundRectEx)
		{
		}

		/// <summary>
		/// Initialize a rounded rectangle with rounded corners (part of rounded shape)
		/// </summary>
		/// <param name="left">Horizontal position of the left side of the rounded rectangle</param>
		/// <param name="top">Vertical position of the top side of the rounded rectangle</param>
		/// <param name="width">Width of the rounded rectangle</param>
		/// <param name="height">Height of the rounded rectangle</param>
		/// <param name="edgeWidth">Radius width of the curve</param>
		/// <param name="edgeHeight">Radius height of the curve</param>
		public RoundRectEx(float left, float top, float width, float height, float edgeWidth, float edgeHeight) : base(CanvasType.RoundRectEx)
		{
			// The single-radius overload gives all four corners the same elliptical width and
			// height.
			_left = left;
			_top = top;
			_width = width;
			_height = height;
			_topLeft = new Dimensions(edgeWidth, edgeHeight);
			_bottomLeft = new Dimensions(edgeWidth, edgeHeight);
			_topRight = new Dimensions(edgeWidth, edgeHeight);
			_bottomRight = new Dimensions(edgeWidth, edgeHeight);
		}

		/// <summary>
		/// Initialize a rounded rectangle with rounded corners (part of rounded shape)
		/// </summary>
		/// <param name="left">Horizontal position of the left side of the rounded rectangle</param>
		/// <param name="top">Vertical position of the top side of the rounded rectangle</param>
		/// <param name="width">Width of the rounded rectangle</param>
		/// <param name="height">Height of the rounded rectangle</param>
		/// <param name="topLeftEdge">Radius of the top left corner</param>
		/// <param name="topRightEdge">Radius of the top right corner</param>
		/// <param name="bottomLeftEdge">Radius of the bottom left corner</param>
		/// <param name="bottomRightEdge">Radius of the bottom right corner</param>
		public RoundRectEx(float left, float top, float width, float height,
			float topLeftEdge, float topRightEdge, float bottomLeftEdge, float bottomRightEdge)
			: base(CanvasType.RoundRectEx)
		{
			_left = left;
			_top = top;
			_width = width;
			_height = height;
			// Each corner radius here is circular: the one value is stored as both its width and
			// its height.
			_topLeft = new Dimensions(topLeftEdge, topLeftEdge);
			_bottomLeft = new Dimensions(bottomLeftEdge, bottomLeftEdge);
			_topRight = new Dimensions(topRightEdge, topRightEdge);
			_bottomRight = new Dimensions(bottomRightEdge, bottomRightEdge);
		}

		/// <summary>
		/// Creates a clone
		/// </summary>
		public override CanvasItem Clone()
		{
			// A shallow copy is a full copy here: the fields are floats and Dimensions values, so
			// the clone shares no state with this item.
			return (RoundRectEx)this.MemberwiseClone();
		}

		public override string ToString()
		{
			return string.Format(
				System.Globalization.CultureInfo.InvariantCulture
				, "RoundRectEx Left: {0:0.0000} Top: {1:0.0000} Width: {2:0.0000} Height: {3:0.0000} R1: {4:0.0000} R2: {5:0.0000} R3: {6:0.0000} R4: {7:0.0000} R5: {8:0.0000} R6: {9:0.0000} R7: {10:0.0000} R8: {11:0.0000}",
				this._left, this._top, this._width, this._height,
				this._topLeft.Width, this._topLeft.Height, this._bottomLeft.Width, this._bottomLeft.Height,
				this._topRight.Width, this._topRight.Height, this._bottomRight.Width, this._bottomRight.Height);
		}

		/// <summary>
		/// Static convenience method to create an object of the correct type, then pass it the binary reader for reconstruction
		/// </summary>
		[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
		public static RoundRectEx CreateRead(BinaryReader reader, short fileVersion)
		{
			RoundRectEx roundRectEx = new RoundRectEx();
			roundRectEx.Read(reader, fileVersion);
			return roundRectEx;
		}

		/// <summary>
		/// Reconstructs the object from the binary reader
		/// </summary>
		internal override void Read(BinaryReader reader, short fileVersion)
		{
			// Only format version 12 and later has this item; any older version throws instead of
			// guessing a layout.
			if (fileVersion >= 12)
			{
				_left = reader.ReadSingle();
				_top = reader.ReadSingle();
				_width = reader.ReadSingle();
				_height = reader.ReadSingle();
				// Corner order in the stream is top-left, bottom-left, top-right, bottom-right,
				// and Write must keep the same order.
				_topLeft = ReadCornerRadius(reader);
				_bottomLeft = ReadCornerRadius(reader);
				_topRight = ReadCornerRadius(reader);
				_bottomRight = ReadCornerRadius(reader);
			}
			else throw new System.NotSupportedException();
		}

		/// <summary>
		/// The overridden method will prepare the binary writer
		/// to save the object in a sequence by the binary reader.
		/// </summary>
		internal override void Write(BinaryWriter writer, short fileVersion)
		{
			if (fileVersion >= 12)
			{
				// The base header is written here but Read does not read it back, so the caller
				// must consume that header before Read runs.
				base.Write(writer, fileVersion);
				writer.Write(_left);
				writer.Write(_top);
				writer.Write(_width);
				writer.Write(_height);
				WriteCornerRadius(writer, _topLeft);
				WriteCornerRadius(writer, _bottomLeft);
				WriteCornerRadius(writer, _topRight);
				WriteCornerRadius(writer, _bottomRight);
			}
		}

		private Dimensions ReadCornerRadius(BinaryReader reader)
		{
			// The first float is read as the first Dimensions argument and the second float as the
			// second, matching WriteCornerRadius, which writes Width then Height.
			float topLeftCornerHeight = reader.ReadSingle();
			float topLeftCornerWidth = reader.ReadSingle();
			return new Dimensions(topLeftCornerHeight, topLeftCornerWidth);
		}

		private void WriteCornerRadius(BinaryWriter writer, Dimensions radius)
		{
			writer.Write(radius.Width);
			writer.Write(radius.Height);
		}

		/// <summary>
		/// Gets the top left corner width.
		/// </summary>
		[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
		public float TopLeftCornerWidth
		{
			get { return _topLeft.Width; }
		}

		/// <summary>
		/// Gets the top left corner height.
		/// </summary>
		[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
		public float TopLeftCornerHeight
		{
			get { return _topLeft.Height; }
		}

		/// <summary>
		/// Gets the bottom left corner width.
		/// </summary>
		[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
		public float BottomLeftCornerWidth
		{
			get { return _bottomLeft.Width; }
		}

		/// <summary>
		/// Gets the bottom left corner height.
		/// </summary>
		[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
		public float BottomLeftCornerHeight
		{
			get { return _bottomLeft.Height; }
		}

		/// <summary>
		/// Gets the top right corner width.
		/// </summary>
		[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
		public float TopRightCornerWidth
		{
			get { return _topRight.Width; }
		}

		/// <summary>
		/// Gets the top right corner height.
		/// </summary>
		[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
		public float TopRigthCornerHeight
		{
			get { return _topRight.Height; }
		}

		/// <summary>
		/// Gets the bottom right corner width.
		/// </summary>
		[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
		public float BottomRightCornerWidth
		{
			get { return _bottomRight.Width; }
		}

		/// <summary>
		/// Gets the bottom right corner height.
		/// </summary>
		[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
		public float BottomRightCornerHeight
		{
			get { return _bottomRight.Height; }
		}

		/// <summary>
		/// Gets the bounds of drawn item.
		/// </summary>
		public System.Drawing.RectangleF Bounds
		{ get { return new System.Drawing.RectangleF(_left, _top, _width, _height); } }

	}
}
