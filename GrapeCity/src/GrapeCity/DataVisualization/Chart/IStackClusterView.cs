/*
 * A stacked group of Cartesian point views that reports its visibility, its plot view, its member
 * points, its top and bottom points, and the sum of its values.
 */
using System.Collections.Generic;
namespace GrapeCity.DataVisualization.Chart
{
    public interface IStackClusterView
    {
        bool _visible();

        ICartesianPlotView _plotView();

        List<ICartesianPointView> _points();
        ICartesianPointView FindTopPoint();

        ICartesianPointView _bottom();

        double SumValues();

    }
}
