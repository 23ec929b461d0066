/*
 * Resolves text tokens for a hierarchical point view. A token equal to the field name of an
 * aggregate content encoding is answered from that encoding, and every other token goes to the
 * wrapped token proxy. The path picks the aggregate expression, this point's aggregated value, or
 * the field's label. If the field is also a detail level deeper than the point's depth, no value
 * is produced.
 */
namespace GrapeCity.DataVisualization.Chart
{
	using System.Numerics;
	using System.Collections.Generic;
	using GrapeCity.DataVisualization.TypeScript;
	using GrapeCity.DataVisualization.Options;
	/// <summary>
	/// The _HierarchicalPointViewTokenProxy class.
	/// </summary>
	public class _HierarchicalPointViewTokenProxy : ITokenProxy, IQueryInterface
	{
		/// <summary>
		/// _HierarchicalPointViewTokenProxy constructor.
		/// @param pointView 
		/// @param contentEncodingDefinitions 
		/// @param stringFormatting 
		/// @param tokenProxy 
		/// </summary>
		public _HierarchicalPointViewTokenProxy(IHierarchicalPointView pointView, List<IContentEncodingDefinition> contentEncodingDefinitions, IStringFormatting stringFormatting, ITokenProxy tokenProxy)
		{
			this._pointView = pointView;
			this._stringFormatting = stringFormatting;
			this._contentEncodingDefinitions = contentEncodingDefinitions;
			this._tokenProxy = tokenProxy;
		}

		/// <summary>
		/// getTokenValue
		/// @param token 
		/// @param path 
		/// @param index 
		/// @return 
		/// </summary>
		public IValue getTokenValue(string token, string path, double? index)
		{
			// A null result means either that no aggregate encoding matched or that the match
			// produced nothing. In both cases the inner proxy is asked instead.
			var tokenValue = this._getTokenValueFromContentDefinition(token, this._contentEncodingDefinitions, path);
			if (tokenValue != null)
			{
				return tokenValue;
			}
			else
			{
				return this._tokenProxy.getTokenValue(token, path, index);
			}
		}

		/// <summary>
		/// _getTokenValueFromContentDefinition
		/// @param token 
		/// @param contentEncodingDefinitions 
		/// @param path 
		/// @return 
		/// </summary>
		private IValue _getTokenValueFromContentDefinition(string token, List<IContentEncodingDefinition> contentEncodingDefinitions, string path)
		{
			for (var i = 0; i < contentEncodingDefinitions.Count; i++)
			{
				var contentEncodingDefinition = contentEncodingDefinitions[i];
				if (contentEncodingDefinition is IAggregateContentEncodingDefinition)
				{
					var aggregateContentEncodingDefinition = contentEncodingDefinition as IAggregateContentEncodingDefinition;
					// Only aggregate encodings are checked, and only the first one whose field
					// name equals the token is used.
					if (aggregateContentEncodingDefinition._dataFieldDefinition._dataField._name == token)
					{
						return this._getTokenValueFromAggregateContentEncodingDefinition(aggregateContentEncodingDefinition, path);
					}
				}
			}
			return null;
		}

		/// <summary>
		/// _getTokenValueFromAggregateContentEncodingDefinition
		/// @param aggregateContentEncodingDefinition 
		/// @param path 
		/// @return 
		/// </summary>
		private IValue _getTokenValueFromAggregateContentEncodingDefinition(IAggregateContentEncodingDefinition aggregateContentEncodingDefinition, string path)
		{
			var hierarchicalDetailEncodingDefinition = this._pointView._getHierarchicalPlotView()._getHierarchicalPlotDefinition()._detailDefinition();
			var dataFieldDefinitions = hierarchicalDetailEncodingDefinition != null ? hierarchicalDetailEncodingDefinition._dataFieldDefinitions : null;
			// When the field appears in the detail definition, its position in that list must be
			// below the point's depth. A field missing from the list passes this check.
			if (dataFieldDefinitions != null && dataFieldDefinitions.Count > 0)
			{
				var length = this._pointView._depth();

				for (var i = 0; i < dataFieldDefinitions.Count; i++)
				{
					if (dataFieldDefinitions[i]._dataField.equalsWith(aggregateContentEncodingDefinition._dataFieldDefinition._dataField))
					{
						// Example: with detail fields [A, B, C] and a point at depth 2, field C
						// has index 2, which is not below 2, so null is returned and the inner
						// proxy answers the token.
						if (!(i < length))
						{
							return null;
						}
						break;
					}
				}
			}

			// Any path other than "aggregate", "value" or "name" returns null, which also falls
			// back to the inner proxy.
			if (path == "aggregate")
			{
				var expression = _CastExtension.toAggregateString(aggregateContentEncodingDefinition._aggregate);
				if (expression == null)
				{
					return null;
				}
				return new _DataValueInfo(expression, this._stringFormatting);
			}
			else if (path == "value")
			{
				var value = (this._pointView as IPointView)._getAggregateValue(aggregateContentEncodingDefinition._dataFieldDefinition._dataField, aggregateContentEncodingDefinition._aggregate);
				if (value == null)
				{
					return null;
				}
				return new _DataValueInfo(value, this._stringFormatting);
			}
			else if (path == "name")
			{
				var name = aggregateContentEncodingDefinition._dataFieldDefinition._label;
				if (name == null)
				{
					return null;
				}
				return new _DataValueInfo(name, this._stringFormatting);
			}
			return null;
		}

		/// <summary>
		/// queryInterface
		/// @param name 
		/// @return 
		/// </summary>
		public IQueryInterface queryInterface(string name)
		{
			// Only "ITokenProxy" is answered, and it returns this instance. Any other name gives
			// null.
			if(name == "ITokenProxy")
			{
				return this;
			}
			return null;
		}
		/// <summary>
		/// _HierarchicalPointViewTokenProxy._pointView
		/// </summary>
		private readonly IHierarchicalPointView _pointView;
		/// <summary>
		/// _HierarchicalPointViewTokenProxy._stringFormatting
		/// </summary>
		private readonly IStringFormatting _stringFormatting;
		/// <summary>
		/// _HierarchicalPointViewTokenProxy._contentEncodingDefinitions
		/// </summary>
		private readonly List<IContentEncodingDefinition> _contentEncodingDefinitions;
		/// <summary>
		/// _HierarchicalPointViewTokenProxy._tokenProxy
		/// </summary>
		private readonly ITokenProxy _tokenProxy;
	}
}
