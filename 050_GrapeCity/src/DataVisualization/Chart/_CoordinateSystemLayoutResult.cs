/*
 * Holds the two rectangles from a coordinate-system layout, a logic rectangle and a plot
 * rectangle, fixed at construction because both setters are private.
 */
namespace GrapeCity.DataVisualization.Chart
{
  public class _CoordinateSystemLayoutResult : ICoordinateSystemLayoutResult
  {

    /// <summary>
    /// Neither argument is checked, so null rectangles are stored as given.
    /// </summary>
    public _CoordinateSystemLayoutResult(IRectangle plotLogicRect, IRectangle plotRect)
    {
      _plotLogicRect = plotLogicRect;
      _plotRect = plotRect;
    }

    private IRectangle plotLogicRect;

    public IRectangle _plotLogicRect
    {
      get
      {
        return this.plotLogicRect;
      }
      private set
      {
        this.plotLogicRect = value;
      }
    }

    private IRectangle plotRect;

    public IRectangle _plotRect
    {
      get
      {
        return this.plotRect;
      }
      private set
      {
        this.plotRect = value;
      }
    }

  }

}
