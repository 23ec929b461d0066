/*
 * Builds tree map plot definitions. When a plot option's type is exactly "TreeMap", it creates a
 * _TreeMapPlotDefinition bound to the data schema that the layout finds for the option's data. Any
 * other option type yields null. Name, type and priority are set once in the constructor.
 */
using GrapeCity.DataVisualization.Options;

namespace GrapeCity.DataVisualization.Chart
{
    public class _TreeMapPlotPlugin : IPlotDefinitionBuilder
    {
        public static readonly _TreeMapPlotPlugin _defaultPlugin = new _TreeMapPlotPlugin();
        public _TreeMapPlotPlugin()
        {
            this.name = "TreeMap";
            this.type = "Plot";
            this.priority = 0;
        }
        public IPlotDefinition _buildPlotDefinition(IPlotListLayoutDefinition layoutDefinition, IPlotOption option, IPlotDefinitionBuildContext context)
        {
            // This is ordinal, case-sensitive string equality, so "treemap" does not match.
            if (option.type == "TreeMap")
            {
                // The schema is looked up through the layout definition from option.data, and the
                // last constructor argument is passed as null.
                return new _TreeMapPlotDefinition(layoutDefinition, layoutDefinition._findDataSchema(option.data), option, null);
            }

            return null;
        }
        string _name;
        public string name
        {
            get { return this._name; }
            private set
            {
                this._name = value;
            }
        }
        string _type;
        public string type
        {
            get { return this._type; }
            private set
            {
                this._type = value;
            }
        }
        double _priority;
        public double priority
        {
            get { return this._priority; }
            private set
            {
                this._priority = value;
            }
        }
        public IQueryInterface queryInterface(string name)
        {
            switch (name)
            {
                case "IPlotDefinitionBuilder":
                    return this;
                case "IPlugin":
                    return this;
            }
            // Names other than the two above give null.
            return default(IQueryInterface);
        }
    }
}
