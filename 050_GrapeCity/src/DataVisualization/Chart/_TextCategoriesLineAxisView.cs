/*
 * Axis view for a text-categories coordinate system that draws neither major tick marks nor an
 * axis line, and gives the unit label no room. Its title comes straight from the axis option and
 * is shown through a _TextAxisTitleView. Grid lines are built as vertical-line grid line views.
 */
using GrapeCity.DataVisualization.Options;

namespace GrapeCity.DataVisualization.Chart
{
    public class _TextCategoriesLineAxisView : _BaseLineAxisView<ITextCategoriesCoordinateSystemView>
    {
        /// <param name="coordinateSystemView"></param>
        /// <param name="axisDefinition"></param>
        public _TextCategoriesLineAxisView(ITextCategoriesCoordinateSystemView coordinateSystemView, IAxisDefinition axisDefinition) : base(coordinateSystemView, axisDefinition)
        {
        }

        protected override TickMark _majorTicks()
        {
            return TickMark.None;
        }

        protected override bool _axisLine()
        {
            return false;
        }

        public override string _title()
        {
            var axisOption = this._definition._option;
            // A null option title gives null, so no title text is shown for this axis.
            if (axisOption.title != null)
            {
                return axisOption.title;
            }

            return null;
        }

        protected override IAxisTitleView _createTitleView()
        {
            return new _TextAxisTitleView(this);
        }

        /// <param name="render"></param>
        /// <param name="suggestedSize"></param>
        protected override ISize _measureUnitLabel(IRender render, ISize suggestedSize)
        {
            // A zero size means layout reserves no space for a unit label on this axis.
            return new Size(0d, 0d);
        }

        /// <param name="tick"></param>
        /// <param name="isMajor"></param>
        /// <param name="startPoint"></param>
        /// <param name="endPoint"></param>
        protected override IGridLineView _createGridLineView(double tick, bool isMajor, IPoint startPoint, IPoint endPoint)
        {
            // Major and minor grid lines both use the vertical-line view, with isMajor passed
            // through.
            return new _VerticalLineGridLineView(this, tick, isMajor, startPoint, endPoint);
        }
    }
}
