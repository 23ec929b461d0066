/*
 * Holds a lazily created, process-wide collection of plugin builders for reference line label text
 * style policies, and chooses the policy to use. The static accessor creates the single instance
 * on its first call. _convert accepts only plugins that implement the builder interface and
 * returns null for any other plugin. _referenceLineLabelTextStylePolicy asks each builder from the
 * base class's _objects in turn, keeps the first non-null policy, and otherwise falls back to the
 * shared DefaultReferenceLineLabelTextStylePolicy.
 */
using GrapeCity.DataVisualization.Options;
using System.Collections.Generic;
namespace GrapeCity.DataVisualization.Chart
{
	public class _BuildInReferenceLineLabelTextStylePolicyBuilderCollection : _BuildInObjectCollection<IReferenceLineLabelTextStylePolicyBuilder>
	{
		private static _BuildInReferenceLineLabelTextStylePolicyBuilderCollection _;

		/// <summary>
		/// Plugin type name that the accessor passes to the base constructor.
		/// </summary>
		public const string _pluginType = "ReferenceLineLabelTextStylePolicyBuilder";

		/// <summary>
		/// Synchronized on a static method locks on the type, so concurrent first calls still
		/// create only one instance.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
		public static _BuildInReferenceLineLabelTextStylePolicyBuilderCollection _defaultBuildInReferenceLineLabelTextStylePolicyBuilders()
		{
			if (_ == null)
			{
				_ = new _BuildInReferenceLineLabelTextStylePolicyBuilderCollection(new List<IReferenceLineLabelTextStylePolicyBuilder>(), _pluginType);
			}
			return _;
		}

		public _BuildInReferenceLineLabelTextStylePolicyBuilderCollection(List<IReferenceLineLabelTextStylePolicyBuilder> objects, string type)
			: base(objects, type) { }

		protected override IReferenceLineLabelTextStylePolicyBuilder _convert(IPlugin plugin)
		{
			if (plugin is IReferenceLineLabelTextStylePolicyBuilder)
			{
				return plugin as IReferenceLineLabelTextStylePolicyBuilder;
			}
			return null;
		}

		public IReferenceLineLabelTextStylePolicy _referenceLineLabelTextStylePolicy(List<IConfigPluginOption> pluginOptions, PluginCollection pluginCollection)
		{
			IReferenceLineLabelTextStylePolicy policy = null;
			// Builders are tried in the order _objects yields them, and the loop stops at the
			// first one that returns a policy, so earlier builders take precedence.
			foreach (var item in this._objects(pluginOptions, pluginCollection))
			{
				var builder = item.item;
				policy = builder._buildReferenceLineLabelTextStylePolicy();
				if (policy != null)
				{
					break;
				}
			}

			// The method never returns null: an empty builder list, or builders that all return
			// null, yields the default policy.
			if (policy == null)
			{
				return DefaultReferenceLineLabelTextStylePolicy._defaultReferenceLineLabelTextStylePolicy;
			}
			else
			{
				return policy;
			}
		}
	}
}
