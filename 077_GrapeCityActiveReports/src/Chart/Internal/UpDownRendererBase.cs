/*
 * Shared base for up/down renderers that draw only the first visible series. DrawLayer picks that
 * series and sets up a MarkerLayer. It calls the subclass's DrawSeries with marker index 0 and
 * registers the filled marker layer with the render context. Subclasses may ask SortItems to order
 * items by horizontal distance from the observer, which needs every item to implement
 * ICenterPoint. They can build a paired up and down legend through CreateLegendItemsUpDown.
 */
using System;
using System.Collections;

using GrapeCity.ActiveReports.Rendering.Components.Chart.Draw;
using GrapeCity.ActiveReports.Rendering.Components.Chart.Items;
using GrapeCity.ActiveReports.Chart.Graphics;

namespace GrapeCity.ActiveReports.Chart.Internal
{
	internal abstract class UpDownRendererBase : ChartSeriesRenderer
	{
		protected enum Direction
		{
			Upswing = 1,
			Downswing = 2
		}

		/// <summary>
		/// Items sorted by HorizontalComparer must implement this, since the comparer casts each
		/// item to it.
		/// </summary>
		internal interface ICenterPoint
		{
			System.Drawing.PointF Center{get;}
		}

		//set to true when is necessary to sort down items to up items
		private readonly bool      zSortOn;

		protected abstract void DrawSeries( ProjectionRenderer device, 
			ChartSeries2 sv, int markerIndex, ref MarkerLayer markerPositions );

		protected UpDownRendererBase(SeriesView layer, bool zSortOn) : base(layer)
		{
			this.zSortOn = zSortOn;
		}

		protected sealed override void DrawLayer( ProjectionRenderer device, ref RenderContext layerDrawContext )
		{		
			ChartSeries2 sv = null;
			// GetFilteredSeriesColl yields at most one series here, and the loop takes it.
			foreach(object obj in GetFilteredSeriesColl())
			{
				sv = (ChartSeries2)obj; // one series only
				break;
			}
			if (sv == null)
			{
				return;
			}

			// we need at least two series
			if (sv.Series.Count >= 2)
			{
				// The marker layer shares the context's z position and scale; DrawSeries fills it
				// before it is tied to the series view and added to the context.
				MarkerLayer markerPositions = new MarkerLayer(Layer, layerDrawContext.zPos,
					layerDrawContext.zScale, false);
				// One extra marker sequence slot is reserved beyond pointCount.
				markerPositions.InitMarkerPositions(seriesCount, 
					pointCount + 1);

				DrawSeries(device, sv, 0, ref markerPositions);

				markerPositions.AddSeriesView(sv);
				layerDrawContext.MarkerLayers.Add( markerPositions );
			}
		}

		/// <summary>
		/// One data series by default; renderers needing a high/low pair override this.
		/// </summary>
		public override int SeriesIndex( GrapeCity.ActiveReports.Rendering.Components.Chart.Draw.SeriesIndexes idx )
		{
			int index = -1;

			switch( idx )
			{
				case GrapeCity.ActiveReports.Rendering.Components.Chart.Draw.SeriesIndexes.Count:
					index = 1;
					break;
				case GrapeCity.ActiveReports.Rendering.Components.Chart.Draw.SeriesIndexes.Value:
				case GrapeCity.ActiveReports.Rendering.Components.Chart.Draw.SeriesIndexes.YValue:
					index = 0;
					break;
				case GrapeCity.ActiveReports.Rendering.Components.Chart.Draw.SeriesIndexes.DataPointIndex:
					index = 1;
					break;				
			}
			return index;
		}
		
		public override System.Collections.IEnumerable GetFilteredSeriesColl()
		{
			ArrayList list = new ArrayList();
			// Stops at the first visible view, so later visible views are not drawn.
			foreach(ChartSeries2 sb in Layer.SeriesViews)
			{
				if (sb.Visible)
				{
					list.Add(sb);
					break;
				}
			}
			return list;
		}

		protected void SortItems(ArrayList list, ProjectionRenderer device)
		{
			// Without zSortOn the list keeps its creation order.
			if( zSortOn )
				list.Sort( new HorizontalComparer(device) );
		}

		protected virtual System.Drawing.Color GetDirectionColor(Direction aDirection)
		{
			// Blue for upswing and any other value, coral for downswing, the same colors the
			// derived renderers use as defaults.
			switch ( aDirection )
			{
				case Direction.Upswing:
					return System.Drawing.Color.Blue;
				case Direction.Downswing:
					return System.Drawing.Color.Coral;
			}
			return System.Drawing.Color.Blue;
		}
		
		public LegendItemBase[] CreateLegendItemsUpDown(GrapeCity.ActiveReports.Rendering.Components.Chart.Items.StdLegendMarkers upMarkerType, GrapeCity.ActiveReports.Chart.Graphics.Line upLine, BackdropElement upBackdrop,
			GrapeCity.ActiveReports.Rendering.Components.Chart.Items.StdLegendMarkers downMarkerType,  GrapeCity.ActiveReports.Chart.Graphics.Line downLine, BackdropElement downBackdrop, string legendText)
		{
			System.Collections.ArrayList items = new System.Collections.ArrayList();

			string title = GrapeCity.ActiveReports.Chart.Globalization.strings.DescriptionUpswingLine;
			LineStyle2 bf = new LineStyle2();
			bf.Line = upLine;
			bf.Backdrop = upBackdrop;
			// Each entry's text is the given legend text, a colon and the localized description,
			// or the description alone when the legend text is empty.
			LegendItemBase legendItem = new LegendItem3(upMarkerType, bf, legendText == string.Empty ? title: legendText + ": " + title, null);
	
			items.Add(legendItem);
			
			string title2 = GrapeCity.ActiveReports.Chart.Globalization.strings.DescriptionDownswingLine;

			LineStyle2 bf2 = new LineStyle2();
			bf2.Line = downLine;
			bf2.Backdrop = downBackdrop;
			LegendItemBase legendItem2 = new LegendItem3(downMarkerType, bf2, legendText == string.Empty ? title2: legendText + ": " + title2, null);

			items.Add(legendItem2);
			
			return items.ToArray(typeof(LegendItemBase)) as LegendItemBase[];
		}

		#region Private Members

		private sealed class HorizontalComparer : IComparer
		{
			private Vector3d observer;

			public HorizontalComparer(ProjectionRenderer device)
			{
				observer = device.GetObserverPoint();
			}

			public int Compare(object x, object y)
			{
				if (x == y)
				{
					return 0;
				}
				UpDownRendererBase.ICenterPoint first = (UpDownRendererBase.ICenterPoint)x;
				UpDownRendererBase.ICenterPoint second = (UpDownRendererBase.ICenterPoint)y;
				// Returns the sign of second's X distance minus first's, so items farther from the
				// observer horizontally sort first and reach the device earlier.
				double vDeltaX1 = (Math.Abs(this.observer.X - first.Center.X));
				vDeltaX1 = Math.Abs(this.observer.X - second.Center.X) - vDeltaX1;
				return Math.Sign(vDeltaX1);
			}
		}
		#endregion
	}
}
