/*
 * Holds one lazily created, shared collection of point visibility policy builders tagged
 * "PointVisibilityPolicy" and, for a plot view, returns the policy from the first builder that
 * produces one, in the order _objects yields them.
 */
using GrapeCity.DataVisualization.Options;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace GrapeCity.DataVisualization.Chart
{
	public class _BuildInPointVisibilityPolicyBuilderCollection : _BuildInObjectCollection<IPointVisibilityPolicyBuilder>
	{
		private static _BuildInPointVisibilityPolicyBuilderCollection _BuildInPointVisibilityPolicyBuildersField;
		public const string _pluginType = "PointVisibilityPolicy";

		/// <summary>
		/// The lock makes concurrent first calls share a single instance instead of each creating
		/// one.
		/// </summary>
		[MethodImpl(MethodImplOptions.Synchronized)]
		public static _BuildInPointVisibilityPolicyBuilderCollection _buildInPointVisibilityPolicyBuilders()
		{
			if (_BuildInPointVisibilityPolicyBuildersField == null)
			{
				_BuildInPointVisibilityPolicyBuildersField = new _BuildInPointVisibilityPolicyBuilderCollection(new List<IPointVisibilityPolicyBuilder>(), _pluginType);
			}
			return _BuildInPointVisibilityPolicyBuildersField;
		}

		public _BuildInPointVisibilityPolicyBuilderCollection(List<IPointVisibilityPolicyBuilder> objects, string type) : base(objects, type)
		{
		}

		protected override IPointVisibilityPolicyBuilder _convert(IPlugin plugin)
		{
			if (plugin is IPointVisibilityPolicyBuilder)
			{
				return plugin as IPointVisibilityPolicyBuilder;
			}
			return null;
		}

		/// <summary>
		/// The loop breaks on the first non-null policy, so later builders are never called; for
		/// example, if the second of three builders returns a policy, the third is skipped.
		/// </summary>
		public IPointVisibilityPolicy pointVisibilityPolicy(IPlotView plotView, List<IConfigPluginOption> pluginOptions, PluginCollection pluginCollection = null)
		{
			IPointVisibilityPolicy builtPolicy = null;
			IPointVisibilityPolicy result = null;
			foreach (_BuildInObjectInfo<IPointVisibilityPolicyBuilder> builder in _objects(pluginOptions, pluginCollection))
			{
				builtPolicy = builder.item._buildPointVisibilityPolicy(plotView);
				if (builtPolicy != null)
				{
					result = builtPolicy;
					break;
				}
			}
			// Null when no builder produced a policy; no default is substituted.
			return result;
		}
	}
}
