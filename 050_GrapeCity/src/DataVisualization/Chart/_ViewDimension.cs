/*
 * Holds a fixed pairing of a view and a dimension. Both are given to the constructor and have
 * private setters, so nothing outside the class can change them afterwards.
 */
namespace GrapeCity.DataVisualization.Chart {
    public class _ViewDimension : IViewDimension {
        IView __view;
        IDimension __dimension;

        /// <summary>
        /// Arguments are stored without null checks.
        /// </summary>
        public _ViewDimension(IView view, IDimension dimension) {
            _view = view;
            _dimension = dimension;
        }

        /// View that contains this dimension
        public IView _view {
            get {
                return __view;
            }

            private set {
                __view = value;
            }
        }

        /// Dimension in question.
        public IDimension _dimension {
            get {
                return __dimension;
            }

            private set {
                __dimension = value;
            }
        }
    }
}
