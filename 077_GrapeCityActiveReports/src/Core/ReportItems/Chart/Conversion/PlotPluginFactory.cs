/*
 * Hands out one shared instance each of the area, bar, line and scatter plot plugins. Each is
 * created on first request and cached in a static field. All four getters lock the same syncRoot,
 * so concurrent first calls still create just one instance per kind, and every later call returns
 * that instance. The four predicates report whether a definition is a CartesianPlotDefinition
 * whose plot option type is the matching name.
 */
using GrapeCity.DataVisualization;
using GrapeCity.DataVisualization.Chart.Cartesian;
using GrapeCity.DataVisualization.Chart.Cartesian.DataLabel;
using GrapeCity.DataVisualization.Drawing;
using System;
namespace GrapeCity.ActiveReports.Core.ReportItems.Chart.Conversion
{
    internal class PlotPluginFactory
    {
        private static IPlotPlugin areaPlugin;
        private static IPlotPlugin barPlugin;
        private static IPlotPlugin linePlugin;
        private static IPlotPlugin scatterPlugin;
        public static IPlotPlugin _buildAreaPlotPlugin()
        {
            // The null check and the creation both happen inside the lock, so the check and the
            // store cannot interleave across threads. The same holds in each getter below.
            lock (PlotPluginFactory.syncRoot)
            {
                if (PlotPluginFactory.areaPlugin == null)
                {
                    PlotPluginFactory.areaPlugin = new AreaPlotPluginImpl();
                }
                return PlotPluginFactory.areaPlugin;
            }
        }
        public static IPlotPlugin _buildBarPlotPlugin()
        {
            lock (PlotPluginFactory.syncRoot)
            {
                if (PlotPluginFactory.barPlugin == null)
                {
                    PlotPluginFactory.barPlugin = new BarPlotPluginImpl();
                }
                return PlotPluginFactory.barPlugin;
            }
        }
        public static IPlotPlugin _buildLinePlotPlugin()
        {
            lock (PlotPluginFactory.syncRoot)
            {
                if (PlotPluginFactory.linePlugin == null)
                {
                    PlotPluginFactory.linePlugin = new LinePlotPluginImpl();
                }
                return PlotPluginFactory.linePlugin;
            }
        }
        public static IPlotPlugin _buildScatterPlotPlugin()
        {
            lock (PlotPluginFactory.syncRoot)
            {
                if (PlotPluginFactory.scatterPlugin == null)
                {
                    PlotPluginFactory.scatterPlugin = new ScatterPlotPluginImpl();
                }
                return PlotPluginFactory.scatterPlugin;
            }
        }
        /// <summary>
        /// A definition that is not a CartesianPlotDefinition returns false, as in each predicate.
        /// The type comparison is exact and case-sensitive, so "Area" does not match.
        /// </summary>
        public static Boolean _isAreaCartesianPlotDefinition(PlotDefinition definition)
        {
            if (definition is CartesianPlotDefinition)
            {
                return ((CartesianPlotDefinition)definition)._plotOption.type == "area";
            }
            return false;
        }
        public static Boolean _isBarCartesianPlotDefinition(PlotDefinition definition)
        {
            if (definition is CartesianPlotDefinition)
            {
                return ((CartesianPlotDefinition)definition)._plotOption.type == "bar";
            }
            return false;
        }
        public static Boolean _isLineCartesianPlotDefinition(PlotDefinition definition)
        {
            if (definition is CartesianPlotDefinition)
            {
                return ((CartesianPlotDefinition)definition)._plotOption.type == "line";
            }
            return false;
        }
        public static Boolean _isScatterCartesianPlotDefinition(PlotDefinition definition)
        {
            if (definition is CartesianPlotDefinition)
            {
                return ((CartesianPlotDefinition)definition)._plotOption.type == "scatter";
            }
            return false;
        }
        public PlotPluginFactory() { }
        /// <summary>
        /// The static initializer runs before any of the getters above can take the lock. The
        /// cached plugin fields start as null.
        /// </summary>
        private static readonly Object syncRoot = new Object();
    }
}
