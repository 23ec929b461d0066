/*
 * Orders two views by asking a chain of comparers in turn and using the first nonzero answer. The
 * constructor builds the chain once. The hover policy's view order comparer goes first if one is
 * set. Then comes ViewOrderComparer when selection is enabled or the plot is stacked, and
 * SelectionComparer otherwise.
 */
using System.Collections.Generic;
using GrapeCity.DataVisualization.Chart;
using GrapeCity.DataVisualization.TypeScript;
using ElementType = GrapeCity.DataVisualization.Options.ElementType;


internal class CartesianCompositeViewComparer : GrapeCity.DataVisualization.Chart.IComparer<GrapeCity.DataVisualization.Chart.IView>
{
  private readonly List<GrapeCity.DataVisualization.Chart.IComparer<IView>> _chain;
  public CartesianCompositeViewComparer(GrapeCity.DataVisualization.Chart.ICartesianPlotDefinition that)
  {
    this._chain = new List<GrapeCity.DataVisualization.Chart.IComparer<IView>>();
    GrapeCity.DataVisualization.Chart.IComparer<IView> userDefineComparer = that._hoverBehaviorPolicy._visualViewOrderComparer;
    if (userDefineComparer != null)
    {
      ArrayExtension.push(this._chain, userDefineComparer);
    }
    if ((that._dvConfigOption.selectionMode != GrapeCity.DataVisualization.Options.SelectionMode.None) || that._isStack())
    {
      ArrayExtension.push(this._chain, ViewOrderComparer.Instance);
    }
    else
    {
      ArrayExtension.push(this._chain, SelectionComparer.Instance);
    }
  }

  /// <summary>
  /// Later comparers only break ties. For example, if the first gives 0 and the next gives -1, the
  /// result is -1. A result of 0 means no comparer told the views apart.
  /// </summary>
  public double _compare(IView a, IView b)
  {
    double result = 0;
    double decisive = 0;
    foreach (var item in this._chain)
    {
      result = item._compare(a, b);
      if (result != 0)
      {
        decisive = result;
        break;
      }
    }
    return decisive != 0 ? decisive : 0;
  }

}
