/*
 * Resolves the policy that decides whether a grid line is drawn for an axis position. Builders
 * from the options and plugin collection are asked in turn. Unlike the axis label collections, a
 * miss falls back to the shared _DefaultGridLineDisplayPolicy instead of null, so
 * _gridLineDisplayPolicy never returns null. The lazily created default builder collection is
 * empty.
 */
using System.Collections.Generic;
using GrapeCity.DataVisualization.Options;
using System.Runtime.CompilerServices;

namespace GrapeCity.DataVisualization.Chart
{
	public class _BuildInGridLineDisplayPolicyBuilderCollection : _BuildInObjectCollection<IGridLineDisplayPolicyBuilder>
	{
		private static _BuildInGridLineDisplayPolicyBuilderCollection _buildInGridLineDisplayPolicyBuilderCollection;

		public const string _pluginType = "GridLineDisplayPolicyBuilder";

		/// <summary>
		/// Synchronized keeps concurrent first calls from building two shared collections.
		/// </summary>
		[MethodImpl(MethodImplOptions.Synchronized)]
		public static _BuildInGridLineDisplayPolicyBuilderCollection _defaultBuildInGridLineDisplayPolicyBuilders()
		{
			if(_buildInGridLineDisplayPolicyBuilderCollection == null)
			{
				_buildInGridLineDisplayPolicyBuilderCollection = new _BuildInGridLineDisplayPolicyBuilderCollection(new List<IGridLineDisplayPolicyBuilder> {
				},
				_pluginType);
			}

			return _buildInGridLineDisplayPolicyBuilderCollection;
		}

		public _BuildInGridLineDisplayPolicyBuilderCollection(List<IGridLineDisplayPolicyBuilder> objects, string type) : base(objects, type)
		{

		}

		protected override IGridLineDisplayPolicyBuilder _convert(IPlugin plugin)
		{
			if(plugin is IGridLineDisplayPolicyBuilder)
			{
				return plugin as IGridLineDisplayPolicyBuilder;
			}

			return null;
		}

		public IGridLineDisplayPolicy _gridLineDisplayPolicy(List<IConfigPluginOption> pluginOptions, PluginCollection pluginCollection)
		{
			foreach (var option in this._objects(pluginOptions, pluginCollection))
			{
				var item = option.item._buildGridLineDisplayPolicy();
				if(item != null)
				{
					return item;
				}
			}

			// This fallback is used when no builder produces a policy, including when there are no
			// candidates.
			return _DefaultGridLineDisplayPolicy._defaultGridLineDisplayPolicy;
		}

	}

	public class _DefaultGridLineDisplayPolicy : IGridLineDisplayPolicy
	{
		public static readonly _DefaultGridLineDisplayPolicy _defaultGridLineDisplayPolicy;

		static _DefaultGridLineDisplayPolicy()
		{
			_defaultGridLineDisplayPolicy = new _DefaultGridLineDisplayPolicy();
		}

		public bool _shouldDisplay(AxisPosition axisPosition, IRenderContext context)
		{
			// Rendering labels suppresses grid lines whatever the position.
			if(context._renderLabel)
			{
				return false;
			}

			// The default value of AxisPosition also suppresses the grid line, and any other
			// position displays it.
			if(axisPosition == default(AxisPosition))
			{
				return false;
			}

			return true;
		}
	}
}
