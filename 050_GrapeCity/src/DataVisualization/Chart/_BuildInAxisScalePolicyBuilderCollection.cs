/*
 * Chooses the scale policy for an axis. Plugin builders are asked first, in the order `_objects`
 * enumerates them, and the first non-null policy they return is used. If none returns one, a
 * shared built-in policy is picked by scale type. A single lazily created collection, with an
 * empty list and the plugin type "ScalePolicy", serves as the default.
 */
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using GrapeCity.DataVisualization.Options;

namespace GrapeCity.DataVisualization.Chart
{
  public class _BuildInAxisScalePolicyBuilderCollection : _BuildInObjectCollection<IAxisScalePolicyBuilder>
  {
    /// <summary>
    /// For a static method, Synchronized locks on the type, so concurrent first calls still create
    /// only one instance.
    /// </summary>
    [MethodImpl(MethodImplOptions.Synchronized)]
    public static _BuildInAxisScalePolicyBuilderCollection _defaultBuildInAxisScalePolicyBuilders()
    {
	    if (_defaultBuildInAxisScalePolicyBuilderCollection == null)
	    {
		    _defaultBuildInAxisScalePolicyBuilderCollection = new _BuildInAxisScalePolicyBuilderCollection(new List<IAxisScalePolicyBuilder>(), _pluginType);
	    }
	    return _defaultBuildInAxisScalePolicyBuilderCollection;
    }

    public const string _pluginType = "ScalePolicy";

    private static _BuildInAxisScalePolicyBuilderCollection _defaultBuildInAxisScalePolicyBuilderCollection;

    public _BuildInAxisScalePolicyBuilderCollection(List<IAxisScalePolicyBuilder> objects, string type) : base(objects, type)
    {
    }

    /// <summary>
    /// A plugin that does not implement the builder interface becomes null.
    /// </summary>
    protected override IAxisScalePolicyBuilder _convert(IPlugin plugin)
    {
	    if (plugin is IAxisScalePolicyBuilder)
	    {
		    return plugin as IAxisScalePolicyBuilder;
	    }
	    return null;
    }

    public IAxisScalePolicy _axisScalePolicy(IAxisModel owner, ValueScaleType scaleType, List<IConfigPluginOption> options, PluginCollection pluginCollection = null)
    {
			IAxisScalePolicy plugin = null;

	    // Each builder may decline by returning null, which moves the loop on to the next
	    // candidate.
	    foreach (var _object in _objects(options, pluginCollection))
	    {
		    plugin = _object.item.buildAxisScalePolicy(owner, scaleType);
		    if (plugin != null)
		    {
			    return plugin;
		    }
	    }

			// This point is reached when no plugin produced a policy. For example, Linear on an X
			// axis returns the X linear policy, and Linear on any other axis type returns the Y
			// linear policy.
			if (scaleType == ValueScaleType.Ordinal)
			{
				return _OrdinalAxisScalePolicy._ordinalAxisScalePolicy;
			}

			if (scaleType == ValueScaleType.Linear)
			{
				if (owner.axisType == GrapeCity.DataVisualization.Options.AxisType.X)
				{
					return _XLinearAxisScalePolicy._xLinearAxisScalePolicy;
				}

				return _YLinearAxisScalePolicy._yLinearAxisScalePolicy;
			}

			if (scaleType == ValueScaleType.Logarithmic)
			{
				return _ExcelLogAxisScalePolicy._excelLogAxisScalePolicy;
			}

			if (scaleType == ValueScaleType.Date)
			{
				return _TimeAxisScalePolicy._timeAxisScalePolicy;
			}

			// Any scale type other than these four gets no policy.
			return null;
    }

  }
}
