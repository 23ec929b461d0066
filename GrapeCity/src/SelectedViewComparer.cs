/*
 * Compares views by selection state alone, through one shared static instance that holds no state.
 */
using System.Collections.Generic;

internal class SelectedViewComparer : GrapeCity.DataVisualization.Chart.IComparer<GrapeCity.DataVisualization.Chart.IView>
{
    public static readonly SelectedViewComparer Instance = new SelectedViewComparer();
    public double _compare(GrapeCity.DataVisualization.Chart.IView x, GrapeCity.DataVisualization.Chart.IView y)
    {
        // Unless both views can report selection, the result is zero, so a mixed pair or a pair of
        // plain views is a tie.
        if (x is GrapeCity.DataVisualization.Chart.ISelectingView)
        {
            if (y is GrapeCity.DataVisualization.Chart.ISelectingView)
            {
                return this.CompareSelection((GrapeCity.DataVisualization.Chart.ISelectingView)x, (GrapeCity.DataVisualization.Chart.ISelectingView)y);
            }
        }
        return 0d;
    }
    /// <summary>
    /// A selected x against an unselected y gives 1, the reverse gives -1, and equal states give 0.
    /// </summary>
    private int CompareSelection(GrapeCity.DataVisualization.Chart.ISelectingView x, GrapeCity.DataVisualization.Chart.ISelectingView y)
    {
        if (x._isSelected())
        {
            if (!y._isSelected())
            {
                return 1;
            }
        }
        else
        {
            if (y._isSelected())
            {
                return -1;
            }
        }
        return 0;
    }
}
