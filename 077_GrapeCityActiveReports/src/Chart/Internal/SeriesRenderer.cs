/*
 * Base for series renderers: it holds the SeriesView being drawn, declares the drawing and
 * series-index entry points, and supplies shared legend building. BuildLegendItems produces either
 * one item per non-empty point or items for points with their own style. It falls back to a single
 * series item, and each text is expanded through the layer's label formatting.
 */
using System.Collections;

using GrapeCity.ActiveReports.Chart.Graphics;
using GrapeCity.ActiveReports.Rendering.Components.Chart.Draw;
using GrapeCity.ActiveReports.Rendering.Components.Chart.Items;

namespace GrapeCity.ActiveReports.Chart.Internal
{
	internal abstract class SeriesRenderer
	{
		#region Private Members

		private readonly SeriesView layer;

		#endregion
		#region Construction

		protected SeriesRenderer(SeriesView layer)
		{
			this.layer = layer;
		}

		#endregion
		#region Abstract Methods

		public abstract void Draw( ProjectionRenderer device, ref RenderContext layerDrawContext );
		public abstract int SeriesIndex( SeriesIndexes idx );

		#endregion
		#region Virtual Methods

		/// <summary>
		/// Every visible series view of the layer, in layer order.
		/// </summary>
		public virtual IEnumerable GetFilteredSeriesColl()
		{
			ArrayList list = new ArrayList();

			foreach( ChartSeries2 view in Layer.SeriesViews )
			{
				if ( view.Visible )
					list.Add(view);
			}

			return list;
		}

		public virtual bool IsAxisRanged
		{
			get{ return true; }
		}

		public virtual LegendItemBase[] CreateLegendItems(ChartSeries2 seriesView)
		{
			return null;
		}

		public virtual LegendItemBase CreateLegendItem( StdLegendMarkers markerStyle,
			StyleBase seriesStyle, string text, SeriesMarker marker )
		{
			// A style that is not a LineStyle2 reaches LegendItem3 as null.
			return new LegendItem3( markerStyle,
				seriesStyle as LineStyle2, text, marker );
		}

		/// <summary>
		/// Wraps SeriesIndex in a one-element array, or returns null when the index is negative.
		/// </summary>
		public virtual int[] SeriesIndexA( SeriesIndexes idx )
		{
			int index = SeriesIndex(idx);
			if( index >= 0)
			{
				return new int[]{ index };
			}
			return null;
		}

		#endregion
		#region Non-Virtual Methods

		protected LegendItemBase[] CreateLegendItemsWithMarker(ChartSeries2 seriesView, StdLegendMarkers markerType)
		{
			return BuildLegendItems( seriesView, markerType );
		}

		protected LegendItemBase[] BuildLegendItems( ChartSeries2 sv,
			StdLegendMarkers stdMarkerType )
		{
			ArrayList items = new ArrayList();
			// With LegendPerPoints every non-empty point gets an item even without a style of its
			// own, in which case the series style and marker are used.
			if (sv.LegendPerPoints)
			{
				if ( sv.Layer != null )
				{
					for ( int i = 0; i < sv.PointCount; i++ )
					{
						// Skip the empty points, because they always have default colors.
						if(!sv.Series.IsEmpty(i))
						{
							StyleBase	seriesStyle = null;
							string text = string.Empty;
							SeriesMarker marker = null;

							// A point style with DisplayInLegend off drops the point; a LineStyle2
							// point style supplies its own legend text and marker.
							if ( sv.Point.IsStyleSpecified( i ) )
							{
								PointStyle vStyle = sv.Point[ i ];
								if (!vStyle.SeriesStyle.DisplayInLegend)
								{
									continue;
								}
								if ( vStyle != null && vStyle.SeriesStyle is LineStyle2)
								{
									seriesStyle = vStyle.SeriesStyle;
									text = vStyle.SeriesStyle.LegendText;
									marker = vStyle.Marker;
								}
							}

							// Text falls back from the point's legend text to the series legend
							// text to "{Value}" and is then formatted for point i.
							if ( text.Length <= 0 )
								text = sv.LegendText;

							if ( text.Length <= 0 )
								text = "{Value}";

							string newText = Layer.GetLabelText( sv, i, text );
			
							LegendItemBase item = CreateLegendItem(
								stdMarkerType, seriesStyle == null ? sv.Style : seriesStyle,
								newText, marker == null ? sv.Marker : marker );
							items.Add(item);
						}
					}
				}
			}
			else
			{
			    // Per-point legend items.
			    if ( sv.Layer != null && sv.Point.HasPerPointStyles )
			    {
				    for ( int i = 0; i < sv.PointCount; i ++ )
				    {
						// Skip the values we didn't specify a style for, and skip the empty points.
					    if ( sv.Point.IsStyleSpecified( i ) && !sv.Series.IsEmpty(i))
					    {
						    PointStyle	vStyle = sv.Point[i];
						    if ( vStyle != null && vStyle.SeriesStyle is LineStyle2 && vStyle.SeriesStyle.DisplayInLegend == true)
						    {
							    string text = vStyle.SeriesStyle.LegendText;

							    if ( text.Length <= 0 )
								    text = sv.LegendText;

							    if ( text.Length <= 0 )
								    text = "{Value}";

							    string newText = Layer.GetLabelText( sv, i, text );
			
							    LegendItemBase item = CreateLegendItem(stdMarkerType, vStyle.SeriesStyle, newText, vStyle.Marker);
							    items.Add(item);
						    }
					    }
				    }
			    }

			    // Series legend item.
			    if ( items.Count == 0 )
			    {
				    // The series item appears only when no per-point item was produced, and it
				    // uses the series style, marker and label.
				    LegendItemBase item = CreateLegendItem( stdMarkerType, sv.Style, 
					    GetSeriesLabel(sv), sv.Marker );
				    items.Add(item);
			    }
			}

			return items.ToArray( typeof(LegendItemBase) ) as LegendItemBase[];
		}

		protected static string GetSeriesLabel( ChartSeries2 series )
		{
			// Legend Text
			string name = series.LegendText;
			// Falls back to the series name when the legend text is null or empty.
			if ( name == null || name.Length <= 0 )
				name = series.Name;

			return name;
		}

		#endregion
		#region Public Properties

		public SeriesView Layer
		{
			get{ return layer; }
		}

		#endregion
	}
}
