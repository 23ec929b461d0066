/*
 * Chooses how a layout view's size is adjusted. _viewSizePolicy asks each builder that the
 * inherited _objects yields for the given options and plugins to build a policy. It returns the
 * first non-null result and otherwise a new _DefaultViewSizePolicy, which applies only to plots
 * panes and passes sizes through unchanged.
 */
namespace GrapeCity.DataVisualization.Chart
{
    public class _BuildInViewSizeBuilderCollection : _BuildInObjectCollection<IViewSizePolicyBuilder>
    {
        private static _BuildInViewSizeBuilderCollection defaultBuilders;
        public const string _pluginType = "ViewSizePolicy";

        /// <summary>
        /// Synchronized locks on the type, so concurrent first calls create one shared collection,
        /// seeded with a single default builder.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
        public static _BuildInViewSizeBuilderCollection _defaultBuildInViewSizeBuilders()
        {
            if (defaultBuilders == null)
            {
                defaultBuilders = new _BuildInViewSizeBuilderCollection(new System.Collections.Generic.List<IViewSizePolicyBuilder>() { new _DefaultViewSizePolicy() }, _pluginType);
            }
            return defaultBuilders;
        }

        public _BuildInViewSizeBuilderCollection(System.Collections.Generic.List<IViewSizePolicyBuilder> objects, string type) : base(objects, type)
        {
        }

        protected override IViewSizePolicyBuilder _convert(IPlugin plugin)
        {
            // Plugins of any other kind become null.
            return plugin is IViewSizePolicyBuilder ? plugin as IViewSizePolicyBuilder : null;
        }

        public IViewSizePolicy _viewSizePolicy(ILayoutView layoutView, System.Collections.Generic.List<GrapeCity.DataVisualization.Options.IConfigPluginOption> options, PluginCollection pluginCollection = null)
        {
            IViewSizePolicy policy = null;
            // The first builder that returns a policy wins, and later builders are not asked.
            foreach (var item in _objects(options, pluginCollection))
            {
                policy = item.item.build(layoutView);
                if (policy != null)
                {
                    return policy;
                }
            }

            // Reached when every builder returned null or none was yielded.
            return new _DefaultViewSizePolicy();
        }
    }

    public class _DefaultViewSizePolicy : IViewSizePolicy, IViewSizePolicyBuilder, IQueryInterface
    {
        public IViewSizePolicy build(ILayoutView layoutView)
        {
            // For other element kinds, null tells the caller to keep looking.
            if (layoutView.ElementKind == GrapeCity.DataVisualization.Options.ElementType.PlotsPane)
            {
                return this;
            }

            return null;
        }

        public IQueryInterface queryInterface(string name)
        {
            return null;
        }

        public double horizontalViewSize(double viewSize, ILayoutView layoutView, System.Nullable<double> width)
        {
            // Width and height are ignored, and the incoming size is returned as is.
            return viewSize;
        }

        public double verticalViewSize(double viewSize, ILayoutView layoutView, System.Nullable<double> height)
        {
            return viewSize;
        }
    }
}
