/*
 * Registers the dot symbol as a plugin of type "Symbol" named "Dot" with priority 6. Each request
 * for a definition returns a new DotSymbolDefinition.
 */
using GrapeCity.DataVisualization.TypeScript;

namespace GrapeCity.DataVisualization.Chart
{
    public class DotSymbolDefinitionBuilder : ISymbolDefinitionBuilder, IQueryInterface, IPlugin
    {
        /// <summary>
        /// Shared instance; the public constructor still allows separate instances with identical
        /// values.
        /// </summary>
        public static readonly DotSymbolDefinitionBuilder _dotSymbolDefinitionBuilder = new DotSymbolDefinitionBuilder();
        public DotSymbolDefinitionBuilder()
        {
            this.PluginName = "Dot";
            this.PluginType = "Symbol";
            this.priority = 6;
        }
        public string PluginName { get; private set; }
        public string PluginType { get; private set; }
        public double priority { get; private set; }
        /// <summary>
        /// Only "ISymbolDefinitionBuilder" and "IPlugin" return this object; other names, null
        /// included, return null.
        /// </summary>
        public IQueryInterface queryInterface(string name)
        {
            switch (name)
            {
                case "ISymbolDefinitionBuilder":
                case "IPlugin":
                    return this;
                default:
                    return null;
            }
        }
        public ISymbolDefinition buildSymbolDefinition()
        {
            var symbolDefinition = new DotSymbolDefinition();
            return symbolDefinition;
        }
    }
}
