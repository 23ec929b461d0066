/*
 * Keeps one lazily created, shared collection of reference-line label layout injectors, seeded
 * with the default injector and tagged with the plugin type string. To lay out a reference line's
 * labels, injectReferenceLineLabelLayout asks the base collection's _objects for the entries that
 * apply to the given options and plugin collection, then calls inject on each in turn. _convert
 * lets the base class keep only plugins that implement the injector interface.
 */
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace GrapeCity.DataVisualization.Chart
{
    public class _BuildInReferenceLineLabelLayoutInjectorCollection : _BuildInObjectCollection<IReferenceLineLabelLayoutInjector>
    {
        private static _BuildInReferenceLineLabelLayoutInjectorCollection _buildInSeriesLabelLayoutInjectorCollection;

        public const string _pluginType = "ReferenceLineLabelLayout";

        /// <summary>
        /// Synchronized locks the method on the type, so the null check and creation run atomically
        /// and concurrent first callers all get the same instance.
        /// </summary>
        [MethodImpl(MethodImplOptions.Synchronized)]
        public static _BuildInReferenceLineLabelLayoutInjectorCollection defaultBuildInReferenceLineLabelLayoutInjectors()
        {
            if (_buildInSeriesLabelLayoutInjectorCollection == null)
            {
                _buildInSeriesLabelLayoutInjectorCollection = new _BuildInReferenceLineLabelLayoutInjectorCollection(
                    new List<IReferenceLineLabelLayoutInjector>()
                    {
                        _DefaultReferenceLineLabelLayoutInjector.defaultInReferenceLineLabelLayoutInjector
                    },
                    _pluginType);
            }

            return _buildInSeriesLabelLayoutInjectorCollection;
        }

        public _BuildInReferenceLineLabelLayoutInjectorCollection(List<IReferenceLineLabelLayoutInjector> objects, string type) : base(objects, type)
        {
        }

        /// <summary>
        /// A plugin that does not implement the injector interface is turned into null instead of
        /// throwing.
        /// </summary>
        protected override IReferenceLineLabelLayoutInjector _convert(IPlugin plugin)
        {
            if (plugin is IReferenceLineLabelLayoutInjector)
            {
                return (IReferenceLineLabelLayoutInjector)plugin;
            }

            return null;
        }

        public void injectReferenceLineLabelLayout(IReferenceLineCartesianOverlayItemView owner, List<GrapeCity.DataVisualization.Options.IConfigPluginOption> options, PluginCollection pluginCollection = null)
        {
            foreach (var item in this._objects(options, pluginCollection))
            {
                // Each entry wraps its injector in item, and every injector receives the same
                // owner and options.
                item.item.inject(owner, options);
            }
        }
    }
}
