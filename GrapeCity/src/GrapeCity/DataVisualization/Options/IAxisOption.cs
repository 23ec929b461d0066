/*
 * Full set of settings for one chart axis: its type and bound plots, its title and position,
 * labels and templates, scale, range, units, ticks, grids, line styles, scrolling, rules and
 * plugins. Sub-settings are themselves option interfaces, so one axis option forms a tree that
 * shares its text, line and label style types with the rest of the option model.
 */
using GrapeCity.DataVisualization.Chart;
using System.Collections.Generic;

namespace GrapeCity.DataVisualization.Options
{
	public interface IAxisOption : IOption
	{
		AxisType type { get; set; }
		List<string> plots { get; set; }
		string title { get; set; }
		AxisPosition position { get; set; }
		IPlotConfigTooltipOption tooltip { get; set; }
		List<ITrackerOption> trackers { get; set; }
		OverlappingLabels overlappingLabels { get; set; }
		/// <summary>
		/// The label side is nullable, while the axis position above is not.
		/// </summary>
		AxisPosition? labels { get; set; }
		IValueOption min { get; set; }
		IValueOption max { get; set; }
		IFormatOption format { get; set; }
		IValueScaleOption scale { get; set; }
		IStyleOption style { get; set; }
		ITextStyleOption textStyle { get; set; }
		ITextStyleOption hoverStyle { get; set; }
		ILabelStyleOption labelStyle { get; set; }
		ILabelStyleOption titleStyle { get; set; }
		/// <summary>
		/// Major and minor units each pair an optional number with an optional date mode.
		/// </summary>
		IAxisUnitOption majorUnit { get; set; }
		IAxisUnitOption minorUnit { get; set; }
		DateMode? dateMode { get; set; }
		TickMark majorTicks { get; set; }
		TickMark minorTicks { get; set; }
		double majorTickSize { get; set; }
		double minorTickSize { get; set; }
		ILineStyleOption majorTickStyle { get; set; }
		ILineStyleOption minorTickStyle { get; set; }
		bool majorGrid { get; set; }
		bool minorGrid { get; set; }
		ILineStyleOption majorGridStyle { get; set; }
		ILineStyleOption minorGridStyle { get; set; }
		ILineStyleOption lineStyle { get; set; }
		double? origin { get; set; }
		bool reversed { get; set; }
		/// <summary>
		/// Holds a list of optional angles, not a single angle.
		/// </summary>
		List<double?> labelAngle { get; set; }
		bool axisLine { get; set; }
		double logBase { get; set; }
		HAlign? labelAlignment { get; set; }
		IValueOption width { get; set; }
		IValueOption height { get; set; }
		IValueOption maxWidth { get; set; }
		IValueOption maxHeight { get; set; }
		double? viewSize { get; set; }
		bool scrollbarVisible { get; set; }
		TickMark groupGrid { get; set; }
		ILineStyleOption groupGridStyle { get; set; }
		bool useActualMax{get;set;}
		bool useActualMin {get;set;}

        List<IRuleOption> rules {get;set;}
        IUnitLabelOption unitLabel {get;set;}
        double axisPadding { get; set; }

        string labelTemplate { get;set;}
        List<IConfigPluginOption> plugins { get; set; }
        string name { get; set; }
	}
}
