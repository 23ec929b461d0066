/*
 * Pairs a Graphics surface with a fixed PointF offset behind the IRenderContext interface,
 * exposing both read-only exactly as they were given at construction.
 */
using System.Drawing;
using System.ComponentModel;

namespace GrapeCity.ActiveReports.Win.Internal
{
  [EditorBrowsable(EditorBrowsableState.Never)]
  internal sealed class GraphicsRenderContext2 : GrapeCity.ActiveReports.Core.Document.JaldaFen.Table.IRenderContext
  {
    readonly private Graphics _graphics;
    /// <summary>
    /// PointF is a struct, so this holds its own copy and later changes to the caller's point do
    /// not reach it.
    /// </summary>
    readonly private PointF _offset;

    public GraphicsRenderContext2(Graphics graphics, PointF offset)
    {
      // Stored as given, with no null check.
      _graphics = graphics;
      _offset = offset;
    }

    public Graphics Graphics
    {
      get
      {
        return _graphics;
      }
    }

    public PointF Offset
    {
      get
      {
        return _offset;
      }
    }
  }
}
