/*
 * Base for renderers that give each visible series of a layer its own depth plane along Z.
 * BeginGroup saves the device plane, sizes the series from GetSeriesWidth and moves to the back of
 * the layer's depth band. DrawSeries calls OffsetSeriesPlane before each visible series, splits
 * its values into runs and passes each run to DrawFillPath and DrawLinePath, which subclasses
 * override. EndGroup restores the saved plane, so BeginGroup must come first.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using Vector3d = GrapeCity.ActiveReports.Rendering.Components.Chart.Graphics.Vector3d;
using AxisDirection = GrapeCity.ActiveReports.Rendering.Components.Chart.Items.AxisDirection;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
	internal abstract class ClusteredSeriesRenderer : ChartLayoutBase
	{
        #region Fields and properties

        /// <summary>
        /// Holds the device plane saved by BeginGroup until EndGroup puts it back.
        /// </summary>
        private Vector3d planeOrigin;
		private Vector3d currentPlane;
		/// <summary>
		/// Scale applied to series widths; it stays 1 when the widths fit the depth band and
		/// shrinks below 1 when they do not.
		/// </summary>
		private float widthFactor;
		private float seriesGap;
		/// <summary>
		/// NaN by default; DrawSeries turns it into the baseline that fill paths close down to
		/// through BarSeriesRendererBase.getHoleValue.
		/// </summary>
		private double holeValue = double.NaN;
		private bool drawBackToFront;
		protected float WidthFactor
		{
			get
			{
				return this.widthFactor;
			}
		}

		public double HoleValue
		{
			get
			{
				return this.holeValue;
			}
			set
			{
				this.holeValue = value;
			}
		}

		protected bool DrawBackToFront
		{
			get
			{
				return this.drawBackToFront;
			}
			set
			{
				this.drawBackToFront = value;
			}
		}

        #endregion
        
        #region Constructors

        public ClusteredSeriesRenderer()
        {}

        public ClusteredSeriesRenderer(bool drawBackToFront)
        {
			this.drawBackToFront = drawBackToFront;
        }

        #endregion
        
        #region Drawing
        
        protected sealed override void DrawSeries(Graphics3DBase device, ChartLayer layer)
		{
			this.BeginGroup(device, layer);
			ChartAxis axisX = layer.AxisX;
			ChartAxis axisY = layer.AxisY;
			this.ReserveSlots(this.visibleSeriesCount, this.qty);
			// The slot index counts down when drawing back to front. Because the views are then
			// also walked in reverse, each visible series gets the same slot number in either
			// order.
			int i = this.drawBackToFront ? this.visibleSeriesCount - 1 : 0;
			int count = layer.SeriesViews.Count;
            double qHoleValue = BarSeriesRendererBase.getHoleValue(HoleValue, axisX, axisY);
			for (int j = 0; j < count; j++)
			{
				ChartSeries2 view = layer.SeriesViews[this.drawBackToFront ? count - j - 1 : j];
				if (view.Visible)
				{
					this.OffsetSeriesPlane(device, layer, view, i);
					DataSeriesWrapper series = view.Series;
					List<PointF> list = new List<PointF>(series.Count);
					List<PointF> list2 = new List<PointF>(series.Count + 2);
					PointF t1 = PointF.Empty;
					var flag = true;
					var isYTrending = Layer.AxisX.AxisDirection == AxisDirection.Y;
					using (new DrawingScope(view.ControlMouseHandler, device, new DrawParams(-1, axisX)))
					{
						// Each entry pairs the midpoint of the point's X bounds with its value or
						// null. Null points are kept only when the layer has a single series view;
						// otherwise they are dropped and the rest sorted by X.
						var wdata = new List<Tuple<float, double?>>(qty);
						for (int k = 0; k < qty; k++)
						{
							var idx = firstIndex + k;
							float start, end;
							Layer.AxisX.GetPointBounds(idx, out start, out end);
							if (!series.IsNull(idx) || count == 1)
							{
								wdata.Add(
									new Tuple<float, double?>((start + end) / 2, !series.IsNull(idx) ? series[idx] : (double?) null));
							}
						}
						if (count > 1)
						{
							wdata = wdata.OrderBy(a0 => a0.Item1).ToList();
						}
						double? z = 0.0;
						// The loop runs one past the end so that k == wdata.Count closes a run
						// that is still open.
						for (int k = 0; k <= wdata.Count; k++)
						{
							if ((!flag && k == wdata.Count) || (k < wdata.Count && wdata[k].Item2 == null))
							{
								// The fill polygon is closed by dropping from the last point to
								// the baseline. For values 3 and 5 over a baseline of 0 the fill
								// list becomes (x0,0), (x0,3), (x1,5), (x1,0) in world units.
								if (z != qHoleValue)
								{
									if (!isYTrending)
									{
										list2.Add(new PointF(t1.X, axisY.ToWorldFromValue(qHoleValue)));
									}
									else
									{
										list2.Add(new PointF(axisY.ToWorldFromValue(qHoleValue), t1.Y));
									}
								}
								DrawFillPath(device, list2, view);
								DrawLinePath(device, list, view);
								flag = true;
								list2.Clear();
								list.Clear();
							}
							if (k != wdata.Count)
							{
								var tuple = wdata[k];
								if (tuple.Item2 != null)
								{
									float item = tuple.Item1;
									z = tuple.Item2;
									if (!isYTrending)
									{
										t1 = new PointF(item, Layer.AxisY.ToWorldFromValue(tuple.Item2.Value));
									}
									else
									{
										t1 = new PointF(Layer.AxisY.ToWorldFromValue(tuple.Item2.Value), item);
									}
									// The first point of a run opens the fill at the baseline,
									// unless its value already equals the hole value.
									if (flag)
									{
										if (tuple.Item2 != qHoleValue)
										{
											list2.Add(!isYTrending ? new PointF(t1.X, axisY.ToWorldFromValue(qHoleValue)) : new PointF(axisY.ToWorldFromValue(qHoleValue), t1.Y));
										}
										flag = false;
									}
									PutMarkerPosition(i, k, t1);
									list2.Add(t1);
									list.Add(t1);
								}
							}
						}
					}
					this.DrawSeriesMarkers(device, layer, view, i);
					i += ((!this.drawBackToFront) ? 1 : -1);
				}
			}
			this.EndGroup(device, layer);
		}

        #endregion

        #region Protected methods

        /// <summary>
        /// Example with pxk*pxj = 100: widths 30 and 30 leave 40 free, so the gap is 40/3 and the
        /// factor is 1. Widths 80 and 40 overflow, so the factor is 100/120 and the gap is 0. Both
        /// the sum and the gap divisor include every series view, visible or not.
        /// </summary>
        protected void BeginGroup(Graphics3DBase device, ChartLayer layer)
		{
			this.planeOrigin = device.PlaneOrigin;
			float totalWidth = 0f;
			foreach (ChartSeries2 view in layer.SeriesViews)
			{
				totalWidth += this.GetSeriesWidth(view);
			}
			float freeSpace = layer.pxk * layer.pxj - totalWidth;
			if (freeSpace < 0f)
			{
				this.widthFactor = (layer.pxk * layer.pxj) / totalWidth;
				this.seriesGap = 0f;
			}
			else
			{
				this.widthFactor = 1f;
				this.seriesGap = freeSpace / (layer.SeriesViews.Count + 1);
			}
			this.currentPlane = this.planeOrigin;
			// The walk starts at the back edge, half the depth band behind the saved origin.
			this.currentPlane.Z -= layer.pxk * layer.pxj / 2f;
			device.SetPlane(this.currentPlane, Vector3d.OrtX, Vector3d.OrtY);
		}

		protected void EndGroup(Graphics3DBase device, ChartLayer layer)
		{
			device.SetPlane(this.planeOrigin, Vector3d.OrtX, Vector3d.OrtY);
		}

		protected void OffsetSeriesPlane(Graphics3DBase device, ChartLayer layer, ChartSeries2 view, int seriesIndex)
		{
			// Each call moves the plane forward by one gap plus the series' scaled width.
			this.currentPlane.Z += this.seriesGap + (this.widthFactor * this.GetSeriesWidth(view));
			device.SetPlane(this.currentPlane, Vector3d.OrtX, Vector3d.OrtY);
		}

		protected void DrawSeriesMarkers(Graphics3DBase device, ChartLayer layer, ChartSeries2 view, int seriesIndex)
		{
			this.Layer.MarkerData.DrawMarkers(device, view, seriesIndex, null);
        }

        #endregion
        
        #region Protected virtual methods
        
        /// <summary>
        /// A width of 0 makes BeginGroup split the whole band into equal gaps.
        /// </summary>
        protected virtual float GetSeriesWidth(ChartSeries2 view)
		{
			return 0f;
		}

		protected virtual void DrawLinePath(Graphics3DBase device, List<PointF> points, ChartSeries2 view)
        {}

		protected virtual void DrawFillPath(Graphics3DBase device, List<PointF> points, ChartSeries2 view)
        {}

        #endregion
    }
}
