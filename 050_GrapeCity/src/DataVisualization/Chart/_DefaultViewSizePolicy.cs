/*
 * Acts both as a view size policy builder and as the policy it builds. It applies only to plots
 * panes and leaves sizes unchanged.
 */
namespace GrapeCity.DataVisualization.Chart
{
    public class _DefaultViewSizePolicy : IViewSizePolicy, IViewSizePolicyBuilder, IQueryInterface
    {
        /// <summary>
        /// For any other element type it returns null, so _viewSizePolicy in
        /// _BuildInViewSizeBuilderCollection moves on to the next builder.
        /// </summary>
        public IViewSizePolicy build(ILayoutView layoutView)
        {
            if ((layoutView.type == GrapeCity.DataVisualization.Options.ElementType.PlotsPane))
            {
                return this;
            }
            else
            {
                return null;
            }
        }

        public IQueryInterface queryInterface(string name)
        {
            return null;
        }
        
        /// <summary>
        /// The width argument is not consulted; a viewSize of 120 comes back as 120.
        /// verticalViewSize treats height the same way.
        /// </summary>
        public double horizontalViewSize(double viewSize, ILayoutView layoutView, System.Nullable<double> width)
        {
            return viewSize;
        }
        
        public double verticalViewSize(double viewSize, ILayoutView layoutView, System.Nullable<double> height)
        {
            return viewSize;
        }
    }
}
