/*
 * Lazily creates one shared collection of axis policies tagged with the "AxisAddtional" plugin
 * type, and applies each policy that _objects yields for the given plugin options to an axis view
 * alongside the other axis views.
 */
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using GrapeCity.DataVisualization.Options;

namespace GrapeCity.DataVisualization.Chart
{
	public class _BuildInAxisAddtionalCollection : _BuildInObjectCollection<IAxisAddtionalPolicy>
	{
		private static _BuildInAxisAddtionalCollection _BuildInAxisAddtionalsField;
		public const string _pluginType = "AxisAddtional";

		/// <summary>
		/// Runs under a lock on the type, so concurrent first calls still create only one shared
		/// instance.
		/// </summary>
		[MethodImpl(MethodImplOptions.Synchronized)]
		public static _BuildInAxisAddtionalCollection _buildInAxisAddtionals()
		{
			if (_BuildInAxisAddtionalsField == null)
			{
				_BuildInAxisAddtionalsField = new _BuildInAxisAddtionalCollection(new List<IAxisAddtionalPolicy>(), _pluginType);
			}
			return _BuildInAxisAddtionalsField;
		}

		public _BuildInAxisAddtionalCollection(List<IAxisAddtionalPolicy> objects, string type) : base(objects, type)
		{
		}

		protected override IAxisAddtionalPolicy _convert(IPlugin plugin)
		{
			if (plugin is IAxisAddtionalPolicy)
			{
				return plugin as IAxisAddtionalPolicy;
			}
			return null;
		}

		/// <summary>
		/// Every yielded policy runs in turn with its own option and nothing stops the loop early;
		/// with no entries the axis view is left untouched.
		/// </summary>
		public void _applyAxisViewAddtional(IAxisView axisView, List<IAxisView> axisViews, List<IConfigPluginOption> pluginOptions, PluginCollection pluginCollection = null)
		{
			foreach (_BuildInObjectInfo<IAxisAddtionalPolicy> item in _objects(pluginOptions, pluginCollection))
			{
				item.item.apply(axisView, axisViews, item.option);
			}
		}
	}
}
