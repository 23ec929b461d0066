using System;
using System.Collections;
using System.Drawing;
using System.Numerics;

using GrapeCity.ActiveReports.Chart.Drawing;
using GrapeCity.ActiveReports.Chart.Drawing.Drawing2D;

namespace GrapeCity.ActiveReports.Chart.Graphics
{
	/// <summary>
	/// Maps coordinates to an area of visible pixels
	/// </summary>
	public sealed class ShapeArea
	{
		/// <summary>Bounding rectangle</summary>
		public RectangleF Bounds;

		/// <summary>
		/// Shape region
		/// </summary>
		public Drawing.Region Region;

		/// <summary>
		/// Mouse event handler
		/// </summary>
		public IMouseHandler Handler;

		/// <summary>
		/// Drawing params to transport to the event handler
		/// </summary>
		public DrawParams DrawParams;

		/// <summary>
		/// Inverted transform of the area at the moment of drawing
		/// </summary>
		public Matrix3x2 InvertedTransform;
    }

	/// <summary>
	/// Optimized pixel map for areas in a bitmap
	/// </summary>
	public sealed class ImageMap
	{
		/// <summary>
		/// Clears the pixelmap
		/// </summary>
		public void Clear()
		{
			shapeBuffer.Clear();
		}

		/// <summary>
		/// Associates screen pixels to rectangle
		/// </summary>
		/// <param name="area">Area</param>
		public void AddArea(ShapeArea area)
		{
			shapeBuffer.Add(area);
		}

		/// <summary>
		/// Gets the shape region by screen coordinates
		/// </summary>
		public ShapeArea FindArea(float x, float y)
		{
			ShapeArea result = null;
			int i = shapeBuffer.Count;
			// Searches from the newest area to the oldest, so the shape drawn last, which sits on
			// top, wins where shapes overlap.
			while (--i >= 0)
			{
				var sa = (ShapeArea)shapeBuffer[i];
				// The cheap bounds test comes first, so the region test runs only for the areas
				// that could hold the point.
				if (sa.Bounds.Contains(x, y))
					if (sa.Region.IsVisible(x, y))
					{
						result = sa;
						break;
					}
			}
			return result;
		}

		#region Private data

		/// <summary>
		/// Initial array list prealloc
		/// </summary>
		private const int INITIAL_SHAPEBUFFER_SIZE = 1024;

		/// <summary>
		/// Pool of shape areas
		/// </summary>
		private ArrayList shapeBuffer = new ArrayList(INITIAL_SHAPEBUFFER_SIZE);

		#endregion
	}
	
	/// <summary>
	/// Represents the size of 3d rectangular bar
	/// </summary>
    public struct Bar
	{
		private int width;
		private int height;
		private int depth;

		/// <summary>
		/// Gets the width of the bar
		/// </summary>
		public int Width
		{
			get
			{
				return width;
			}
		}

		/// <summary>
		/// Gets the height of the bar
		/// </summary>
		public int Height
		{
			get
			{
				return height;
			}
		}

		/// <summary>
		/// Gets the size of the bar
		/// </summary>
		public int Depth
		{
			get
			{
				return depth;
			}
		}
		
		/// <summary>
		/// Gets a specialized empty bar with no height and width
		/// </summary>
		public static readonly Bar Empty = new Bar(0, 0, 0);

		/// <summary>
		/// Initializes bar object with width,height and depth setting
		/// </summary>
		/// <param name="width">bar width</param>
		/// <param name="height">bar height</param>
		/// <param name="depth">bar depth</param>
		public Bar(int width, int height, int depth)
		{
			this.width = width;
			this.height = height;
			this.depth = depth;
		}

		/// <summary>
		/// Determines whether width, height and depth values are all zero
		/// </summary>
		public bool IsEmpty
		{
			get
			{
				// Empty only when all three sizes are zero; a bar with just a zero depth is not
				// empty.
				return width == 0 && height == 0 && depth == 0;
			}
		}
	}

	/// <summary>
	/// Passes additional params to the drawing loops
	/// </summary>
	public sealed class DrawParams
    {
		/// <summary>
		/// Index of ordered item being drawn
		/// </summary>
		public readonly int ItemIndex;

		/// <summary>
		/// Rendering item reversion utility
		/// </summary>
		internal readonly Internal.IDeviceToUserTransform CoordReverser;

		internal DrawParams(int itemIndex, Internal.IDeviceToUserTransform coordReverser)
		{
			this.ItemIndex = itemIndex;
			this.CoordReverser = coordReverser;
		}
    }
}
