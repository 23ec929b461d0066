/*
 * Resolves symbol definitions from option items. Each item is either a plain (Raw) shape or a
 * shape tied to a data value. An item's shape comes from a prefixed content string ("image:" or
 * "path:") or, failing that, from a default definition with the same name. Callers can then pick a
 * definition by cycling index, by name, or by matching a data value against the configured values.
 */
using System.Collections.Generic;
using GrapeCity.DataVisualization.TypeScript;

namespace GrapeCity.DataVisualization.Chart
{
	#region SymbolDefinitionProvider

	public class SymbolDefinitionProvider : ISymbolDefinitionProvider
	{
		#region fields

		private readonly IImageProvider _imageProvider;
		private List<ISymbolDefinition> _symbolDefinitions;
		private List<ISymbolWithDataDefinition> _symbolWithDataDefinitions;

		#endregion
		/// <summary>
		/// With null options, the defaults list becomes the plain list itself and the data list
		/// stays empty. Otherwise, defaults are used only as a name lookup, and any item that
		/// resolves to nothing is silently dropped.
		/// </summary>
		public SymbolDefinitionProvider(List<GrapeCity.DataVisualization.Options.ISymbolItemOption> shapeOptions, List<ISymbolDefinition> defaultSymbolDefinitions, IImageProvider imageProvider)
		{
			this.symbolDefinitions = new List<ISymbolDefinition>();
			this.symbolWithDataDefinitions = new List<ISymbolWithDataDefinition>();
			_imageProvider = imageProvider;

			if (shapeOptions == null)
			{
				this.symbolDefinitions = defaultSymbolDefinitions;
				return;
			}

			this.symbolDefinitions = this._createShapeDefinitions(shapeOptions, defaultSymbolDefinitions);
			this.symbolWithDataDefinitions = this._createShapeWithDataDefinitions(shapeOptions, defaultSymbolDefinitions);
		}
		#region ShapeProvider interface
		public List<ISymbolDefinition> symbolDefinitions
		{
			get { return _symbolDefinitions; }
			private set { _symbolDefinitions = value; }
		}

		public List<ISymbolWithDataDefinition> symbolWithDataDefinitions
		{
			get { return _symbolWithDataDefinitions; }
			private set { _symbolWithDataDefinitions = value; }
		}

		public ISymbolDefinition getSymbolDefinitionWithIndex(double index)
		{
			if (symbolDefinitions.Count == 0)
			{
				return null;
			}

			// Cycles through the definitions. For example, index 5 with 3 definitions yields
			// element 2.
			return symbolDefinitions.get(index % symbolDefinitions.Count);
		}

		public ISymbolDefinition getSymbolDefinitionWithName(string name)
		{
			// Searches the plain definitions before the data-bound ones, so a plain definition
			// wins on a shared name.
			var definitions = symbolDefinitions.concat(symbolWithDataDefinitions.asArray());
			return this._getShapeDefinition(definitions, name);
		}

		public ISymbolDefinition getSymbolDefinitionWithValue(GrapeCity.DataVisualization.Options.DataValueType value)
		{
			foreach (var definition in symbolWithDataDefinitions)
			{
				// Returns the first configured entry whose value matches. Later duplicates are
				// never reached.
				if (_OptionUtility._isDataEqualsConfigData(value, definition.value))
				{
					return definition.symbolDefinition;
				}
			}
			return null;
		}
		#endregion

		#region privated

		private ISymbolDefinition _getShapeDefinition(List<ISymbolDefinition> definitions, string name)
		{
			foreach (var def in definitions)
			{
				// Exact, case-sensitive comparison. The first match wins.
				if (def.type == name)
				{
					return def;
				}
			}
			return null;
		}

		private List<ISymbolDefinition> _createShapeDefinitions(List<GrapeCity.DataVisualization.Options.ISymbolItemOption> options, List<ISymbolDefinition> defaultDefinitions)
		{
			List<ISymbolDefinition> list = new List<ISymbolDefinition>();
			foreach (var item in options)
			{
				// Data items are skipped here and Raw items are skipped in the data list. Any
				// other item type lands in both lists.
				if (item.type == GrapeCity.DataVisualization.Options.SymbolItemType.Data)
				{
					continue;
				}

				var definition = this._redefineShape(item, defaultDefinitions);
				if (definition == null)
				{
					continue;
				}

				list.push(definition);
			}

			return list;
		}

		private List<ISymbolWithDataDefinition> _createShapeWithDataDefinitions(List<GrapeCity.DataVisualization.Options.ISymbolItemOption> options, List<ISymbolDefinition> defaultDefinitions)
		{
			List<ISymbolWithDataDefinition> list = new List<ISymbolWithDataDefinition>();
			foreach (var item in options)
			{
				if (item.type == GrapeCity.DataVisualization.Options.SymbolItemType.Raw)
				{
					continue;
				}

				var definition = this._redefineShape(item, defaultDefinitions);
				if (definition == null)
				{
					continue;
				}

				list.push(new SymbolWithDataDefinition(item.data, definition));
			}

			return list;
		}

		private ISymbolDefinition _redefineShape(GrapeCity.DataVisualization.Options.ISymbolItemOption item, List<ISymbolDefinition> defaultDefines)
		{
			var shape = item.shape;
			if (shape == null)
			{
				return null;
			}

			ISymbolDefinition definition = null;
			// Content takes precedence over the name. If content yields null (unknown prefix or
			// missing image), the name lookup below still runs.
			if (shape.content != null && shape.content != "")
			{
				definition = this._initShape(shape.name, shape.content);
			}

			if (definition == null && shape.name != null && shape.name != "")
			{
				definition = this._getShapeDefinition(defaultDefines, shape.name);
			}

			return definition;
		}

		private ISymbolDefinition _initShape(string symbol, string shape)
		{
			// The prefix ends at the first colon and the rest may contain colons: "image:a:b"
			// gives type "image" and value "a:b". A string with no colon, or nothing after it,
			// throws.
			var match = new RegExp("([^:]+):(.+)", "").exec(shape);
			if (match == null)
			{
				throw new OptionError(ErrorCode.UnexpectedValue, shape);
			}

			var type = match.get(1);
			var str = match.get(2);
			switch (type)
			{
				case "image":
					var imageInfo = _imageProvider.getImageInfo(str);
					if (imageInfo == null)
					{
						// Null here makes the caller fall back to a default definition by name.
						return null;
					}
					return new _ImageSymbolDefinition(symbol, imageInfo);
				case "path":
					IPath path = _PathBuilder._defaultPathBuilder._buildPathFromExpression(str);
					return new PathSymbolDefinition(symbol, path);
				default:
					return null;
			}
		}
		#endregion
	}

	#endregion //SymbolDefinitionProvider
}
