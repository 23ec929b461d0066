using GrapeCity.ActiveReports.Rendering.Components.Chart.Graphics;
using GrapeCity.ActiveReports.Rendering.Components.Chart.Items;
using System;
using System.Drawing;
using System.Collections;
using GrapeCity.ActiveReports.Rendering.Components.Chart.Draw;
using System.Collections.Generic;
using GrapeCity.ActiveReports.Chart.Internal;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
	/// <summary>
	/// Funnel variant that draws each slice as a 3D pyramid or cone instead of a flat trapezoid.
	/// </summary>
	internal class ShapeSeries : BarSeries
	{
		protected override ChartDrawable CreateItem(RectangleF mRect, float topFactor, int seriesIndex, ChartSeries2 sv)
		{
			return new ShapeItem(mRect, topFactor, seriesIndex, sv)
			{
				FillStyle = sv.GetPointFillStyle(seriesIndex, mRect, false),
				LineStyle = sv.GetPointBorderStyle(seriesIndex)
			};
		}

		/// <summary>
		/// Sorts the items by depth.
		/// </summary>
		protected override void OrderItems(ArrayList coll, Graphics3DBase device)
		{
			// Sorts before drawing because overlapping 3D shapes have to be painted back to front.
			coll.Sort(new ShapeItem.ShapeDepthComparer(device));
		}

		private class ShapeItem : ChartDrawable
		{
			private RectangleF mRect;
			private float topFactor;
			private PointF center;
			private float dA;
			private Pen2 lineStyle;
			private ChartBackdrop fillStyle;
			/// <summary>
			/// Stays a square-base pyramid with no rotation when the series style is not a funnel
			/// style.
			/// </summary>
			private BaseStyle baseStyle = BaseStyle.SquareBase;

			public ShapeItem(RectangleF bHrect, float topFactor, int itemIndex, ChartSeries2 sv): base(itemIndex, sv.ControlMouseHandler)
			{
				this.mRect = bHrect;
				this.center = new PointF(bHrect.X + bHrect.Width / 2, bHrect.Y + bHrect.Height / 2);
				this.topFactor = topFactor;
				var cfg = sv.Style as FunnelSeriesStyle;
				if (cfg != null)
				{
					this.baseStyle = cfg.BaseStyle;
					this.dA = cfg.RotationAngle;
				}
			}

			public ChartBackdrop FillStyle
			{
				get { return fillStyle; }
				set { fillStyle = value; }
			}

			public Pen2 LineStyle
			{
				get { return lineStyle; }
				set { lineStyle = value; }
			}

			public PointF Center
			{
				get { return center; }
			}

			protected override void DrawItem(Graphics3DBase device)
			{
				ChartDrawable m;
				if (baseStyle == BaseStyle.SquareBase)
					m = new Pyramid2(lineStyle, fillStyle, mRect) { TopRadiusFactor = topFactor, RotationAngle = dA, VertexCount = 4, Depth = 1.0f };
				else
					m = new Cone3D(lineStyle, fillStyle, mRect) { TopRadiusFactor = topFactor, Depth = 1.0f };
				device.Draw(m);
			}

			internal sealed class ShapeDepthComparer : IComparer
			{
				private Vector3d o;

				public ShapeDepthComparer(Graphics3DBase device)
				{
					this.o = device.GetObserverPoint();
				}

				public int Compare(object x, object y)
				{
					if (x == y) return 0;
					ShapeItem xMarker = (ShapeItem)x;
					ShapeItem yMarker = (ShapeItem)y;
					// Orders by vertical distance from the observer, farthest first, since funnel
					// slices are stacked along Y.
					double xDist = Math.Abs(o.Y - xMarker.Center.Y);
					return Math.Sign(Math.Abs(o.Y - yMarker.Center.Y) - xDist);
				}
			}
		}
	}

	internal abstract class SeriesRendererBase
	{
		private ChartLayer layer;
		public abstract void Draw(Graphics3DBase device);
		public abstract int SeriesIndex(SeriesIndexes idx);

		public virtual void Prepare(ChartMeasureDevice device)
		{
		}

		/// <summary>
		/// Returns the list of the series views which should contribute to the axes autoranging and all the subsequent processing.
		/// </summary>
		/// <returns></returns>
		public virtual IEnumerable GetFilteredSeriesColl()
		{
			ArrayList coll = new ArrayList();
			foreach (ChartSeries2 sv in layer.SeriesViews)
			{
				if (sv.Visible)
					coll.Add(sv);
			}
			return coll;
		}

		public virtual bool IsAxisRanged
		{
			get { return true; }
		}

		/// <summary>
		/// Returns the array of legend items corresponding to the given series view.
		/// </summary>
		/// <param name="seriesView">Series view to create the legend items for.</param>
		/// <remarks>Returns null if the series is not to be used in the legend.</remarks>
		public virtual global::LegendItem2[] CreateLegendItems(ChartSeries2 seriesView)
		{
			return null;
		}

		public virtual int[] SeriesIndexA(SeriesIndexes idx)
		{
			int i = SeriesIndex(idx);
			// Returns null instead of an empty array when the index is negative.
			return (i >= 0) ? new int[] { i } : null;
		}

		internal void AttachLayer(ChartLayer layer)
		{
			this.layer = layer;
		}

		protected void ReserveSlots(int ls, int s)
		{
		}

		protected void PutMarkerPosition(int ls, int p, PointF pts)
		{
			Layer.MarkerData.PutPosition(ls, p, pts);
		}

		protected void DrawMarkers(Graphics3DBase device, ChartLayer styleChart)
		{
			Layer.MarkerData.DrawMarkers(device);
		}

		/// <summary>
		/// With per-point styles, one legend entry is made per styled point in ascending point
		/// order, skipping points whose legend text is empty; otherwise a single entry is made for
		/// the series.
		/// </summary>
		protected global::LegendItem2[] CreateLegendMarkers(ChartSeries2 csv, StdLegendMarkers stdlegendMarkers)
		{
			ArrayList coll = new ArrayList();
			Hashtable metainfo = LegendItem2.GetPerPointStyles(csv);

			if (metainfo.Count > 0)
			{
				// sorting points by keys
				int[] positions = new int[metainfo.Count];
				metainfo.Keys.CopyTo(positions, 0);
				Array.Sort(positions);
				foreach (int pos in positions)
				{
					PointStyle smf = metainfo[pos] as PointStyle;
					string mText = LegendItem2.GetLegendText(csv, smf.SeriesStyle as GraphicStyle, pos);
					if (mText.Length>0)
					{
						LegendItem2 item = new LegendItem2(stdlegendMarkers, smf.SeriesStyle as GraphicStyle, mText, smf.Marker);
						coll.Add(item);
					}
				}
			}
			else
			{
				LegendItem2 item = new LegendItem2(stdlegendMarkers, csv, csv.LegendText);
				coll.Add(item);
			}

			return (global::LegendItem2[])coll.ToArray(typeof(global::LegendItem2));
		}

		/// <summary>
		/// Gets a value indicating whether this layer requires entering the clipping state or not.
		/// </summary>
		public virtual bool ClippingRequired
		{
			get { return false; }
		}

		public ChartLayer Layer
		{
			get { return layer; }
		}

		/// <summary>
		/// This function sets the minimum and the maximum value considering the data provider.
		/// </summary>
		/// <param name="dataProvider">Source for client data</param>
		/// <param name="minValue">Minimum data value</param>
		/// <param name="maxValue">Maximum data value</param>
		public virtual void CalcMinMaxValue(DataSeriesWrapper dataProvider, out double minValue, out double maxValue)
		{
			dataProvider.GetMinMax(out minValue, out maxValue);
		}
	}
}
