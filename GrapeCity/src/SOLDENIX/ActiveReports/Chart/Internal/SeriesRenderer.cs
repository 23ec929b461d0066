/*
 * Base for chart series renderers: it keeps the label layer model, filters its series to the
 * enabled ones and builds legend entries. Subclasses draw series and map hit indexes. Legend
 * entries come from walking a series' points, preferring per-point style slots and falling back to
 * the series' own style and name.
 */
using System.Collections;

namespace GrapeCity.ActiveReports.Chart.Internal
{
	abstract class SeriesRenderer
	{
		public abstract void DrawSeries(GraphicsStateBase graphics, ref SeriesData data);

		public abstract int GetSeriesIndex(GrapeCity.ActiveReports.Rendering.Components.Chart.Draw.SeriesIndexes  indexes);

		protected SeriesRenderer(LabelLayer model)
		{
			this.model = model;
		}

		/// <summary>
		/// Copies enabled series into a new list in the model's order; disabled series are skipped,
		/// so positions here need not match model positions.
		/// </summary>
		public virtual System.Collections.IEnumerable GetVisibleSeries()
		{
			System.Collections.ArrayList list = new System.Collections.ArrayList();
			foreach (SeriesDescriptor series in this.Model.Series)
			{
				if (series.Enabled)
				{
					list.Add(series);
				}
			}
			return list;
		}

		public virtual bool ShowsLegend
		{
			get
			{
				return true;
			}
		}

		public virtual LegendMarker[] GetLegendItems(SeriesDescriptor series)
		{
			return null;
		}

		/// <summary>
		/// The style is cast with as, so any style that is not a LineStyle2 reaches the legend
		/// marker as null.
		/// </summary>
		public virtual LegendMarker CreateLegendItem(GrapeCity.ActiveReports.Rendering.Components.Chart.Items.StdLegendMarkers kind, ElementStyle style, string text, SeriesMarker marker)
		{
			return new LegendMarker2(kind, style as LineStyle2, text, marker);
		}

		public virtual int[] GetSeriesIndexes(GrapeCity.ActiveReports.Rendering.Components.Chart.Draw.SeriesIndexes indexes)
		{
			// A negative index means no series and yields null rather than an empty array.
			int index = this.GetSeriesIndex(indexes);
			if (index >= 0)
			{
				return new int[]
				{
					index
				};
			}
			return null;
		}

		protected LegendMarker[] BuildLegendItems(SeriesDescriptor series, GrapeCity.ActiveReports.Rendering.Components.Chart.Items.StdLegendMarkers kind)
		{
			return this.CollectLegendItems(series, kind);
		}

		/// <summary>
		/// A selected series gets one entry per shown point. Other series get entries only for
		/// points with a visible per-point slot, or else a single entry for the whole series.
		/// Points run from 0 up to MinimumGap, and hidden rows are skipped.
		/// </summary>
		protected LegendMarker[] CollectLegendItems(SeriesDescriptor series, GrapeCity.ActiveReports.Rendering.Components.Chart.Items.StdLegendMarkers kind)
		{
			System.Collections.ArrayList items = new System.Collections.ArrayList();
			if (series.Selected)
			{
				LabelLayer owner = series.Owner;
				// When Owner is null or bolz is false, this branch adds nothing and an empty array
				// is returned.
				if (owner != null && series.Options.bolz)
				{
					for (int point = 0; point < series.MinimumGap; point++)
					{
						if (!series.boro.IsRowHidden(point))
						{
							ElementStyle style = null;
							string text = string.Empty;
							SeriesMarker marker = null;
							if (series.Options.aixz(point))
							{
								StyleSlot slot = series.Options[point];
								// A point whose slot marker is hidden gets no legend entry at all.
								if (!slot.Marker.Visible)
								{
									continue;
								}
								if (slot != null && slot.Marker is LineStyle2)
								{
									style = slot.Marker;
									text = slot.Marker.Label;
									marker = slot.Style;
								}
							}
							// The label falls back from the slot label to the series label and
							// then to a resource string, before FormatLabel applies the point.
							if (text.Length <= 0)
							{
								text = series.StyleLabel;
							}
							if (text.Length <= 0)
							{
								text = ResourceStringTable.GetResourceString(7736);
							}
							string label = this.Model.FormatLabel(series, point, text);
							// A missing slot style or marker falls back to the series' own style
							// and marker kind.
							LegendMarker item = this.CreateLegendItem(kind, (style == null) ? series.Style : style, label, (marker == null) ? series.MarkerKind : marker);
							items.Add(item);
						}
					}
				}
			}
			else
			{
				if (series.Owner != null && series.Options.bolz)
				{
					for (int point = 0; point < series.MinimumGap; point++)
					{
						if (series.Options.aixz(point) && !series.boro.IsRowHidden(point))
						{
							StyleSlot slot = series.Options[point];
							if (slot != null && slot.Marker is LineStyle2 && slot.Marker.Visible)
							{
								string text = slot.Marker.Label;
								if (text.Length <= 0)
								{
									text = series.StyleLabel;
								}
								if (text.Length <= 0)
								{
									text = ResourceStringTable.GetResourceString(7736);
								}
								string label = this.Model.FormatLabel(series, point, text);
								LegendMarker item = this.CreateLegendItem(kind, slot.Marker, label, slot.Style);
								items.Add(item);
							}
						}
					}
				}
				// Ensures an unselected series still appears in the legend, named by its label or,
				// failing that, its Tag.
				if (items.Count == 0)
				{
					LegendMarker item = this.CreateLegendItem(kind, series.Style, SeriesRenderer.GetSeriesName(series), series.MarkerKind);
					items.Add(item);
				}
			}
			return items.ToArray(typeof(LegendMarker)) as LegendMarker[];
		}

		protected static string GetSeriesName(SeriesDescriptor series)
		{
			string name = series.StyleLabel;
			// Both null and empty labels fall back to Tag.
			if (name == null || name.Length <= 0)
			{
				name = series.Tag;
			}
			return name;
		}

		public LabelLayer Model
		{
			get
			{
				return this.model;
			}
		}

		readonly LabelLayer model;
	}
}
