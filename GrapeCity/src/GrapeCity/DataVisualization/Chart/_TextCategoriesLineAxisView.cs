/*
 * A line axis for text categories that draws no major tick marks and no axis line, and reserves no
 * space for unit labels. It builds its title with a text title view and draws vertical grid lines.
 */
namespace GrapeCity.DataVisualization.Chart
{
    public class _TextCategoriesLineAxisView : _BaseLineAxisView<ITextCategoriesCoordinateSystemView>
    {
        public _TextCategoriesLineAxisView(ITextCategoriesCoordinateSystemView coordinateSystemView, IAxisDefinition axisDefinition) : base(coordinateSystemView, axisDefinition)
        {
        }

        protected override Options.TickMark _majorTicks()
        {
            return Options.TickMark.None;
        }

        protected override bool _axisLine()
        {
            return false;
        }

        public override string _title()
        {
            var option = this._definition._option;
            if (option.title != null)
            {
                return option.title;
            }
            return null;
        }

        protected override IAxisTitleView _createTitleView()
        {
            return new _TextAxisTitleView(this);
        }

        protected override ISize _measureUnitLabel(IRender render, ISize suggestedSize)
        {
            // A zero size means unit labels take no room in the axis layout.
            return new Size(0d, 0d);
        }

        protected override IGridLineView _createGridLineView(double tick, bool isMajor, IPoint startPoint, IPoint endPoint)
        {
            return new _VerticalLineGridLineView(this, tick, isMajor, startPoint, endPoint);
        }
    }
}
