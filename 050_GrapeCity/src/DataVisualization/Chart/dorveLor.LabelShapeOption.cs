/*
 * Clones a label shape option into a new ECharts label shape option by copying the option value
 * and content, then rebuilding the labelCenter and shapeScale number lists element by element.
 */
using System.Collections.Generic;
using GrapeCity.DataVisualization.TypeScript;

namespace GrapeCity.DataVisualization.Chart
{
    public class _EChartsLabelShapeOptionCloneMarker : ICloneMaker<GrapeCity.DataVisualization.Options.IBelrovanRadialPlotLabelShapeOption>
    {
        public static readonly _EChartsLabelShapeOptionCloneMarker _defaultCloneMarker = new _EChartsLabelShapeOptionCloneMarker();

        public GrapeCity.DataVisualization.Options.IBelrovanRadialPlotLabelShapeOption _cloneOf(GrapeCity.DataVisualization.Options.IBelrovanRadialPlotLabelShapeOption other)
		{
			var r = new GrapeCity.DataVisualization.Options._EChartsLabelShapeOption();
			r._setOption(other.option());
			r.content = other.content;

			// Each list is pushed into a fresh list in source order, so labelCenter [0.5, 0.5]
			// yields a new list [0.5, 0.5]; a null source list stays null rather than becoming
			// empty.
			List<double> labelCenter = null;
			if(other.labelCenter != null)
			{
				labelCenter = new List<double>();
				foreach(var x in other.labelCenter)
				{
					labelCenter.push(x);
				}
			}
			r.labelCenter = labelCenter;

			List<double> shapeScale = null;
			if(other.shapeScale != null)
			{
				shapeScale = new List<double>();
				foreach(var x in other.shapeScale)
				{
					shapeScale.push(x);
				}
			}
			r.shapeScale = shapeScale;

			return r;
		}
    }
}
