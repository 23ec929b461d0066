/*
 * Builds styles for Sankey drop-off flow points by reusing the flow point style builder and
 * changing only how the node-internal color is applied.
 */
using GrapeCity.DataVisualization;



using GrapeCity.DataVisualization.TypeScript;


using GrapeCity.DataVisualization.Chart;

using GrapeCity.DataVisualization.Options;

namespace GrapeCity.DataVisualization.Chart
{
	public class _SankeyDropOffPointStyleBuilder : _SankeyFlowPointStyleBuilder
	{
		public _SankeyDropOffPointStyleBuilder(bool useSymbolStyle = false, IPointColorBuilder pointColorBuilder = null)
			: base(useSymbolStyle, pointColorBuilder)
		{
		}

		protected override void _applyNodeInternalColor(IStyle style, ISankeyFlowView pointView, GrapeCity.DataVisualization.Options.SankeyColorMode colorMode, GrapeCity.DataVisualization.Options.IDataPointStyleOption nodeStyleOption)
		{
			// Source and Gradient modes take the color option from the source node's internal
			// style; any other mode falls through and leaves the style untouched.
			switch(colorMode)
			{
				case SankeyColorMode.Source:
				case SankeyColorMode.Gradient:
				{
					this._applyNodeColorOption(style, pointView._getSourceNodeView()._internalStyle());
					break;
				}
			}
		}
	}
}
