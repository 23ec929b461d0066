/*
 * Holds a view together with a dimension; both are set once in the constructor and stay fixed
 * afterwards.
 */
namespace GrapeCity.DataVisualization.Chart
{
    public class _ViewDimension : IViewDimension
    {
        private IView viewField;
        private IDimension dimensionField;

        /// <summary>
        /// Neither argument is checked, so null is stored as given.
        /// </summary>
        public _ViewDimension(IView view, IDimension dimension)
        {
            _view = view;
            _dimension = dimension;
        }

        public IView _view { private set
            { this.viewField = value; }
            get => this.viewField; }
        public IDimension _dimension { private set
            { this.dimensionField = value; }
            get => this.dimensionField; }
    }
}
