/*
 * Extends the high-low-open-close stock encoding with an x-field encoding and exposes it through
 * the xy-style interface so callers can read the x field.
 */
namespace GrapeCity.DataVisualization.Chart
{
	public class _XyHlocStockValueEncodingDefinition : _HlocStockValueEncodingDefinition, IXyStyleValueEncodingDefinition
	{
		/// <summary>
		/// Set once in the constructor and returned unchanged by _getXFieldEncodingDefinition.
		/// </summary>
		private readonly IXFieldEncodingDefinition _dimensionDefinition;
		public _XyHlocStockValueEncodingDefinition(IPlotDefinition plotDefinition, IXFieldEncodingDefinition dimensionDefinition, INumberDataFieldDefinition highField, INumberDataFieldDefinition lowField, INumberDataFieldDefinition openField, INumberDataFieldDefinition closeField, bool excludeNulls) :
			base(plotDefinition, highField, lowField, openField, closeField, excludeNulls)
		{
			_dimensionDefinition = dimensionDefinition;
		}
		public IXFieldEncodingDefinition _getXFieldEncodingDefinition()
		{
			return _dimensionDefinition;
		}

		public override bool equalsWith(IEncodingDefinition definition)
		{
			if (this == definition)
			{
				return true;
			}
			if (!base.equalsWith(definition))
			{
				return false;
			}
			if (!(definition is IXyStyleValueEncodingDefinition))
			{
				return false;
			}
			var encodingDefinition = (IXyStyleValueEncodingDefinition)definition;
			// Two definitions are equal only when the base comparison passes, the other one is
			// xy-style, and their x-field encodings compare equal.
			return _getXFieldEncodingDefinition().equalsWith(encodingDefinition._getXFieldEncodingDefinition());
		}
	}
}
