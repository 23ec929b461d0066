/*
 * Replaces the flat slices of BarRendererBase with 3D shapes. Each slice becomes a four-vertex
 * pyramid or a cone, chosen from the funnel style's BaseStyle. Before drawing, the slices are
 * sorted by their vertical distance from the observer point so that farther shapes are added
 * first.
 */
using System;
using System.Collections;
using System.Drawing;

using GrapeCity.ActiveReports.Rendering.Components.Chart.Items;
using GrapeCity.ActiveReports.Chart.Graphics;
using GrapeCity.ActiveReports.Rendering.Components.Chart.Graphics;

namespace GrapeCity.ActiveReports.Chart.Internal
{
	internal sealed class Column3DRenderer : BarRendererBase
	{
		public Column3DRenderer(SeriesView layer) : base(layer)
		{
		}
		protected override SceneItem CreateItem(RectangleF bounds, float topFactor, int itemIndex, ChartSeries2 sv)
		{
			// Same fill and border lookup as the base renderer, applied to a 3D item.
			Column3DItem fig =   new Column3DItem( bounds, topFactor, itemIndex, sv);
			fig.FillStyle = sv.GetPointFillStyle(itemIndex, bounds, false);
			fig.LineStyle = sv.GetPointBorderStyle(itemIndex);
			return fig;
		}

		protected override void OrderItems(ArrayList list, ProjectionRenderer device)
		{
			// Sorts so that items farther from the observer in Y come first.
			list.Sort(new Column3DItem.VerticalComparer(device) );
		}

		// sorting needed to plot cubes in the correct order
		private class Column3DItem : SceneItem
		{
			RectangleF          bounds;
			float               topRadiusFactor;
			PointF              centerF;
			float               angle;
			Line lineStyle;
			Backdrop      fillStyle;
			BaseStyle	   seriesBaseStyle = BaseStyle.SquareBase;

			public GrapeCity.ActiveReports.Chart.Graphics.Backdrop FillStyle
			{
				get
				{
					return this.fillStyle;
				}
				set
				{
					this.fillStyle = value;
				}
			}

			public GrapeCity.ActiveReports.Chart.Graphics.Line LineStyle
			{
				get
				{
					return this.lineStyle;
				}
				set
				{
					this.lineStyle = value;
				}
			}

			public PointF Center
			{
				get
				{
					return centerF;
				}
			}

			public Column3DItem(RectangleF bounds, float topFactor, int itemIndex, ChartSeries2 sv)
				: base(itemIndex, sv.ControlMouseHandler)
			{
				this.bounds = bounds;
				this.topRadiusFactor = topFactor;
				this.centerF = new PointF( bounds.X+bounds.Width/2,
					bounds.Y+bounds.Height/2);
				// Without a funnel style the item keeps a square base and a rotation angle of 0.
				if( sv.Style is FunnelSeriesStyle )
				{
					FunnelSeriesStyle	seriesStyle = sv.Style as FunnelSeriesStyle;
					this.seriesBaseStyle = seriesStyle.BaseStyle;
					angle		 =   seriesStyle.RotationAngle;
				}
			}

			protected override void DrawContent(ProjectionRenderer device)
			{
				SceneItem element;
				// Both shapes take the slice's taper as TopRadiusFactor and a depth of 1.
				if (seriesBaseStyle == BaseStyle.SquareBase)
				{
					element = new Pyramid3D2( LineStyle, FillStyle, bounds );
					((Pyramid3D2)element).TopRadiusFactor = this.topRadiusFactor;
					((Pyramid3D2)element).RotationAngle = angle;
					((Pyramid3D2)element).VertexCount = 4;
					((Pyramid3D2)element).Depth = 1f;
				}
				else
				{
					element = new Cone3d( LineStyle, FillStyle, bounds );
					((Cone3d)element).TopRadiusFactor = this.topRadiusFactor;
					((Cone3d)element).Depth = 1f;
				}

				// The 3D shape is handed to the device rather than drawn here.
				device.AddItem( element );
			}

			internal sealed class VerticalComparer : IComparer
			{
				private Vector3d observer;

				public VerticalComparer(ProjectionRenderer device)
				{
					observer = device.GetObserverPoint();
				}

				public int Compare(object x, object y)
				{
					if (x == y)
					{
						return 0;
					}
					Column3DItem first = (Column3DItem)x;
					Column3DItem second = (Column3DItem)y;
					// Returns the sign of second's distance minus first's: distances 2 for the
					// first and 5 for the second give +1, so the nearer first item sorts after the
					// farther one.
					double vDeltaY1 = Math.Abs(this.observer.Y - first.Center.Y);
					vDeltaY1 = Math.Abs(this.observer.Y - second.Center.Y) - vDeltaY1;
					return Math.Sign(vDeltaY1);
				}
			}
		}
	}
}
