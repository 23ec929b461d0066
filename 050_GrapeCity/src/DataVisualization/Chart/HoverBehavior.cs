using System.Collections.Generic;
using System.Runtime.CompilerServices;
using GrapeCity.DataVisualization.Options;

namespace GrapeCity.DataVisualization.Chart
{
	/// <summary>
	/// Registry of hover behavior policy builders, filled from plugins whose type string matches
	/// _pluginType.
	/// </summary>
	public class _BuildInHoverBehaviorPolicyBuilderCollection : _BuildInObjectCollection<IHoverBehaviorPolicyBuilder>
	{
		private static _BuildInHoverBehaviorPolicyBuilderCollection _defaultBuildInHoverBehaviorPolicyPluginsField;
		public const string _pluginType = "HoverBehaviorPolicy";

		/// <summary>
		/// Synchronized so concurrent first calls share one instance instead of each creating a
		/// registry.
		/// </summary>
		[MethodImpl(MethodImplOptions.Synchronized)]
		public static _BuildInHoverBehaviorPolicyBuilderCollection _defaultBuildInHoverBehaviorPolicyPlugins()
		{
			if (_defaultBuildInHoverBehaviorPolicyPluginsField == null)
			{
				_defaultBuildInHoverBehaviorPolicyPluginsField = new _BuildInHoverBehaviorPolicyBuilderCollection(new List<IHoverBehaviorPolicyBuilder>(), _pluginType);
			}
			return _defaultBuildInHoverBehaviorPolicyPluginsField;
		}

		public _BuildInHoverBehaviorPolicyBuilderCollection(List<IHoverBehaviorPolicyBuilder> objects, string type) : base(objects, type)
		{
		}

		/// <summary>
		/// Plugins of the right type string that do not implement the builder interface yield null.
		/// </summary>
		protected override IHoverBehaviorPolicyBuilder _convert(IPlugin plugin)
		{
			if (plugin is IHoverBehaviorPolicyBuilder)
			{
				return plugin as IHoverBehaviorPolicyBuilder;
			}
			return null;
		}

		/// <summary>
		/// Never returns null: when no builder yields a policy, the shared default policy is used.
		/// </summary>
		public IHoverBehaviorPolicy _hoverBehaviorPolicy(IPlotDefinition plotDefinition, List<IConfigPluginOption> pluginOptions, PluginCollection pluginCollection = null)
		{
			IHoverBehaviorPolicy buildPolicy = null;
			IHoverBehaviorPolicy result = null;
			// The first builder returning a non-null policy wins, so plugin order sets precedence.
			foreach (_BuildInObjectInfo<IHoverBehaviorPolicyBuilder> builder in _objects(pluginOptions, pluginCollection))
			{
				buildPolicy = builder.item._buildHoverBehaviorPolicy(plotDefinition);
				if (buildPolicy != null)
				{
					result = buildPolicy;
					break;
				}
			}

			// The shared default is one static instance; callers see the same object on every
			// fallback.
			return result == null ? _DefaultHoverBehaviorPolicy._defaultPolicy : result;
		}
	}

	/// <summary>
	///  Represents the default hover behavior policy that changes the view order of the focused series to the front.
	/// </summary>
	public class _DefaultHoverBehaviorPolicy : IHoverBehaviorPolicy
	{
		/// <summary>
		///  The default view order comparer.
		/// </summary>
		public IComparer<IView> _visualViewOrderComparer { get; private set; }

		/// <summary>
		///  Whether to change the view order of the focused series to the front, the default behavior is to change the order.
		/// </summary>
		public bool _changeVisualViewOrder { get; private set; }

		/// <summary>
		/// _DefaultHoverBehaviorPolicy constructor.
		/// </summary>
		public _DefaultHoverBehaviorPolicy()
		{
			// Focused series are reordered with this comparer, which the default policy always
			// applies.
			_visualViewOrderComparer = new HoverEffectOrderViewComparer();
			_changeVisualViewOrder = true;
		}

		/// <summary>
		/// Get the default _DefaultHoverBehaviorPolicy instance.
		/// </summary>
		public static readonly _DefaultHoverBehaviorPolicy _defaultPolicy = new _DefaultHoverBehaviorPolicy();
	}
}
