/*
 * Keeps the set of injectors that lay out reference-line labels and runs them against a
 * reference-line overlay view. A lazily created shared instance starts with the single default
 * injector, tagged with the "ReferenceLineLabelLayout" plugin type. _convert narrows plugins to
 * this injector type. injectReferenceLineLabelLayout then calls inject on each entry the base
 * _objects returns for the given options and plugin collection, in that order.
 */
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using GrapeCity.DataVisualization.Options;

namespace GrapeCity.DataVisualization.Chart
{
    public class _BuildInReferenceLineLabelLayoutInjectorCollection: _BuildInObjectCollection<IReferenceLineLabelLayoutInjector>
    {
        private static _BuildInReferenceLineLabelLayoutInjectorCollection defaultInstance;
        
        /// <summary>
        /// Synchronized on a static method locks on the type, so two threads making the first call
        /// cannot each build their own shared instance.
        /// </summary>
        [MethodImpl(MethodImplOptions.Synchronized)]
        public static _BuildInReferenceLineLabelLayoutInjectorCollection defaultBuildInReferenceLineLabelLayoutInjectors()
        {
            if (defaultInstance == null)
            {
                // The shared collection holds only the default injector; any other injectors reach
                // it through the options and plugin collection passed at injection time.
                defaultInstance = new _BuildInReferenceLineLabelLayoutInjectorCollection(new List<IReferenceLineLabelLayoutInjector>{_DefaultReferenceLineLabelLayoutInjector.defaultInReferenceLineLabelLayoutInjector}, _BuildInReferenceLineLabelLayoutInjectorCollection._pluginType);
            }
            return defaultInstance;
        }

        /// <summary>
        /// Passed to the base constructor as the type of this collection.
        /// </summary>
        public const string _pluginType = "ReferenceLineLabelLayout";

        /// <param name="plugin"></param>
        protected override IReferenceLineLabelLayoutInjector _convert(IPlugin plugin)
        {
            // Plugins of any other kind yield null rather than an exception.
            if (plugin is IReferenceLineLabelLayoutInjector)
            {
                return plugin as IReferenceLineLabelLayoutInjector;
            }
            else
            {
                return null;
            }
        }

        /// <param name="objects"></param>
        /// <param name="type"></param>
        public _BuildInReferenceLineLabelLayoutInjectorCollection(System.Collections.Generic.List<IReferenceLineLabelLayoutInjector> objects, string type) : base(objects, type)
        {
        }

        /// <param name="owner"></param>
        /// <param name="options"></param>
        /// <param name="pluginCollection"></param>
        public void injectReferenceLineLabelLayout(IReferenceLineCartesianOverlayItemView owner, System.Collections.Generic.List<IConfigPluginOption> options, PluginCollection pluginCollection = null)
        {
            // Every entry receives the same owner and options list, so later injectors see
            // whatever earlier ones changed on the owner.
            foreach (var item in this._objects(options, pluginCollection))
            {
                item.item.inject(owner, options);
            }
        }
    }
}
