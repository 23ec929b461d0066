/*
 * Orders views for painting: every series view sorts before every point view, points sort by their
 * own selection first across all series, then by series index, then by point index, and series
 * sort by selection then by data model index. Unlike SelectionComparer, a point's place does not
 * depend on whether its series is selected.
 */
using GrapeCity.DataVisualization.Chart;

/// <summary>
/// Represents a comparer that compares views in painting order.
/// </summary>
internal class ViewOrderComparer : IComparer<IView>
{

    public static readonly ViewOrderComparer Instance = new ViewOrderComparer();

    public double _compare(IView a, IView b)
    {
        if (a == b)
        {

            return 0;
        }

        if (a is ICartesianSeriesView && b is ICartesianPointView)
        {

            return -1;
        }

        if (b is ICartesianSeriesView && a is ICartesianPointView)
        {

            return 1;
        }

        if (a is _CartesianPointView && b is _CartesianPointView)
        {

            if ((a as _CartesianPointView)._isSelected() == (b as _CartesianPointView)._isSelected())
            {

                // Points in the same series order by point index; otherwise the series view index
                // decides, so point 7 of series 0 sorts before point 0 of series 1, since 0 - 1 =
                // -1.
                if ((a as _CartesianPointView)._getCartesianSeriesView()._index() == (b as _CartesianPointView)._getCartesianSeriesView()._index())
                {

                    return (a as _CartesianPointView)._index() - (b as _CartesianPointView)._index();
                }
                else
                {

                    return (a as _CartesianPointView)._getCartesianSeriesView()._index() - (b as _CartesianPointView)._getCartesianSeriesView()._index();
                }
            }
            else
            {
                if ((a as _CartesianPointView)._isSelected())

                {

                    // A selected point sorts after an unselected one regardless of series or
                    // index.
                    return 1;
                }
                else
                {

                    return -1;
                }
            }
        }

        if (a is ICartesianSeriesView && b is ICartesianSeriesView)
        {
            ICartesianSeriesView cartesianSeriesView1 = a as ICartesianSeriesView, cartesianSeriesView2 = b as ICartesianSeriesView;

            if (cartesianSeriesView1._isSelected() == cartesianSeriesView2._isSelected())
            {

                return cartesianSeriesView1._getCartesianSeriesDataModel()._index() - cartesianSeriesView2._getCartesianSeriesDataModel()._index();
            }
            else
            {
                if (cartesianSeriesView1._isSelected())

                {

                    return 1;
                }
                else
                {

                    return -1;
                }
            }
        }

        // Any other pair, such as views of other kinds, compares as equal.
        return 0;
    }
}
