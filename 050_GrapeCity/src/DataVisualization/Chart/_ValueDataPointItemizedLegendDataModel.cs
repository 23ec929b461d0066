/*
 * Data-point itemized legend model built from a single data-field encoding definition. The
 * constructor passes the definition, option and optional adopter straight to the base class. It
 * adds a settable symbol definition iterator, which stays null until something assigns it.
 */
using GrapeCity.DataVisualization.Options;
using GrapeCity.DataVisualization.TypeScript;
using Dt = GrapeCity.DataVisualization.Chart.DataModel;
using Rd = GrapeCity.DataVisualization.Chart.RenderingData;

namespace GrapeCity.DataVisualization.Chart
{
	public class _ValueDataPointItemizedLegendDataModel : _DataPointItemizedLegendDataModel
	{
		private ISymbolDefinitionIterator __Member_PrefixUnderscoresSOnly__symbolDefinitionIterator;

		public ISymbolDefinitionIterator __symbolDefinitionIterator 
        {
			get
            {
				return this.__Member_PrefixUnderscoresSOnly__symbolDefinitionIterator;
			}
			set
            {
				this.__Member_PrefixUnderscoresSOnly__symbolDefinitionIterator = value;
			}
		}

		public _ValueDataPointItemizedLegendDataModel(DataModel._SingleDataFieldLegendEncodingDefinition encodingDefinition,  ILegendOption legendOption, ILegendAdopter adopter = null):base( encodingDefinition,  legendOption,  adopter) {
		}
	}
}
