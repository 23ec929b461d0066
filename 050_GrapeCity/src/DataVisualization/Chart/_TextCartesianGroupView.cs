/*
 * Creates a text series view for each series of a cartesian group and binds the group's horizontal
 * axis. Binding looks up the coordinate system view named by the owner plot's definition in its
 * layout view. It then attaches the X axis option to that view and applies the group's x dimension
 * to the resulting axis.
 */
using System.Collections.Generic;
using GrapeCity.DataVisualization.Options;

namespace GrapeCity.DataVisualization.Chart
{
    public class _TextCartesianGroupView : _BaseCartesianGroupView<ICartesianPlotView, ITextCartesianSeriesView>, ITextCartesianGroupView
    {
        public _TextCartesianGroupView(ICartesianPlotView ownerView, ICartesianGroupDataModel dataModel)
            : base(ownerView, dataModel)
        {
        }

        protected override ITextCartesianSeriesView _createCartesianSeriesView(ICartesianSeriesDataModel data)
        {
            return new _TextCartesianSeriesView(this, data);
        }

        public override void _attachCoordinateSystem(List<IAxisOption> axisOptions)
        {
            var coordinateSystemView = _ownerView._getLayoutView()._coordinateSystemView(_ownerView._getDefinition().coordinateSystemDefinition);
            // A missing coordinate system view is not an error; the group just gets no horizontal
            // axis.
            if (coordinateSystemView == null)
            {
                return;
            }

            // Other coordinate system kinds are skipped silently, so only text-categories systems
            // receive this axis.
            var coordinateSystem = coordinateSystemView as ITextCategoriesCoordinateSystemView;
            if (coordinateSystem == null)
            {
                return;
            }

            var horizontalAxisOption = _Util.find(axisOptions, a => a.type == AxisType.X);
            // Unlike the missing-view cases, an absent X axis option throws.
            if (horizontalAxisOption == null)
            {
                throw new RuntimeError(ErrorCode.UnexpectedNullValue);
            }

            ___horizontalAxisView = coordinateSystem._attachAxisView(horizontalAxisOption, _getCartesianPlotView()._getDefinition());
            if (___horizontalAxisView == null)
            {
                return;
            }
            ___horizontalAxisView._applyDimension(this, _dataModel._x());
        }
    }
}
