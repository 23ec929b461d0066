using GrapeCity.DataVisualization.Options;
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace GrapeCity.DataVisualization.Chart
{
    /// <summary>
    /// This class defines the default axis scale policy container which uses buildIn axis scale policies.
    /// </summary> 
    public class _BuildInAxisScalePolicyBuilderCollection : _BuildInObjectCollection<IAxisScalePolicyBuilder>
    {
        /// <summary>
        /// Created lazily by _defaultBuildInAxisScalePolicyBuilders and shared by every caller
        /// afterwards.
        /// </summary>
        private static _BuildInAxisScalePolicyBuilderCollection _defaultCollection;

        /// <summary>
        /// The type of axis scale policy plugin.
        /// </summary>
        public const string _pluginType = "ScalePolicy";

        /// <summary>
        /// Default buildIn axis scale policy collection.
        /// </summary>
        [MethodImpl(MethodImplOptions.Synchronized)]
        public static _BuildInAxisScalePolicyBuilderCollection _defaultBuildInAxisScalePolicyBuilders()
        {
            // The method is synchronized, so concurrent first calls cannot each create a separate
            // instance.
            if (_defaultCollection == null)
            {
                // Starts with an empty builder list, so only plugins of type "ScalePolicy" can
                // offer policies before the built-in rules apply.
                _defaultCollection = new _BuildInAxisScalePolicyBuilderCollection(
                new List<IAxisScalePolicyBuilder>(), _pluginType);
            }
            return _defaultCollection;
        }

        /// <summary>
        /// Initial a instance of _BuildInAxisScalePolicyBuilderCollection with BuildIn axis scale policies.
        /// </summary>
        /// <param name="objects">BuildIn axis scale policies.</param>
        /// <param name="type">The type of plugins.</param>
        public _BuildInAxisScalePolicyBuilderCollection(List<IAxisScalePolicyBuilder> objects, string type) :
            base(objects, type)
        {
        }

        /// <summary>
        /// Convert a plugin to the axis scale policy.
        /// </summary>
        /// <param name="plugin">Data Plugin.</param>
        protected override IAxisScalePolicyBuilder _convert(IPlugin plugin)
        {
            // A plugin of another kind yields null rather than throwing.
            if (plugin is IAxisScalePolicyBuilder)
            {
                return (plugin as IAxisScalePolicyBuilder);
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Returns a default axis scale policy with corresponding scale type and options.
        /// </summary>
        /// <param name="owner">Axis state.</param>
        /// <param name="scaleType">Axis scale type.</param>
        /// <param name="options">Scale policy options.</param>
        /// <param name="pluginCollection">Builders in the collection will be appended to internal buildIn policy list.</param>
        public IAxisScalePolicy _axisScalePolicy(IAxisModel owner, ValueScaleType scaleType, List<IConfigPluginOption> options, PluginCollection pluginCollection = null)
        {
            IAxisScalePolicy axisScalePolicy = null;
            IAxisScalePolicy selectAxisScalePolicy = null;
            // Plugin builders are asked in the order the collection yields them, and the first
            // non-null policy wins. A builder returns null to pass the choice on.
            foreach (_BuildInObjectInfo<IAxisScalePolicyBuilder> current in _objects(options, pluginCollection))
            {
                axisScalePolicy = current.item.buildAxisScalePolicy(owner, scaleType);
                if (axisScalePolicy != null)
                {
                    selectAxisScalePolicy = axisScalePolicy;
                    return selectAxisScalePolicy;
                }
            }
            // Reached only when no builder produced a policy. Only Linear differs between the X
            // axis and other axes. Ordinal, Date and Logarithmic return the same shared policy
            // whichever axis owns the scale.
            switch (scaleType)
            {
                case ValueScaleType.Ordinal:
                    if (owner.axisType == AxisType.X)
                    {
                        return _OrdinalAxisScalePolicy._ordinalAxisScalePolicy;
                    }

                    return _OrdinalAxisScalePolicy._ordinalAxisScalePolicy;
                case ValueScaleType.Date:
                    if (owner.axisType == AxisType.X)
                    {
                        return _TimeAxisScalePolicy._timeAxisScalePolicy;
                    }

                    return _TimeAxisScalePolicy._timeAxisScalePolicy;
                case ValueScaleType.Linear:
                    if (owner.axisType == AxisType.X)
                    {
                        return _XLinearAxisScalePolicy._xLinearAxisScalePolicy;
                    }

                    return _YLinearAxisScalePolicy._yLinearAxisScalePolicy;
                case ValueScaleType.Logarithmic:
                    if (owner.axisType == AxisType.X)
                    {
                        return _ExcelLogAxisScalePolicy._excelLogAxisScalePolicy;
                    }
                    else
                    {
                        return _ExcelLogAxisScalePolicy._excelLogAxisScalePolicy;
                    }
            }
            // A scale type outside the four handled cases yields null, so callers must cope with
            // having no policy.
            return null;
        }
    }
}
