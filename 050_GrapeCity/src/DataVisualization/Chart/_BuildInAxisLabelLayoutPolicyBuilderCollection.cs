/*
 * Chooses the axis label layout policy for an axis from a chain of builders and returns the first
 * policy one of them builds. The lazily created shared default collection holds the single
 * _DefaultAxisLabelLayoutPolicy instance. That instance builds itself unconditionally, so whenever
 * it is reached among the candidates, the lookup ends with a non-null policy.
 */
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using GrapeCity.DataVisualization.Options;

namespace GrapeCity.DataVisualization.Chart
{
	public class _BuildInAxisLabelLayoutPolicyBuilderCollection : _BuildInObjectCollection<IAxisLabelLayoutPolicyBuilder>
	{
		private static _BuildInAxisLabelLayoutPolicyBuilderCollection _buildInAxisLabelLayoutPolicyBuilderCollection;

		public const string _pluginType = "AxisLabelLayoutPolicy";

		/// <summary>
		/// Synchronized serializes the first calls so the static field is assigned only once.
		/// </summary>
		[MethodImpl(MethodImplOptions.Synchronized)]
		public static _BuildInAxisLabelLayoutPolicyBuilderCollection defaultBuildInAxisLabelLayoutPolicyBuilders()
		{
			if (_buildInAxisLabelLayoutPolicyBuilderCollection == null)
			{
				_buildInAxisLabelLayoutPolicyBuilderCollection = new _BuildInAxisLabelLayoutPolicyBuilderCollection(new List<IAxisLabelLayoutPolicyBuilder>() {
					_DefaultAxisLabelLayoutPolicy.defaultAxisLabelLayoutPolicy
				},
				_pluginType);
			}

			return _buildInAxisLabelLayoutPolicyBuilderCollection;
		}

		public _BuildInAxisLabelLayoutPolicyBuilderCollection(List<IAxisLabelLayoutPolicyBuilder> objects, string type) : base(objects, type)
		{

		}

		protected override IAxisLabelLayoutPolicyBuilder _convert(IPlugin plugin)
		{
			// A plugin that does not implement the builder interface is converted to null.
			if (plugin is IAxisLabelLayoutPolicyBuilder)
			{
				return plugin as IAxisLabelLayoutPolicyBuilder;
			}

			return null;
		}

		public IAxisLabelLayoutPolicy _axisLabelLayoutPolicy(IAxisView axisView, List<IConfigPluginOption> options, PluginCollection pluginCollection = null)
		{
			foreach (var option in this._objects(options, pluginCollection))
			{
				var _axisLabelLayoutPolicy = option.item._buildAxisLabelLayoutPolicy(axisView, options);

				if (_axisLabelLayoutPolicy != null)
				{
					return _axisLabelLayoutPolicy;
				}
			}

			// Reached only if no candidate builds a policy.
			return null;
		}
	}
}
