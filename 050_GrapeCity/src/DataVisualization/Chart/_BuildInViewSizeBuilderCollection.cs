/*
 * Holds the built-in view size policy builders and picks a policy for a layout view. One shared
 * instance, seeded with a single _DefaultViewSizePolicy, is created lazily. _viewSizePolicy walks
 * the builders from _objects in order, returns the first policy a builder produces, and otherwise
 * falls back to a new default policy.
 */
namespace GrapeCity.DataVisualization.Chart
{
    public class _BuildInViewSizeBuilderCollection : _BuildInObjectCollection<IViewSizePolicyBuilder>
    {
        private static _BuildInViewSizeBuilderCollection _defaultInstance;
        
        public const string _pluginType = "ViewSizePolicy";
        
        /// <summary>
        /// Synchronized makes this static method run under a lock on the type, so concurrent first
        /// callers all receive the same instance.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
        public static _BuildInViewSizeBuilderCollection _defaultBuildInViewSizeBuilders()
        {
            if (_defaultInstance != null)
            {
                return _defaultInstance;
            }
            else
            {
                _defaultInstance = new _BuildInViewSizeBuilderCollection(new System.Collections.Generic.List<IViewSizePolicyBuilder>(new IViewSizePolicyBuilder[] {
                            new _DefaultViewSizePolicy()}), _pluginType);
                return _defaultInstance;
            }
        }
        
        public _BuildInViewSizeBuilderCollection(System.Collections.Generic.List<IViewSizePolicyBuilder> objects, string type) : 
                base(objects, type)
        {
        }
        
        /// <summary>
        /// A plugin that does not implement IViewSizePolicyBuilder is turned into null here.
        /// </summary>
        protected override IViewSizePolicyBuilder _convert(IPlugin plugin)
        {
            if ((plugin is IViewSizePolicyBuilder))
            {
                return plugin as IViewSizePolicyBuilder;
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// The first non-null build result wins, so builder order decides the policy. Because a
        /// fresh default is returned when nothing matches, this method never returns null, even for
        /// views other than PlotsPane, for which the default builder itself returns null.
        /// </summary>
        public IViewSizePolicy _viewSizePolicy(ILayoutView layoutView, System.Collections.Generic.List<GrapeCity.DataVisualization.Options.IConfigPluginOption> options, PluginCollection pluginCollection = null)
        {
            IViewSizePolicy viewSizePolicy = default(IViewSizePolicy);
            foreach (_BuildInObjectInfo<IViewSizePolicyBuilder> builderInfo in _objects(options, pluginCollection))
            {
                viewSizePolicy = builderInfo.item.build(layoutView);
                if (viewSizePolicy != null)
                {
                    return viewSizePolicy;
                }
            }
            return new _DefaultViewSizePolicy();
        }
    }
}
