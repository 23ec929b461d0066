/*
 * Wraps a Cartesian group view so it can be placed inside an overlay view as an overlay item. The
 * overlay given to the constructor goes to the base class, and the wrapped group view is handed
 * back unchanged by _getCartesianGroupView. Layout forwards to _layoutContent, and this type
 * reports itself as ElementType.OverlayItem.
 */
using GrapeCity.DataVisualization.Common;
using GrapeCity.Enterprise.Data.Common;
using GrapeCity.DataVisualization;
using GrapeCity.DataVisualization.Chart;
using GrapeCity.DataVisualization.Chart.Options;
using GrapeCity.ActiveReports.Drawing;

namespace GrapeCity.DataVisualization.Chart
{
    public class _CartesianOverlayGroupView : _BaseView<ICartesianOverlayView>, ICartesianOverlayGroupView, IView, IQueryInterface
    {
        /// <summary>
        /// Set only in the constructor and never replaced, so _getCartesianGroupView always returns
        /// the view passed in.
        /// </summary>
        private readonly ICartesianGroupView _internalGroupView;


        public _CartesianOverlayGroupView(ICartesianOverlayView overlayView, ICartesianGroupView groupView) : base(overlayView)
        {
            _internalGroupView = groupView;
        }


        #region IView members

        public void _layout(IRender render, IRectangle rectangle, IRenderContext context)
        {
            _layoutContent(render, rectangle, context);
        }

        /// <summary>
        /// The body is empty, so laying out this wrapper does not touch the wrapped group view or
        /// use the rectangle it is given.
        /// </summary>
        protected void _layoutContent(IRender render, IRectangle rectangle, IRenderContext context)
        {

        }

        public ICartesianGroupView _getCartesianGroupView()
        {
            return _internalGroupView;
        }

        /// <summary>
        /// Returns the base class's _ownerView rather than the wrapped group view.
        /// </summary>
        public IViewModel parent
        {
            get
            {
                return _ownerView;
            }
        }

        public GrapeCity.DataVisualization.Options.ElementType type
        {
            get
            {
                return GrapeCity.DataVisualization.Options.ElementType.OverlayItem;
            }
        }


        /// <summary>
        /// Overrides the base to return null for every name.
        /// </summary>
        public override IQueryInterface queryInterface(string name)
        {
            return null;
        }

        #endregion
    }
}
