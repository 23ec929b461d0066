/*
 * Gathers a Sankey chart's encodings: the base color, shape, size, background, lightness, text and
 * tooltip settings, plus the detail and value encoding lists. The category slot is typed as a
 * Sankey category encoding. The lists are stored by reference, so later changes the caller makes
 * to them are visible through this object.
 */
using System.Collections.Generic;

namespace GrapeCity.DataVisualization.Chart
{
	public class _SankeyEncodingsDefinition : _EncodingsDefinition<ISankeyCategoryEncodingDefinition, ILegendDefinition, ILegendDefinition, ILegendDefinition, ILegendDefinition, ILegendDefinition>, ISankeyEncodingsDefinition, IEncodingsDefinition
	{
		private List<IDetailEncodingDefinition> _detailEncodings;

		private List<IValueEncodingDefinition> _valueEncodings;

		public _SankeyEncodingsDefinition(ISankeyCategoryEncodingDefinition categoryEncodingdefinition, List<IDetailEncodingDefinition> detailEncodingDefinitions, List<IValueEncodingDefinition> valueEncodingDefinitions, ILegendDefinition colorEncodingDefinition, ILegendDefinition shapeEncodingDefinition, ILegendDefinition sizeEncodingDefinition, ILegendDefinition backgroundColorEncodingDefinition, ILegendDefinition lightnessEncodingDefinition, List<IContentEncodingDefinition> textEncodingDefinitions, List<IContentEncodingDefinition> tooltipEncodingDefinitions)
			: base(categoryEncodingdefinition, colorEncodingDefinition, shapeEncodingDefinition, sizeEncodingDefinition, backgroundColorEncodingDefinition, lightnessEncodingDefinition, textEncodingDefinitions, tooltipEncodingDefinitions)
		{
			this._detailEncodingDefinitions = detailEncodingDefinitions;
			this._valueEncodingDefinitions = valueEncodingDefinitions;
		}

		/// <summary>
		/// Because of the generic parameter, the base category is already typed as a Sankey
		/// category encoding, so no cast is needed here.
		/// </summary>
		public ISankeyCategoryEncodingDefinition _getSankeyCategoryEncodingDefinition() => this._categoryEncodingDefinition;

		/// <summary>
		/// The setter is private, so these lists are fixed to the ones passed at construction.
		/// </summary>
		public List<IDetailEncodingDefinition> _detailEncodingDefinitions
		{
			get { return this._detailEncodings; }
			private set { this._detailEncodings = value; }
		}

		public List<IValueEncodingDefinition> _valueEncodingDefinitions
		{
			get { return this._valueEncodings; }
			private set { this._valueEncodings = value; }
		}
	}
}
