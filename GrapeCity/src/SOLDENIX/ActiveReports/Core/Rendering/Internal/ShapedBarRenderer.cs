/*
 * Funnel renderer variant that draws each slice as a 3D pyramid or cone instead of a flat
 * trapezoid. It orders slices by vertical distance from the observer before rendering. Each
 * slice's base style and rotation come from the series' funnel style, and its top radius comes
 * from the slice's gap.
 */
using System;
using System.Collections;
using System.Drawing;
using GrapeCity.ActiveReports.Rendering.Components.Chart.Graphics;
using Vector3d = GrapeCity.ActiveReports.Chart.Internal.Vector3d;
using GrapeCity.ActiveReports.Rendering.Components.Chart.Items;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
    internal class ShapedBarRenderer : BarRenderer
	{
        /// <summary>
        /// Uses the same bounds and styles as the base; only the shape type differs.
        /// </summary>
        protected override Drawable CreateShape(RectangleF bounds, float gapBox, int i, SeriesView series)
		{
			return new ShapedBar(bounds, gapBox, i, series)
			{
				FillStyle = series.GetPointFillStyle(i, bounds, false),
				LineStyle = series.GetPointBorderStyle(i)
			};
		}

		private class ShapedBar : Drawable
		{
			private RectangleF bounds;
			private float gap;
			private Pen2 lineStyle;
			private BackdropFill fillStyle;
			/// <summary>
			/// Midpoint of the slice, used by ObserverYComparer.
			/// </summary>
			private PointF center;
			/// <summary>
			/// These defaults apply when the series style is not a FunnelSeriesStyle.
			/// </summary>
			private float rotation = 0;
			private BaseStyle baseStyle = BaseStyle.SquareBase;

			public BackdropFill FillStyle
			{
				get => this.fillStyle;
				set => this.fillStyle = value;
			}

			public Pen2 LineStyle
			{
				get => this.lineStyle;
				set => this.lineStyle = value;
			}

			public PointF Center => this.center;
			public ShapedBar(RectangleF bounds, float gap, int index, SeriesView series)
				: base(index, series.ControlMouseHandler)
			{
				this.bounds = bounds;
				this.gap = gap;
				this.center = new PointF(bounds.X + bounds.Width / 2, bounds.Y + bounds.Height / 2);
				FunnelSeriesStyle styl = series.Style as FunnelSeriesStyle;
				if (styl != null)
				{
					baseStyle = styl.BaseStyle;
					rotation = styl.RotationAngle;
				}
			}

			protected override void RenderContent(Viewport3D graphics)
			{
				Drawable pi;
				// A square base gives a rotatable four-sided pyramid, and any other base style
				// gives a cone; either way the gap becomes the top radius factor.
				if (baseStyle == BaseStyle.SquareBase)
				{
					pi = new PyramidShape(LineStyle, FillStyle, bounds)
					{
						TopRadiusFactor = gap,
						RotationAngle = rotation,
						VertexCount = 4,
						Depth = 1f
					};
				}
				else
				{
					pi = new Cone3D(LineStyle, FillStyle, bounds)
					{
						TopRadiusFactor = gap,
						Depth = 1f
					};
				}
				graphics.Draw(pi);
			}

			internal sealed class ObserverYComparer : IComparer
			{
				private Vector3d observer;
				public ObserverYComparer(Viewport3D graphics)
				{
					this.observer = graphics.GetObserverPoint();
				}

				/// <summary>
				/// Returns the sign of |observer.Y - b| minus |observer.Y - a|, so the farther
				/// slice sorts first and nearer ones paint over it. Both items must be ShapedBar
				/// instances.
				/// </summary>
				public int Compare(object a, object b)
				{
					if (a == b)
						return 0;
					ShapedBar ca = (ShapedBar)a;
					ShapedBar cb = (ShapedBar)b;
					double ad = Math.Abs(this.observer.Y - ca.Center.Y);
					return Math.Sign(Math.Abs(this.observer.Y - cb.Center.Y) - ad);
				}
			}
		}

		protected override void SortShapes(ArrayList vis, Viewport3D graphics)
		{
			vis.Sort(new ShapedBar.ObserverYComparer(graphics));
		}
	}
}
