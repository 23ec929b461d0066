/*
 * Pairs a data label's text lines with the point they describe and exposes them as one string.
 */
namespace GrapeCity.DataVisualization.Chart
{

  public class _DataLabelContent : IDataLabelContent
  {

    public _DataLabelContent(System.Collections.Generic.List<string> lines, IPointView point)
    {
      this.lines = lines;
      this.point = point;
    }

    public IPointView _point()
    {
      return point;
    }

    private readonly System.Collections.Generic.List<string> lines;

    public string text
    {
      get
      {
        // Lines are joined with newline separators, e.g. ["A","12"] gives "A\n12"; a null list
        // gives null text, not an empty string.
        if ((lines != null))
        {
          return GrapeCity.DataVisualization.TypeScript.ArrayExtension.join(lines, "\n");
        };
        return null;
      }
    }

    private readonly IPointView point;

  }

}
