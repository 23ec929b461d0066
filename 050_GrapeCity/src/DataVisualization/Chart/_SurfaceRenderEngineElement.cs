/*
 * Acts as the root element, with no parent, clipping or transform. It keeps a list of child
 * elements. When drawn, it sizes the render viewport to its own width and height and then draws
 * each child in list order. Its dimensions reject negative values.
 */
using System.Collections.Generic;

namespace GrapeCity.DataVisualization.Chart
{
  /// <summary>
  /// Implementation of the ISurfaceRenderEngineElement interface
  /// </summary>
  public class _SurfaceRenderEngineElement : _RenderEngineElement
    , ISurfaceRenderEngineElement
  {
    private double _width;
    private double _height;

    public _SurfaceRenderEngineElement(double width, double height)
      : base(null, null, null)
    {
      this.width = width;
      this.height = height;
      children = (new List<IRenderEngineElement>());
    }

    public double width
    {
      get
      {
        return this._width;
      }
      set
      {
        // Zero is accepted, but it makes draw a no-op.
        if (value < 0.0)
          throw new AssertError(ErrorCode.UnexpectedNegativeValue, new object[] { value });
        this._width = value;
      }
    }

    public double height
    {
      get
      {
        return this._height;
      }
      set
      {
        if (value < 0.0)
          throw new AssertError(ErrorCode.UnexpectedNegativeValue, new object[] { value });
        this._height = value;
      }
    }

    /// <summary>
    /// The list is created empty in the constructor and filled by callers. Children later in the
    /// list are drawn after earlier ones.
    /// </summary>
    public List<IRenderEngineElement> children { get; private set; }

    public override void draw(IRenderEngineApi renderEngine)
    {
      // If either dimension is zero, the viewport is not set and no child is drawn.
      if (width == 0 || height == 0)
        return;
      // The viewport is sized before any child draws.
      renderEngine.setRenderViewportSize(width, height);
      foreach (IRenderEngineElement child in children)
        child.draw(renderEngine);
    }
  }
}
