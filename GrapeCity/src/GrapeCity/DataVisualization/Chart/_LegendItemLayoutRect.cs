/*
 * Holds a legend item's view together with its measured width and height, clamping any negative
 * dimension to zero.
 */
namespace GrapeCity.DataVisualization.Chart
{
    public class _LegendItemLayoutRect
    {
        private double _width;
        public double width
        {
            get
            {
                return this._width;
            }
            set
            {
                this._width = value;
            }
        }

        private double _height;
        public double height
        {
            get
            {
                return this._height;
            }
            set
            {
                this._height = value;
            }
        }

        private ILegendItemView _view;
        public ILegendItemView view
        {
            get
            {
                return this._view;
            }
            set
            {
                this._view = value;
            }
        }

        public _LegendItemLayoutRect(ISize size, ILegendItemView view)
        {
            width = size.width;
            height = size.height;
            // A size of -5 by 12 is stored as 0 by 12, so a negative measurement adds no width or
            // height to the layout.
            if (size.width < 0)
            {
                width = 0;
            }
            if (size.height < 0)
            {
                height = 0;
            }
            this.view = view;
        }
    }
}
