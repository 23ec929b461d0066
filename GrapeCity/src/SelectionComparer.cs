/*
 * Orders series and point views so that, within each kind, unselected views sort before selected
 * ones and ties fall back to index. Mixed pairs go through CompareSeriesToPoint, with the
 * point-first case negated, so a series sorts before its own points and before points of series
 * that compare equal to it.
 */
using GrapeCity.DataVisualization.Chart;

/// <summary>
/// Represents a comparer that compares views in painting order.
/// </summary>
internal class SelectionComparer : IComparer<IView>
{

    public static readonly SelectionComparer Instance = new SelectionComparer();

    public double _compare(IView a, IView b)
	{
        if (a is ICartesianSeriesView && b is _CartesianPointView)
        {

            return this.CompareSeriesToPoint((a as ICartesianSeriesView), (b as _CartesianPointView));
        }
        else if (a is _CartesianPointView && b is ICartesianSeriesView)
        {

            // Swapping the arguments and negating the result gives a point-before-series pair the
            // opposite sign of the series-first case.
            return -this.CompareSeriesToPoint((b as ICartesianSeriesView), (a as _CartesianPointView));
        }
        else if (a is ICartesianSeriesView && b is ICartesianSeriesView)
        {

            return this.CompareSeries((a as ICartesianSeriesView), (b as ICartesianSeriesView));
        }
        else if (a is _CartesianPointView && b is _CartesianPointView)
        {

            return this.CompareCartesianPoints((a as _CartesianPointView), (b as _CartesianPointView));
        }

        // Views that are neither Cartesian series nor point views compare as equal.
        return 0;
    }
	protected double CompareCartesianPoints(ICartesianPointView a, ICartesianPointView b)
    {
        double dResult = 0;
        if (a._getCartesianSeriesView() == b._getCartesianSeriesView())
        {

            if (a._isSelected() == b._isSelected())
            {

                // Same series and same selection state: for point indices 2 and 5 this gives -3,
                // so the lower index sorts first.
                dResult = a._index() - b._index();

            }
            else if (a._isSelected())
            {

                dResult = 1;
            }
            else
            {

                dResult = -1;
            }
        }
        else
        {

            dResult = CompareSeries(a._getCartesianSeriesView(), b._getCartesianSeriesView());
        }

        return dResult;
    }

	protected double CompareSeries(ICartesianSeriesView a, ICartesianSeriesView b)
    {
        if (a._isSelected() == b._isSelected())
        {

            return a._getCartesianSeriesDataModel()._index() - b._getCartesianSeriesDataModel()._index();
        }
        else
        {
            if (a._isSelected())

            {

                return 1;
            }
            else
            {

                return -1;
            }
        }
    }

	protected double CompareSeriesToPoint(ICartesianSeriesView a, ICartesianPointView b)
    {
        if (b._getCartesianSeriesView() == a)
        {

            return -1;
        }

        double dResult = CompareSeries(a, b._getCartesianSeriesView());

        if (dResult == 0)
        {

            // Series that tie on selection and data model index still place the series before the
            // point.
            return -1;
        }
        else
        {

            return dResult;
        }
    }
}
