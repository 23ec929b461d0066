/*
 * Holds a rectangle's position, size and stroke and fill settings, and draws it through a render
 * engine. The constructor reads each style value once and stores it, so reassigning a property on
 * the style object later does not change this element. The style properties stay publicly settable
 * and apply at the next draw. Draw first loads these values into the engine's current state and
 * then asks the engine to render the rectangle with the clipping and transform kept by the base
 * class.
 */
using System;

namespace GrapeCity.DataVisualization.Chart
{
    /// <summary>
    /// Implements the _RectangleRenderEngineElement class:
    /// IRectangleRenderEngineElement interface
    /// </summary>
    public class _RectangleRenderEngineElement : _RenderEngineElement, IRectangleRenderEngineElement
    {
      /// <summary>
      /// The nullable values are handed to the render engine unchanged in draw, including null.
      /// </summary>
      private System.Nullable<double> _fillOpacity;
      private IColor _fill;
      private System.Nullable<double> _strokeOpacity;
      private IColor _stroke;
      private System.Nullable<double> _strokeWidth;
      private string _strokeDasharray;
      private System.Nullable<bool> _scalingStroke;

      /// <summary>
      /// Clipping and transform go to the base class. The style argument must not be null, because
      /// each of its members is read here.
      /// </summary>
      public _RectangleRenderEngineElement(IRenderEngineElementParent parent, double left, double top, double width, double height, IStyle style, IRegion clipping, IMatrix transform)
        : base(parent, clipping, transform)
      {
        this.left = left;
        this.top = top;
        this.width = width;
        this.height = height;
        fillOpacity = style.fillOpacity;
        fill = style.fill;
        strokeOpacity = style.strokeOpacity;
        stroke = style.stroke;
        strokeWidth = style.strokeWidth;
        strokeDasharray = style.strokeDasharray ;
        scalingStroke = style.scalingStroke;
      }


      /// <summary>
      /// The geometry has private setters, so it is fixed once the element is built.
      /// </summary>
      public double left { get; private set; }

      public double top { get; private set; }

      public double width { get; private set; }

      public double height { get; private set; }

      public System.Nullable<double> fillOpacity
      {
        get
        {
          return this._fillOpacity;
        }
        set
        {
          this._fillOpacity = value;
        }
      }

      public IColor fill
      {
        get
        {
          return this._fill;
        }
        set
        {
          this._fill = value;
        }
      }

      public System.Nullable<double> strokeOpacity
      {
        get
        {
          return this._strokeOpacity;
        }
        set
        {
          this._strokeOpacity = value;
        }
      }

      public IColor stroke
      {
        get
        {
          return this._stroke;
        }
        set
        {
          this._stroke = value;
        }
      }

      public System.Nullable<double> strokeWidth
      {
        get
        {
          return this._strokeWidth;
        }
        set
        {
          this._strokeWidth = value;
        }
      }

      public string strokeDasharray
      {
        get
        {
          return this._strokeDasharray;
        }
        set
        {
            this._strokeDasharray = value;
        }
      }

      public System.Nullable<bool> scalingStroke
      {
        get
        {
          return this._scalingStroke;
        }
        set
        {
          this._scalingStroke = value;
        }
      }
      public override void draw(IRenderEngineApi renderEngine)
        {
            // A zero or negative size draws nothing and leaves the engine's state untouched. For
            // example, a width of 0 with a height of 10 returns here.
            if (width <= 0 || height <= 0)
                return;
            // The state must be set before renderRect, which takes no style arguments. Each of
            // these seven properties is reassigned, null included, so settings left by a
            // previously drawn element are overwritten.
            renderEngine.fillOpacity = fillOpacity;
            renderEngine.fill = fill;
            renderEngine.strokeOpacity = strokeOpacity;
            renderEngine.stroke = stroke;
            renderEngine.strokeWidth = strokeWidth;
            renderEngine.strokeDasharray = strokeDasharray;
            renderEngine.scalingStroke = scalingStroke;
            renderEngine.renderRect(left, top, width, height, clipping, transform);
      }
    }
}
