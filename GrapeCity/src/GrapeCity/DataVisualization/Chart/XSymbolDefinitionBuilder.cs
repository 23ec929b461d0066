/*
 * Registers the X symbol as a plugin of type "Symbol" that builds a fresh XSymbolDefinition on
 * each request. It answers interface queries for its two roles with itself. One shared instance is
 * exposed as a static field.
 */
namespace GrapeCity.DataVisualization.Chart
{
    using GrapeCity.DataVisualization.TypeScript;

    public class XSymbolDefinitionBuilder : ISymbolDefinitionBuilder, IPlugin
    {
        public XSymbolDefinitionBuilder()
        {
            this.PluginName = "X";
            this.PluginType = "Symbol";
            // Plugin identity and priority are fixed here, and the setters are private, so they
            // cannot change after construction.
            this.priority = 2;
        }

        public static readonly XSymbolDefinitionBuilder _xSymbolDefinitionBuilder = new XSymbolDefinitionBuilder();

        public ISymbolDefinition buildSymbolDefinition()
        {
            return new GrapeCity.DataVisualization.Chart.XSymbolDefinition();
        }

        public string PluginName { get; private set; }

        public string PluginType { get; private set; }

        public double priority { get; private set; }

        /// <summary>
        /// Returns itself for "IPlugin" or "ISymbolDefinitionBuilder". Any other name, including
        /// null, falls through to null.
        /// </summary>
        public IQueryInterface queryInterface(string name)
        {
            switch (name)
            {
                case "IPlugin":
                    return this;
                case "ISymbolDefinitionBuilder":
                    return this;
            }

            return null;
        }
    }
}
