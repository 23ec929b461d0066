/*
 * Holds the two endpoints of an attached line as plain settable points, without any validation or
 * defaults of its own.
 */
namespace GrapeCity.DataVisualization.Chart
{
  public class LineAttachInfo : ILineAttachInfo
  {
    private IPoint _start;
    private IPoint _end;

    public IPoint start
    {
      get
      {
        return this._start;
      }
      set
      {
        this._start = value;
      }
    }

    public IPoint end
    {
      get
      {
        return this._end;
      }
      set
      {
        this._end = value;
      }
    }
  }
}
