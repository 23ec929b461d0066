/*
 * Groups the rectangle, view and margin of one chart legend as three settable properties with no
 * checks or defaults.
 */
namespace GrapeCity.DataVisualization.Chart
{
  using GrapeCity.DataVisualization.Options;

  public class _LegendRect
  {
    /// <summary>
    /// Backing field for rect; it stays null until assigned.
    /// </summary>
    IRectangle element;

    public IRectangle rect
    {
      get
      {
        return this.element;
      }
      set
      {
        this.element = value;
      }
    }

    private ILegendView _legendView;

    public ILegendView view
    {
      get
      {
        return _legendView;
      }
      set
      {
        _legendView = value;
      }
    }

    private IMarginOption _marginOption;

    public IMarginOption margin
    {
      get
      {
        return _marginOption;
      }
      set
      {
        _marginOption = value;
      }
    }
  }
}
