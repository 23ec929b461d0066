/*
 * Picks the axis label expand policy for an axis by asking builders in turn and keeping the first
 * non-null policy one of them builds. The shared default collection is created lazily with no
 * built-in builders, so any policy comes from the candidates that the base class's _objects yields
 * for the options and plugin collection. _convert admits only plugins that implement the builder
 * interface.
 */
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using GrapeCity.DataVisualization.Options;

namespace GrapeCity.DataVisualization.Chart
{
	public class _BuildInAxisLabelExpandPolicyBuilderCollection : _BuildInObjectCollection<IAxisLabelExpandPolicyBuilder>
    {
		private static _BuildInAxisLabelExpandPolicyBuilderCollection _buildInAxisLabelExpandPolicyBuilderCollection;

		public const string _pluginType = "AxisLabelExpandPolicy";

		/// <summary>
		/// Synchronized locks the static method, so concurrent first calls create only one shared
		/// instance.
		/// </summary>
		[MethodImpl(MethodImplOptions.Synchronized)]
		public static _BuildInAxisLabelExpandPolicyBuilderCollection defaultBuildInAxisLabelExpandPolicyBuilders()
		{
			if (_buildInAxisLabelExpandPolicyBuilderCollection == null)
			{
				_buildInAxisLabelExpandPolicyBuilderCollection = new _BuildInAxisLabelExpandPolicyBuilderCollection(new List<IAxisLabelExpandPolicyBuilder>() {
				},
				_pluginType);
			}

			return _buildInAxisLabelExpandPolicyBuilderCollection;
		}

		public _BuildInAxisLabelExpandPolicyBuilderCollection(List<IAxisLabelExpandPolicyBuilder> objects, string type) : base(objects, type)
		{

		}

		protected override IAxisLabelExpandPolicyBuilder _convert(IPlugin plugin)
        {
			if (plugin is IAxisLabelExpandPolicyBuilder)
            {
				return plugin as IAxisLabelExpandPolicyBuilder;
            }

			return null;
		}

		public IAxisLabelExpandPolicy _axisLabelExpandPolicy(IAxisView axisView, List<IConfigPluginOption> options, PluginCollection pluginCollection = null)
		{
			foreach (var option in this._objects(options, pluginCollection))
			{
				var _axisLabelExpandPolicy = option.item._buildAxisLabelExpandPolicy(axisView, options);

				if (_axisLabelExpandPolicy != null)
				{
					return _axisLabelExpandPolicy;
				}
			}

			// Null when no candidate builds a policy, which includes the case where there are no
			// candidates at all.
			return null;
		}
	}
}
