/*
 * Resolves chart symbol definitions from symbol item options, falling back to a supplied default
 * list. The constructor splits the options into two lists: plain definitions, picked by cyclic
 * index, and data-bound definitions, picked by matching a data value. Both lists can also be
 * searched by type name. Each option's shape is resolved by parsing its content string as a path
 * or an image, or else by matching its name against the defaults, and options that resolve to
 * nothing are dropped.
 */
using GrapeCity.DataVisualization.Options;
using GrapeCity.DataVisualization.TypeScript;
using System.Collections.Generic;
namespace GrapeCity.DataVisualization.Chart
{
    public class SymbolDefinitionProvider:ISymbolDefinitionProvider
    {
        /// <summary>
        /// When no options are given, the defaults become the plain list and the data-bound list
        /// stays empty. A content string that lacks a colon-separated type makes this constructor
        /// throw OptionError.
        /// </summary>
        public SymbolDefinitionProvider(List<ISymbolItemOption> shapeOptions, List<ISymbolDefinition> defaultSymbolDefinitions, IImageProvider imageProvider)
        {
            symbolDefinitions = new List<ISymbolDefinition>();
            symbolWithDataDefinitions = new List<ISymbolWithDataDefinition>();
            _imageProvider = imageProvider;
            if(shapeOptions == null)
            {
                symbolDefinitions = defaultSymbolDefinitions;
                return;
            }

            symbolDefinitions = getSymbolDefinitionsFromShapeOptions(shapeOptions, defaultSymbolDefinitions);
            symbolWithDataDefinitions = getSymbolWithDataDefinitionsFromShapeOptions(shapeOptions, defaultSymbolDefinitions);
        }

        private readonly IImageProvider _imageProvider;
        private List<ISymbolDefinition> _symbolDefinitions;
        public List<ISymbolDefinition> symbolDefinitions {
            get { return _symbolDefinitions; }
            private set { _symbolDefinitions = value; }
        }
        private List<ISymbolWithDataDefinition> _symbolWithDataDefinitions;
        public List<ISymbolWithDataDefinition> symbolWithDataDefinitions {
            get { return _symbolWithDataDefinitions; }
            private set { _symbolWithDataDefinitions = value; }
        }
        /// <summary>
        /// Cycles through the plain definitions, so index 5 with 3 definitions gives 5 % 3 = 2. An
        /// empty list returns null before the modulo is taken.
        /// </summary>
        public ISymbolDefinition getSymbolDefinitionWithIndex(double index){
            if(symbolDefinitions.Count ==0)
            {
                return null;
            }
            return symbolDefinitions.@get(index % symbolDefinitions.Count);
        }
        public ISymbolDefinition getSymbolDefinitionWithName(string name)
        {
            // Plain definitions come first in the combined list, so one of them wins over a
            // data-bound definition with the same type name.
            var currentSymbolDefinitions = symbolDefinitions.concat(symbolWithDataDefinitions.asArray<ISymbolDefinition>());
            return _getSymbolDefinitionWithName(currentSymbolDefinitions, name);

        }
        public ISymbolDefinition getSymbolDefinitionWithValue(DataValueType value)
        {
            // The first data-bound entry whose configured value matches wins, and null is returned
            // when none matches.
            foreach(var obj in symbolWithDataDefinitions)
            {
                if (_OptionUtility._isDataEqualsConfigData(value, obj.value))
                {
                    return obj.symbolDefinition;
                }
            }
            return null;
        }
        private ISymbolDefinition _getSymbolDefinitionWithName(List<ISymbolDefinition> definitions, string name)
        {
            // Compares each definition's type with the name exactly and returns the first match,
            // or null if there is none.
            foreach (var definition in definitions)
            {
                if(definition.type == name)
                {
                    return (definition);
                }
            }
            return null;
        }

        private List<ISymbolDefinition> getSymbolDefinitionsFromShapeOptions(List<ISymbolItemOption> shapeOptions, List<ISymbolDefinition> defaultSymbolDefinitions)
        {
            var definitions = new List<ISymbolDefinition>();
            foreach (var obj in shapeOptions)
            {
                var option = obj;
                // Data-bound options belong to the other list, so they are skipped here.
                if (option.type == SymbolItemType.Data)
                {
                    continue;
                }
                var def = getSymbolDefinitionFromShapeOption(option, defaultSymbolDefinitions);
                if (def == null)
                {
                    continue;
                }

                definitions.push(def);
            }
            return definitions;
        }
        private List<ISymbolWithDataDefinition> getSymbolWithDataDefinitionsFromShapeOptions(List<ISymbolItemOption> shapeOptions, List<ISymbolDefinition> defaultSymbolDefinitions)
        {
            var definitions = new List<ISymbolWithDataDefinition>();
            foreach (var obj in shapeOptions)
            {
                var option = obj;
                // Default options are skipped, and each kept option's data is paired with its
                // resolved definition.
                if (option.type == SymbolItemType.Default) continue;
                var def = getSymbolDefinitionFromShapeOption(option, defaultSymbolDefinitions);
                if (def == null)
                {
                    continue;
                }
                definitions.push(new SymbolWithDataDefinition(option.data, def));
            }
            return definitions;
        }
        private ISymbolDefinition getSymbolDefinitionFromShapeOption(ISymbolItemOption shapeOption, List<ISymbolDefinition> defaultSymbolDefinitions)
        {
            ISymbolDefinition symbolDefinition=null;
            var shape = shapeOption.shape;
            // Content takes precedence over name. If the content yields nothing, because its type
            // is unknown or the provider returns no image, the name is looked up among the
            // defaults. A missing shape returns null.
            if(shape != null)
            {
                if(shape.content != null && shape.content != "")
                {
                    symbolDefinition = getSymbolDefinitionWithSymbolString(shape.name, shape.content);
                }
                if(symbolDefinition == null && shape.name != null && shape.name != "")
                {
                    symbolDefinition = _getSymbolDefinitionWithName(defaultSymbolDefinitions, shape.name);
                }
            }
            return symbolDefinition;
        }
        private ISymbolDefinition getSymbolDefinitionWithSymbolString(string name, string value)
        {
            // Splits the value at the first colon, so "image:a:b" gives type "image" and content
            // "a:b". A value with nothing after the colon, such as "path:", does not match and
            // throws.
            var pair = new RegExp("([^:]+):(.+)", "").exec(value);
            if(pair == null)
            {
                throw new OptionError(ErrorCode.UnexpectedValue, value);
            }
            var type = pair[1];
            var content = pair[2];
            // Only the "path" and "image" types are recognised. Any other type returns null, so
            // the caller falls back to the shape name.
            if(type == "path")
            {
                var path = _PathBuilder._defaultPathBuilder._buildPathFromExpression(content);
                return new PathSymbolDefinition(name, path);
            }else if(type == "image")
            {
                var imageInfo = _imageProvider.getImageInfo(content);
                if(imageInfo == null)
                {
                    return null;
                }
                return new _ImageSymbolDefinition(name, imageInfo);
            }else
            {
                return null;
            }
        }
    }
}
