/*
 * Registers the diamond symbol as a plugin of type "Symbol" named "Diamond" with priority 4, and
 * hands out new DiamondSymbolDefinition objects. A shared static instance is exposed alongside the
 * public constructor.
 */
using GrapeCity.DataVisualization.TypeScript;

namespace GrapeCity.DataVisualization.Chart
{
    public class DiamondSymbolDefinitionBuilder : ISymbolDefinitionBuilder, IQueryInterface, IPlugin
    {
        public static readonly DiamondSymbolDefinitionBuilder _diamondSymbolDefinitionBuilder = new DiamondSymbolDefinitionBuilder();
        public DiamondSymbolDefinitionBuilder()
        {
            this.PluginName = "Diamond";
            this.PluginType = "Symbol";
            this.priority = 4;
        }
        public string PluginName { get; private set; }
        public string PluginType { get; private set; }
        public double priority { get; private set; }
        /// <summary>
        /// Returns this object for "ISymbolDefinitionBuilder" or "IPlugin"; any other name,
        /// including null, falls to default and yields null.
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
            // Each call creates a new definition; nothing is cached.
            var symbolDefinition = new DiamondSymbolDefinition();
            return symbolDefinition;
        }
    }
}
