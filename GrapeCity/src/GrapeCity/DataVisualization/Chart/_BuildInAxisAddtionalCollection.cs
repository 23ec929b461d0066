/*
 * Holds one lazily created, process-wide collection of axis add-on policy plugins registered under
 * the "AxisAddtional" type, and runs the selected policies against an axis view. A caller gets the
 * shared instance from _buildInAxisAddtionals and then calls _applyAxisViewAddtional, which walks
 * the entries that the base _objects method yields for the given plugin options.
 */
using GrapeCity.DataVisualization.Options;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace GrapeCity.DataVisualization.Chart
{
    public class _BuildInAxisAddtionalCollection : _BuildInObjectCollection<IAxisAddtionalPolicy>
    {
        #region buildins
        #region  singleton
        private static _BuildInAxisAddtionalCollection _instance;
        #endregion

        public const string _pluginType = "AxisAddtional";

        /// <summary>
        /// Synchronized on a static method locks on the type, so two threads calling at once cannot
        /// each create an instance and have one overwrite the other.
        /// </summary>
        [MethodImpl(MethodImplOptions.Synchronized)]
        public static _BuildInAxisAddtionalCollection _buildInAxisAddtionals()
        {
            if (_instance == null)
            {
                _instance = new _BuildInAxisAddtionalCollection(new List<IAxisAddtionalPolicy>(), _pluginType);
            }
            return _instance;
        }

        public _BuildInAxisAddtionalCollection(List<IAxisAddtionalPolicy> objects, string type)
            :
            base(objects, type)
        { }
        #endregion

        #region  override
        /// <summary>
        /// A plugin that does not implement the policy interface comes back as null rather than
        /// throwing.
        /// </summary>
        protected override IAxisAddtionalPolicy _convert(IPlugin plugin)
        {
            if (plugin is IAxisAddtionalPolicy)
            {
                return plugin as IAxisAddtionalPolicy;
            }
            else
            {
                return null;
            }
        }
        #endregion

        public void _applyAxisViewAddtional(IAxisView axisView, List<IAxisView> axisViews, List<IConfigPluginOption> pluginOptions, PluginCollection pluginCollection = null)
        {
            // Every yielded policy runs, in the order _objects yields them, and each receives its
            // own option; nothing stops the loop early.
            foreach (_BuildInObjectInfo<IAxisAddtionalPolicy> i in _objects(pluginOptions, pluginCollection))
            {
                i.item.apply(axisView, axisViews, i.option);
            }
        }
    }
}
