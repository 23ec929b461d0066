/*
 * Holds the data the ribbon drawables share: the path's points, a Width, a pen and a fill. Values
 * are stored as given with no checks, and subclasses read them while rendering.
 */
using System.Drawing;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
	internal abstract class RibbonBase : Drawable
	{
		/// <summary>
		/// Stores the point data.
		/// </summary>
		private PointF[] pointData;

		/// <summary>
		/// Stores the ribbon width
		/// </summary>
		private float width;

		/// <summary>
		/// Line Styles
		/// </summary>
		private Pen2 lineStyle;

		/// <summary>
		/// Fill Styles
		/// </summary>
		private BackdropFill fillStyle;

		public PointF[] PointData
		{
			get
			{
				return pointData;
			}
			set
			{
				pointData = value;
			}
		}

		public float Width
		{
			get
			{
				return width;
			}
			set
			{
				width = value;
			}
		}

		public Pen2 LineStyle
		{
			get
			{
				return lineStyle;
			}
			set
			{
				lineStyle = value;
			}
		}

		public BackdropFill FillStyle
		{
			get
			{
				return fillStyle;
			}
			set
			{
				fillStyle = value;
			}
		}

		public RibbonBase(Pen2 line, BackdropFill fill, float ribbonWidth, PointF[] points)
		{
			lineStyle = line;
			fillStyle = fill;
			width = ribbonWidth;
			pointData = points;
		}
	}
}
