/*
 * Supplies a Cartesian layout policy to the plot plugin machinery. The plugin describes itself as
 * Name "Default", Type "cartesianCoordinateLayout" and priority 10, all fixed in the constructor
 * behind private setters, and a shared instance is kept in _defaultPlugin. queryInterface returns
 * the plugin itself for two interface names. Through that result,
 * _buildCoordinateSystemViewLayoutPolicy returns a CartesianLayoutPolicy only for coordinate
 * system views whose definition type matches, and null otherwise.
 */
using GrapeCity.DataVisualization.Chart;
using GrapeCity.DataVisualization.Chart.Cartesian.DataLabel;
using GrapeCity.DataVisualization.Chart.Components.Layouts;
using GrapeCity.DataVisualization.Chart.Components.Layouts.Refinings.AutoPolicy;
using GrapeCity.DataVisualization.Chart.Components.Layouts.Refinings.BestFitRefinement;
using GrapeCity.DataVisualization.Chart.Components.Layouts.Refinings.DataTransformers;
using GrapeCity.DataVisualization.Drawing;
using System;
using System.Text.Json;
namespace GrapeCity.ActiveReports.Core.ReportItems.Chart.Conversion
{
    internal class LayoutPluginPrimary : PlotPluginBase, ChartLayout, IPlotPlugin
    {
        private String name;
        private String type;
        private Double priorityValue;
        public static readonly LayoutPluginPrimary _defaultPlugin = new LayoutPluginPrimary();
        public LayoutPluginPrimary()
        {
            Name = "Default";
            Type = "cartesianCoordinateLayout";
            priority = 10;
        }
        /// <summary>
        /// The definition is read from source before the type checks, so _getDefinition runs for
        /// every source passed in.
        /// </summary>
        public ILayoutPolicy _buildCoordinateSystemViewLayoutPolicy(IPlotDefinitionSource source, LayoutArgumentsHolder holder)
        {
            String definitionType;
            definitionType = source._getDefinition()._getType();
            if (source is IPlotView)
            {
                if (source is CoordinateSystemView)
                {
                    // Only a definition type equal to ResourceStrings.j("", 62156) gets a policy.
                    // Every other type falls through to null.
                    if (definitionType == ResourceStrings.j("", 62156))
                    {
                        // A null holder leads to LayoutOptions built from no option element and a
                        // null strict mode. Arguments that already implement ILayoutOptions are
                        // passed on unchanged. Strict mode is taken only from StrictModeArguments.
                        var arguments = holder == null ? null : holder.arguments;
                        var strictMode = arguments is StrictModeArguments ? ((StrictModeArguments)arguments)._strictMode : null;
                        var options = arguments is ILayoutOptions ? (ILayoutOptions)arguments : new LayoutOptions(arguments == null ? default(JsonElement?) : arguments.option(), strictMode);
                        return new CartesianLayoutPolicy(options);
                    }
                }
            }
            return null;
        }
        public String Name
        {
            get
            {
                return name;
            }
            private set
            {
                name = value;
            }
        }
        public String Type
        {
            get
            {
                return type;
            }
            private set
            {
                type = value;
            }
        }
        public Double priority
        {
            get
            {
                return priorityValue;
            }
            private set
            {
                priorityValue = value;
            }
        }
        /// <summary>
        /// Names are matched case-sensitively. Any name other than the two listed gives null.
        /// </summary>
        public ChartLayout queryInterface(String interfaceName)
        {
            switch (interfaceName)
            {
                case "buildCoordinateSystemViewLayoutPolicy":
                case "QueryBuildLayoutPolicyInterface":
                    return this;
                default:
                    return null;
            }
        }
    }
}
