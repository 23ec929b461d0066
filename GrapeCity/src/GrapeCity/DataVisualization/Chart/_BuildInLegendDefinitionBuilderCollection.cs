/*
 * Holds process-wide registries of the built-in legend definition builders and legend initializer
 * builders. Each registry is created lazily on first request and seeded with a fixed list. Callers
 * ask a registry for a result, and it walks the entries returned by the inherited _objects for the
 * given plugin options and plugin collection, returning the first non-null result.
 * _EmptyLegendDefinition is a legend definition built from the fixed string "Empty" plus nulls for
 * two of its base arguments.
 */
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace GrapeCity.DataVisualization.Chart
{
    public class _BuildInLegendDefinitionBuilderCollection : _BuildInObjectCollection<ILegendDefinitionBuilder>
    {
        /// <summary>
        /// The single shared instance, which stays null until the first call to
        /// _buildInLegendDefinitionBuilders.
        /// </summary>
        private static _BuildInLegendDefinitionBuilderCollection _register_;

        public const string _pluginType = "LegendDefinitionBuilder";

        /// <summary>
        /// Synchronized locks on the type, so concurrent first calls cannot build two registries,
        /// and every later call returns the same instance.
        /// </summary>
        [MethodImpl(MethodImplOptions.Synchronized)]
        public static _BuildInLegendDefinitionBuilderCollection _buildInLegendDefinitionBuilders()
        {
            if (_register_ == null)
            {
                // Four static builder instances are registered, and the list is handed to the base
                // collection in this order under the _pluginType tag.
                _register_ = new _BuildInLegendDefinitionBuilderCollection(new List<ILegendDefinitionBuilder>
                {
                    _NumbericLegendEncodingDefinitionBuilder._legendEncodingDefinitionBuilder,
                    _BinItemizedRangeLegendEncodingDefinitionBuilder._legendEncodingDefinitionBuilder,
                    _ItemizedSingleDataFieldLegendEncodingDefinitionBuilder._legendEncodingDefinitionBuilder,
                    _ItemizedRangeLegendEncodingDefinitionBuilder._legendEncodingDefinitionBuilder
                }, _pluginType);
            }
            return _register_;
        }

        public _BuildInLegendDefinitionBuilderCollection(List<ILegendDefinitionBuilder> objects, string type) : base(objects, type)
        {
        }

        /// <summary>
        /// A plugin is accepted only when it implements ILegendDefinitionBuilder; any other plugin,
        /// or null, yields null.
        /// </summary>
        protected override ILegendDefinitionBuilder _convert(IPlugin plugin)
        {
            if (plugin is ILegendDefinitionBuilder)
            {
                return plugin as ILegendDefinitionBuilder;
            }
            return null;
        }

        public ILegendDefinition _legendDefinition(IPlotDefinition plotDefinition, Options.IEncodingOption encodingOption, IEncodingsDefinitionContext context,
            ILegendAdopter adopter, List<Options.IConfigPluginOption> pluginOptions, PluginCollection pluginCollection)
        {
            ILegendDefinition result = null;
            // Each builder is asked in turn together with the option paired with it. The loop
            // stops at the first non-null definition, so later builders are not consulted. If
            // every builder declines or the sequence is empty, the result is null.
            foreach (var pluginObject in _objects(pluginOptions, pluginCollection))
            {
                result = pluginObject.item._buildLegendDefinition(plotDefinition, encodingOption, adopter, context, pluginObject.option);
                if (result != null)
                {
                    break;
                }
            }
            return result;
        }
    }

    public class _EmptyLegendDefinition : _LegendEncodingDefinition
    {
        public _EmptyLegendDefinition(IPlotDefinition plotDefinition, Options.LegendType legendType, ILegendDataModelBuilder legendDataModelBuilder = null)
            : base(plotDefinition, legendType, "Empty", null, legendDataModelBuilder, null)
        {
        }
    }

    public class _BuildInLegendInitializerBuilderCollection : _BuildInObjectCollection<ILegendInitializerBuilder>
    {
        private static _BuildInLegendInitializerBuilderCollection _buildInLegendInitializerBuilders_;

        public const string _pluginType = "LegendInitializerBuilder";

        /// <summary>
        /// This registry uses the same lazy, locked creation as the definition registry, but is
        /// seeded with two freshly created initializer builders.
        /// </summary>
        [MethodImpl(MethodImplOptions.Synchronized)]
        public static _BuildInLegendInitializerBuilderCollection _buildInLegnedInitializerBuilders()
        {
            if (_buildInLegendInitializerBuilders_ == null)
            {
                _buildInLegendInitializerBuilders_ = new _BuildInLegendInitializerBuilderCollection(new List<ILegendInitializerBuilder>
                {
                    new _LegendInitializerBuilder(),
                    new _MergedLegendInitializerBuilder()
                }, _pluginType);
            }
            return _buildInLegendInitializerBuilders_;
        }

        public _BuildInLegendInitializerBuilderCollection(List<ILegendInitializerBuilder> objects, string type) : base(objects, type)
        {
        }

        protected override ILegendInitializerBuilder _convert(IPlugin plugin)
        {
            if (plugin is ILegendInitializerBuilder)
            {
                return plugin as ILegendInitializerBuilder;
            }
            return null;
        }

        public ILegendInitializer _legendInitializer(IPlotAreaView plotAreaView, ILegendDataModel legend,
            List<Options.IConfigPluginOption> pluginOptions, PluginCollection pluginCollection)
        {
            ILegendInitializer result = null;
            foreach (var pluginObject in _objects(pluginOptions, pluginCollection))
            {
                // Unlike the definition registry, this call does not pass the option paired with
                // each plugin object to the builder. The first non-null initializer wins, and null
                // means no builder applied.
                result = pluginObject.item._buildLegendInitializer(plotAreaView, legend);
                if (result != null)
                {
                    break;
                }
            }
            return result;
        }
    }
}
