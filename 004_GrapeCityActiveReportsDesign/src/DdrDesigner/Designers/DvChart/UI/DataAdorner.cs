/*
 * Builds one adorner of glyphs for a chart designer, and changes which glyphs it holds, and in
 * what order, to suit a plot type. The constructor makes six glyphs but adds only series,
 * category, series group and legend to the list. The two gauge glyphs are added only for
 * DateFrequency. Every glyph gets a callback that stores the type it reports in SelectedGlyphType.
 * The Has methods read list membership as SetVisibility last left it.
 */
using GrapeCity.ActiveReports.Design.DdrDesigner.Behavior;
using GrapeCity.ActiveReports.Design.Resources.Ddr;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.Core.ReportItems.Chart.Definition;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart.UI
{
	class DataAdorner
	{
		public PlotGlyphType SelectedGlyphType { get; private set; }
		public Adorner Adorner { get; }
		public SeriesGlyph SeriesGlyph { get; }
		public CategoryGlyph CategoryGlyph { get; }
		public SeriesGroupGlyph SeriesGroupGlyph { get; }
		public LegendSeriesGlyph LegendsGlyph { get; }
		public GaugeLabelsGlyph GaugeLabelsGlyph { get; }
		public GaugePointersGlyph GaugePointersGlyph { get; }
		/// <summary>
		/// The order of the Add calls puts series, category, group and legend at indices 0 to 3,
		/// which are the indices ShowAll inserts back into.
		/// </summary>
		public DataAdorner(DvChartDesigner designer)
		{
			Adorner = new Adorner(designer.BehaviorService);
			SeriesGlyph = new SeriesGlyph(designer, this, type =>
			{
				SelectedGlyphType = type;
			});
			Adorner.Glyphs.Add(SeriesGlyph);
			CategoryGlyph = new CategoryGlyph(designer, this, type =>
			{
				SelectedGlyphType = type;
			});
			Adorner.Glyphs.Add(CategoryGlyph);
			SeriesGroupGlyph = new SeriesGroupGlyph(designer, this, type =>
			{
				SelectedGlyphType = type;
			});
			Adorner.Glyphs.Add(SeriesGroupGlyph);
			LegendsGlyph = new LegendSeriesGlyph(designer, this, type =>
			{
				SelectedGlyphType = type;
			});
			Adorner.Glyphs.Add(LegendsGlyph);
			GaugeLabelsGlyph = new GaugeLabelsGlyph(designer, this, type =>
			{
				SelectedGlyphType = type;
			});
			GaugePointersGlyph = new GaugePointersGlyph(designer, this, type =>
			{
				SelectedGlyphType = type;
			});
		}

		/// <summary>
		/// Turns all three legend flags back on and puts back any removed glyph at index 1, 2 or 3,
		/// giving each plot type the same starting set.
		/// </summary>
		void ShowAll()
		{
			LegendsGlyph.ShowColor = true;
			LegendsGlyph.ShowShape = true;
			LegendsGlyph.ShowSize = true;
			if (!Adorner.Glyphs.Contains(CategoryGlyph))
				Adorner.Glyphs.Insert(1, CategoryGlyph);
			if (!Adorner.Glyphs.Contains(SeriesGroupGlyph))
				Adorner.Glyphs.Insert(2, SeriesGroupGlyph);
			if (!Adorner.Glyphs.Contains(LegendsGlyph))
				Adorner.Glyphs.Insert(3, LegendsGlyph);
		}

		internal void SetVisibility(PlotType plotType)
		{
			ShowAll();
			// After DateFrequency the list is [pointers, series, labels], and ShowAll makes it
			// [pointers, category, group, legend, series, labels]. Moving series to index 0 and
			// removing the gauge glyphs below leaves [series, category, group, legend]. This also
			// undoes the DateFrequency header, icon and bottom drawing.
			if (Adorner.Glyphs.Contains(SeriesGlyph))
			{
				Adorner.Glyphs.Remove(SeriesGlyph);
				SeriesGlyph.SetHeader(Resources.Ddr.Resources.SeriesGlyphLabel);
				SeriesGlyph.SetIcon(CommonResources.DvChartValues);
				SeriesGlyph.DrawAtBottom = false;
				Adorner.Glyphs.Insert(0, SeriesGlyph);
			}
			if (Adorner.Glyphs.Contains(GaugeLabelsGlyph))
				Adorner.Glyphs.Remove(GaugeLabelsGlyph);
			if (Adorner.Glyphs.Contains(GaugePointersGlyph))
				Adorner.Glyphs.Remove(GaugePointersGlyph);
			// Each case only removes glyphs or clears legend flags from the full set. Bubble,
			// Funnel and any type not listed keep everything.
			switch (plotType)
			{
				case PlotType.Bar:
				case PlotType.Column:
				case PlotType.Point:
				case PlotType.Radar:
				case PlotType.RadarColumn:
				case PlotType.RadarLine:
				case PlotType.Stock:
				case PlotType.Step:
				case PlotType.StepArea:
				case PlotType.Ohlc:
					LegendsGlyph.ShowShape = false;
					LegendsGlyph.ShowSize = false;
					break;
				case PlotType.Box:
				case PlotType.HiLo:
				case PlotType.Histogram:
					if (Adorner.Glyphs.Contains(CategoryGlyph))
						Adorner.Glyphs.Remove(CategoryGlyph);
					LegendsGlyph.ShowShape = false;
					LegendsGlyph.ShowSize = false;
					break;
				case PlotType.Pie:
				case PlotType.Donut:
					LegendsGlyph.ShowSize = false;
					break;
				case PlotType.Line:
				case PlotType.Spline:
					LegendsGlyph.ShowShape = false;
					break;
				case PlotType.Unknown:
				case PlotType.Area:
				case PlotType.Email:
					if (Adorner.Glyphs.Contains(SeriesGroupGlyph))
						Adorner.Glyphs.Remove(SeriesGroupGlyph);
					if (Adorner.Glyphs.Contains(LegendsGlyph))
						Adorner.Glyphs.Remove(LegendsGlyph);
					break;
				case PlotType.Bubble:
				case PlotType.Funnel:
					break;
				// Swaps to a gauge layout of pointers, series and labels in that order, with
				// series drawn at the bottom under a ranges header.
				case PlotType.DateFrequency:
					if (Adorner.Glyphs.Contains(SeriesGlyph))
						Adorner.Glyphs.Remove(SeriesGlyph);
					if (Adorner.Glyphs.Contains(SeriesGroupGlyph))
						Adorner.Glyphs.Remove(SeriesGroupGlyph);
					if (Adorner.Glyphs.Contains(CategoryGlyph))
						Adorner.Glyphs.Remove(CategoryGlyph);
					if (Adorner.Glyphs.Contains(LegendsGlyph))
						Adorner.Glyphs.Remove(LegendsGlyph);
					SeriesGlyph.DrawAtBottom = true;
					SeriesGlyph.SetHeader(Resources.Ddr.Resources.GaugeRangesGlyphLabel);
					SeriesGlyph.SetIcon(Resources.SmartPanels.ChartHome.Ranges_16);
					Adorner.Glyphs.Add(GaugePointersGlyph);
					Adorner.Glyphs.Add(SeriesGlyph);
					Adorner.Glyphs.Add(GaugeLabelsGlyph);
					break;
			}
		}

		/// <summary>
		/// These report true only for glyphs still in the list, so their answers depend on the last
		/// SetVisibility call.
		/// </summary>
		internal bool HasCategories() => Adorner.Glyphs.Contains(CategoryGlyph);

		internal bool HasSeriesGroupings() => Adorner.Glyphs.Contains(SeriesGroupGlyph);

		internal bool HasLegends() => Adorner.Glyphs.Contains(LegendsGlyph);
	}
}
