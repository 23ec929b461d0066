using GrapeCity.DataVisualization.Options;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace GrapeCity.DataVisualization.Chart
{
	/// <summary>Defines a collection of <see cref="ITrendlineExpressionTextStylePolicyBuilder"/>.</summary>
	public class _BuildInTrendlineExpressionTextStylePolicyBuilderCollection : _BuildInObjectCollection<ITrendlineExpressionTextStylePolicyBuilder>
	{
		/// <summary>A string to specify the plugin type.</summary>
		public const string _pluginType = "TrendlineExpressionTextStylePolicyBuilder";

		/// <summary>
		/// Created lazily on first request and shared by every caller afterwards.
		/// </summary>
		static _BuildInTrendlineExpressionTextStylePolicyBuilderCollection _buildInTrendlineExpressionTextStylePolicyBuilderCollection;
		/// <summary>Gets a default instance of <see cref="_BuildInTrendlineExpressionTextStylePolicyBuilderCollection"/>.</summary>
		/// <returns>A default instance of <see cref="_BuildInTrendlineExpressionTextStylePolicyBuilderCollection"/>.</returns>
		[MethodImpl(MethodImplOptions.Synchronized)]
		public static _BuildInTrendlineExpressionTextStylePolicyBuilderCollection _defaultBuildInTrendlineExpressionTextStylePolicyBuilders() {
			// The method is synchronized, so two threads calling at once still get one shared
			// instance.
			if (_buildInTrendlineExpressionTextStylePolicyBuilderCollection == null) {
				// Starts with no built-in builders, so every candidate comes from the plugin
				// options and plugin collection.
				_buildInTrendlineExpressionTextStylePolicyBuilderCollection = new _BuildInTrendlineExpressionTextStylePolicyBuilderCollection(new List<ITrendlineExpressionTextStylePolicyBuilder>(), _pluginType);
			}

			return _buildInTrendlineExpressionTextStylePolicyBuilderCollection;
		}

		/// <summary>Initializes a new instance of <see cref="_BuildInTrendlineExpressionTextStylePolicyBuilderCollection"/>.</summary>
		/// <param name="objects">A list of objects inherited from <see cref="ITrendlineExpressionTextStylePolicyBuilder"/>.</param>
		/// <param name="type">A string to specify the plugin type.</param>
		public _BuildInTrendlineExpressionTextStylePolicyBuilderCollection(List<ITrendlineExpressionTextStylePolicyBuilder> objects, string type) : base(objects, type) {
		}

		/// <summary>Converts <see cref="IPlugin"/> to <see cref="ITrendlineExpressionTextStylePolicyBuilder"/>.</summary>
		/// <param name="plugin">Represents a plugin builder.</param>
		/// <returns>Returns a <see cref="ITrendlineExpressionTextStylePolicyBuilder"/>, if the input is <see cref="ITrendlineExpressionTextStylePolicyBuilder"/>; otherwise, returns null.</returns>
		protected override ITrendlineExpressionTextStylePolicyBuilder _convert(IPlugin plugin) {
			// Any plugin of another kind yields null rather than throwing.
			if (plugin is ITrendlineExpressionTextStylePolicyBuilder) {
				return plugin as ITrendlineExpressionTextStylePolicyBuilder;
			}

			return null;
		}

		/// <summary>Gets a default <see cref="ITrendlineExpressionTextStylePolicyBuilder"/> from plugin options and plugin collection.</summary>
		/// <param name="pluginOptions">Define a list of plugin options.</param>
		/// <param name="pluginCollection">Define a plugin collection.</param>
		/// <returns>Returns a default <see cref="ITrendlineExpressionTextStylePolicyBuilder"/> from plugin options and plugin collection.</returns>
		public ITrendlineExpressionTextStylePolicy _trendlineExpressionTextStylePolicy(List<IConfigPluginOption> pluginOptions, PluginCollection pluginCollection) {
			ITrendlineExpressionTextStylePolicy trendlineExpressionTextStylePolicy = null;

			// Builders are tried in the order the base collection yields them, and the first
			// non-null policy wins, so order decides which plugin takes precedence.
			foreach (_BuildInObjectInfo<ITrendlineExpressionTextStylePolicyBuilder> pairs in _objects(pluginOptions, pluginCollection)) {
				trendlineExpressionTextStylePolicy = pairs.item._buildTrendlineExpressionTextStylePolicy();

				if (trendlineExpressionTextStylePolicy != null) {
					return trendlineExpressionTextStylePolicy;
				}
			}

			// Reached when there are no builders or every one returned null, so the result is
			// never null.
			return DefaultTrendlineExpressionTextStylePolicy._defaultTrendlineExpressionTextStylePolicy;
		}
	}
}
