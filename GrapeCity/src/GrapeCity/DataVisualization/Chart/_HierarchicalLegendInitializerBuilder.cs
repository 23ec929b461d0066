/*
 * Acts as a plugin that builds hierarchical legend initializers. _buildLegendInitializer creates
 * one only when the legend model is a _HierarchicalDataPointItemizedLegendDataModel and its
 * definition is a _HierarchicalLegendEncodingDefinition. For any other combination it returns
 * null. queryInterface exposes the same object under two interface names.
 */
using System.Runtime.CompilerServices;
using GrapeCity;
using GrapeCity.DataVisualization;
using GrapeCity.DataVisualization.TypeScript;
namespace GrapeCity.DataVisualization.Chart
{
    public class _HierarchicalLegendInitializerBuilder : ILegendInitializerBuilder, IQueryInterface, IPlugin
    {
        /// <summary>
        /// A single shared instance that can be registered as the default plugin.
        /// </summary>
        public static readonly _HierarchicalLegendInitializerBuilder _defaultPlugin = new _HierarchicalLegendInitializerBuilder();
        public _HierarchicalLegendInitializerBuilder()
        {
            this.PluginName = "HierarchicalLegendInitializer";
            this.PluginType = "LegendInitializerBuilder";
            this.priority = 0;
        }
        public ILegendInitializer _buildLegendInitializer(IPlotAreaView plotAreaView, ILegendDataModel legend)
        {
            ILegendDefinition encodingDefinition = legend._getDefinition();
            // The as casts give null on a type mismatch instead of throwing, so the check below
            // can reject the legend quietly.
            _HierarchicalDataPointItemizedLegendDataModel legendDataModel = legend as _HierarchicalDataPointItemizedLegendDataModel;
            _HierarchicalLegendEncodingDefinition hierarchicalEncodingDefinition = encodingDefinition as _HierarchicalLegendEncodingDefinition;
            if (hierarchicalEncodingDefinition != null && legendDataModel != null)
            {
                return new _HierarchicalLegendInitializer(plotAreaView, legendDataModel, hierarchicalEncodingDefinition);
            }
            return null;
        }
        public string PluginName { get; private set; }
        public string PluginType { get; private set; }
        public double priority { get; private set; }
        public IQueryInterface queryInterface(string name)
        {
            switch (name)
            {
                case "ILegendInitializerBuilder":
                case "IPlugin":
                    return this;
            }
            // Any other name, including "IQueryInterface", returns null even though the class
            // implements that interface.
            return null;
        }
    }
} // end of namespace GrapeCity.DataVisualization.Chart
