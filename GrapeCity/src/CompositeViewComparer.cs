/*
 * Orders two views by running a chain of comparers and taking the first non-zero result. The
 * constructor builds the chain once. The parallel plot definition's hover-policy view order
 * comparer goes first, when one is set, and the selection comparer goes last, so selection state
 * only decides between views the order comparer ranks equal.
 */
using System.Collections.Generic;

internal class CompositeViewComparer : GrapeCity.DataVisualization.Chart.IComparer<GrapeCity.DataVisualization.Chart.IView>
{
    private readonly List<GrapeCity.DataVisualization.Chart.IComparer<GrapeCity.DataVisualization.Chart.IView>> comparers;
    public CompositeViewComparer(GrapeCity.DataVisualization.Chart.IParallelPlotDefinition definition)
    {
        this.comparers = new List<GrapeCity.DataVisualization.Chart.IComparer<GrapeCity.DataVisualization.Chart.IView>>();
        GrapeCity.DataVisualization.Chart.IComparer<GrapeCity.DataVisualization.Chart.IView> orderComparer = definition._hoverBehaviorPolicy._visualViewOrderComparer;
        if (orderComparer != null)
        {
            GrapeCity.DataVisualization.TypeScript.ArrayExtension.push<GrapeCity.DataVisualization.Chart.IComparer<GrapeCity.DataVisualization.Chart.IView>>(this.comparers, orderComparer);
        }
        GrapeCity.DataVisualization.TypeScript.ArrayExtension.push<GrapeCity.DataVisualization.Chart.IComparer<GrapeCity.DataVisualization.Chart.IView>>(this.comparers, SelectedViewComparer.Instance);
    }
    public double _compare(GrapeCity.DataVisualization.Chart.IView x, GrapeCity.DataVisualization.Chart.IView y)
    {
        double result = default;
        foreach (GrapeCity.DataVisualization.Chart.IComparer<GrapeCity.DataVisualization.Chart.IView> comparer in this.comparers)
        {
            result = comparer._compare(x, y);
            // Zero means a tie, so the next comparer is tried; if every comparer ties, the views
            // compare as equal.
            if (result != 0d)
            {
                return result;
            }
        }
        return 0d;
    }
}
