#nullable disable
namespace GrapeCity.DataVisualization.Chart
{
  /// <summary>Parallel plot view model utility internal use only.</summary>
  /// <exclude />
  public class _ParallelPlotViewModelUtility
  {
    /// <summary>Parallel plot view model utility internal use only.</summary>
    /// <exclude />    
    public static IParallelSeriesModel _toParallelSeriesModel(IViewModel model)
    {
      // The interface query must succeed before casting, so a model that merely implements the
      // type without reporting it yields null.
      if (model.queryInterface(nameof(IParallelSeriesModel)) == null)
      {
        return null;
      }
      return  model as IParallelSeriesModel;
    }

    /// <summary>Parallel point model utility internal use only.</summary>
    /// <exclude />  
    public static IParallelPointModel _toParallelPointModel(IViewModel model)
    {
      if (model.queryInterface(nameof(IParallelPointModel)) == null)
      {
        return null;
      }

      // Still null when the query succeeds but the object does not implement the interface.
      return model as IParallelPointModel;
    }
  }
}
