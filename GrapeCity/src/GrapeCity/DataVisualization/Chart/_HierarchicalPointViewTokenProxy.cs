/*
 * Resolves content tokens for a hierarchical point view. A token naming the data field of an
 * aggregate content encoding definition is answered from this point, as that field's label, its
 * aggregate value or the aggregate's name, chosen by the path. Any token that gets no value here,
 * including a matched one whose value comes back null, is passed to the wrapped token proxy.
 */
using System.Collections.Generic;
using GrapeCity.DataVisualization.Options;
using GrapeCity.DataVisualization.TypeScript;

namespace GrapeCity.DataVisualization.Chart
{
	public class _HierarchicalPointViewTokenProxy: ITokenProxy, IQueryInterface {
		private readonly IHierarchicalPointView _pointView;
		private readonly IStringFormatting _stringFormatting;
		private readonly List<IContentEncodingDefinition> _contentEncodingDefinitions;
		private readonly ITokenProxy _tokenProxy;

		public _HierarchicalPointViewTokenProxy(IHierarchicalPointView pointView, List<IContentEncodingDefinition> contentEncodingDefinitions,  IStringFormatting stringFormatting, ITokenProxy tokenProxy){
			this._pointView = pointView;
			this._stringFormatting = stringFormatting;
			this._contentEncodingDefinitions = contentEncodingDefinitions;
			this._tokenProxy = tokenProxy;
		}

		public IValue getTokenValue(string token, string path, double? index)
		{
		    var value = this.FindTokenValue(token, this._contentEncodingDefinitions, path);
		    if (value != null) {
		        return value;
		    }
		    return _tokenProxy.getTokenValue(token, path, index);
		}

		/// <summary>
		/// The first aggregate definition whose field name equals the token decides the result,
		/// even a null one; later definitions are not tried.
		/// </summary>
		IValue FindTokenValue(string token, List<IContentEncodingDefinition> definitions, string path)
		{
			foreach(var definition in definitions)
			{
				if(definition is IAggregateContentEncodingDefinition)
				{
					var aggregateDefinition = definition as IAggregateContentEncodingDefinition;
					if(aggregateDefinition._dataFieldDefinition._dataField._name == token)
					{
						var result = this.GetAggregateTokenValue(aggregateDefinition, path);
						return result;
					}
				}
			}
			return null;
		}

		/// <summary>
		/// If the field is one of the detail levels, it only reports for points deeper than that
		/// level: a field at level 1 yields null at depth 0 or 1 and a value from depth 2 on.
		/// </summary>
		IValue GetAggregateTokenValue(IAggregateContentEncodingDefinition definition, string path)
		{
			var detailDefinition = this._pointView._getHierarchicalPlotView()._getHierarchicalPlotDefinition()._detailDefinition();
			if(detailDefinition != null)
			{
				var fieldDefinitions = detailDefinition._dataFieldDefinitions;
				if(fieldDefinitions != null && fieldDefinitions.Count > 0)
				{
					var depth = this._pointView._depth();
					for(var level = 0; level < fieldDefinitions.Count; level++)
					{
						if(ArrayExtension.get(fieldDefinitions, level)._dataField.equalsWith(definition._dataFieldDefinition._dataField))
						{
							if(!(level < depth)) {
								return null;
							}
							break;
						}
					}
				}
			}
			// Any other path yields null, so the caller falls back to the wrapped proxy.
			switch(path)
			{
				case "name":
				{
					var label = definition._dataFieldDefinition._label;
					if(label == null) {
						return null;
					}
					return new _DataValueInfo(label, this._stringFormatting);
				}
				case "value":
				{
					var value = this._pointView._getAggregateValue(definition._dataFieldDefinition._dataField, definition._aggregate, null);
					if(value == null) {
						return null;
					}
					return new _DataValueInfo(value, this._stringFormatting);
				}
				case "aggregate":
				{
					var aggregateName = _CastExtension.toAggregateString(definition._aggregate);
					if(aggregateName == null) {
						return null;
					}
					return new _DataValueInfo(aggregateName, this._stringFormatting);
				}
			}
			return null;
		}

		/// <summary>
		/// Only the ITokenProxy interface is answered, by this object itself.
		/// </summary>
		public IQueryInterface queryInterface(string name)
		{
			if(name == "ITokenProxy") {
				return this;
			}
			return null;
		}
	}
}
