using AggregateFunc = GrapeCity.ActiveReports.Rendering.Components.Chart.AggregateFunc;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Drawing;
using Microsoft.Win32;
using System.ComponentModel;
using GrapeCity.ActiveReports.Chart.Core;
using GrapeCity.ActiveReports.Rendering.Components.Chart.Draw;
using GrapeCity.ActiveReports.Rendering.Components.Chart.Items;
using GrapeCity.ActiveReports.Chart.Graphics;
using GrapeCity.ActiveReports.Rendering.Components.Chart.Graphics;

namespace GrapeCity.ActiveReports.Chart.Internal
{
	#region Axis collection

	sealed class HamCollection : CollectionBase
	{
		public int Add(ChartAxis anObject)
		{
			return base.List.Add((object)anObject);
		}

		public void Remove(ChartAxis anObject)
		{
			base.List.Remove((object)anObject);
		}

		public ChartAxis Item(int index)
		{
			return (ChartAxis)base.List[index];
		}

		public int IndexOf(ChartAxis value)
		{
			return base.List.IndexOf((object)value);
		}
	}
	#endregion
}

namespace GrapeCity.ActiveReports.Chart.Internal
{
  #region Scrollbar primitive

  /// <summary>
  ///  This class implements a scrollbar that is drawn on a device and
  ///  reports position changes through the PositionChanged event.
  /// </summary>
  class ScrollBar2
  {
    private System.Drawing.Color backColor= System.Drawing.Color.FromArgb(172,168,153);
    private System.Drawing.Color buttonColor= System.Drawing.Color.FromArgb(236,233,216);
    private System.Drawing.Color outlineColor= System.Drawing.Color.Black;
    private int width=10;
    private double rangeMin, rangeMax, scrollPos, scrollLen, scrollStepSize;
    private bool visible, enabled;
    private ScrollHandler pageLeftHandler;
    private PageRightHandler pageRightHandler;
    private LeftButtonHandler leftButtonHandler;
    private RightButtonHandler rightButtonHandler;
    private ThumbHandler thumbHandler;
    private ScrollPositionChangedHandler positionChanged;

    public ScrollBar2()
    {
      leftButtonHandler= new LeftButtonHandler(this);
      rightButtonHandler= new RightButtonHandler(this);
      pageLeftHandler= new PageHandler(this);
      pageRightHandler= new PageRightHandler(this);
      thumbHandler= new ThumbHandler(this);
    }

    /// <summary>
    ///   Current scrolling position in pixels, corresponds to leftmost visible point.
    /// </summary>
    public double ScrollPos
    {
      get { return scrollPos; }
      set
      {
        // Assigning NaN over NaN does not raise PositionChanged, because NaN never equals itself.
        bool changed = scrollPos != value && (!double.IsNaN(scrollPos) || !double.IsNaN(value));
        scrollPos = value;
        if (changed) {
          if (positionChanged != null)
            positionChanged(this, new ScrollPositionEventArgs(ScrollPos));
        }
      }
    }

    /// <summary>
    ///   Current scroller size in pixels.
    /// </summary>
    public double ScrollLen
    {
      get { return scrollLen; }
      set { scrollLen = Math.Abs(value); }
    }

    /// <summary>
    ///  Right scroll border, ScrollPos + ScrollLen.
    /// </summary>
    public double ScrollEnd { get { return scrollPos + scrollLen; } }

    /// <summary>
    ///  Controls the step of data scrolling (pixels per clicking less than scroller).
    /// </summary>
    public double ScrollStepSize
    {
      get { return scrollStepSize; }
      set { scrollStepSize = Math.Abs(value); }
    }

    /// <summary>
    ///   Toggles scrollbar visibility
    /// </summary>
    public bool Visible
    {
      get { return Enabled && visible && Width > 0; }
      set { visible = value; }
    }

    public bool Enabled
    {
      get { return enabled; }
      set { enabled = value; }
    }

    /// <summary>
    ///   Color of the scrollbar background.
    /// </summary>
    public Color BackColor
    {
      get { return backColor; }
      set { backColor = value; }
    }

    /// <summary>
    ///   Color of the buttons of the scrollbar.
    /// </summary>
    public Color ButtonColor
    {
      get { return buttonColor; }
      set { buttonColor = value; }
    }

    /// <summary>
    ///   Color to draw the outlines of the scrollbar elements.
    /// </summary>
    public Color OutlineColor
    {
      get { return outlineColor; }
      set { outlineColor = value; }
    }

    /// <summary>
    ///   Width of each scroller element in pixels
    /// </summary>
    public int Width
    {
      get { return width; }
      set { width = Math.Max(0, value); }
    }

    internal delegate void ScrollPositionChangedHandler(object source, ScrollPositionEventArgs e);

    public event ScrollPositionChangedHandler PositionChanged
    {
      add
      {
        ScrollPositionChangedHandler original, combined;
        // The handler is added lock-free by retrying the CompareExchange until no other thread has
        // replaced the delegate in between.
        do { original= positionChanged; combined= (ScrollPositionChangedHandler)Delegate.Combine(original, value); } while (!object.ReferenceEquals(original, System.Threading.Interlocked.CompareExchange<ScrollPositionChangedHandler>(ref positionChanged, combined, original)));
      }
      remove
      {
        ScrollPositionChangedHandler original, combined;
        do { original= positionChanged; combined= (ScrollPositionChangedHandler)Delegate.Remove(original, value); } while (!object.ReferenceEquals(original, System.Threading.Interlocked.CompareExchange<ScrollPositionChangedHandler>(ref positionChanged, combined, original)));
      }
    }

    /// <summary>
    ///   This method should be used to draw a scrollbar.
    /// </summary>
    /// <param name="device">Graphics output device</param>
    /// <param name="rect">Area allocated for drawing</param>
    /// <param name="coordReverser">An object that can reverse all the outputting objects</param>
    public void Draw(ProjectionRenderer device, RectangleF rect, IDeviceToUserTransform coordReverser)
    {
      if (rect.Width <= 0 || rect.Height <= 0 || !Visible)
        return;

      GrapeCity.ActiveReports.Chart.Graphics.Line outline= new GrapeCity.ActiveReports.Chart.Graphics.Line(outlineColor, 1);
      GrapeCity.ActiveReports.Chart.Graphics.Backdrop background= new GrapeCity.ActiveReports.Chart.Graphics.Backdrop(backColor);

      // The arrow buttons are drawn only when there is room for them plus at least one more button
      // width. The track is then shrunk by both button widths.
      if (rect.Width > Width*3)
      {
        System.Drawing.RectangleF buttonRect= rect;
        buttonRect.Width= buttonRect.Height= Width;
        // EndRender is called before each clickable item so that the following
        // RegisterMouseHandler binds only to that item.
        device.EndRender();
        DrawButton(device, buttonRect, ButtonType.Left); // left scroll button
        device.RegisterMouseHandler(leftButtonHandler);
        buttonRect.X= rect.Right - buttonRect.Width;
        device.EndRender();
        DrawButton(device, buttonRect, ButtonType.Right); // right scroll button
        device.RegisterMouseHandler(rightButtonHandler);

        rect.Width-= Width*2;
        rect.X+= Width;
      }

      // A zero range draws no thumb or page areas, so a bar without data shows only its buttons.
      double range= Math.Max(0, Math.Abs(this.rangeMin - this.rangeMax));

      if (range>0)
      {
        System.Drawing.RectangleF thumbRect= rect;
        // Thumb width and offset are proportional to the range. For example, a range of 100, a
        // length of 25 and a 200 px track give a 50 px thumb.
        thumbRect.Width= rect.Width * (float)(ScrollLen / range);
        thumbRect.X+= rect.Width * (float)((ScrollPos - this.rangeMin)/range);
        thumbRect.Height= Width;

      // scroller
        device.EndRender();
        DrawButton(device, thumbRect, ButtonType.Thumb);

        GrapeCity.ActiveReports.Chart.Graphics.DrawParams drawParams= new GrapeCity.ActiveReports.Chart.Graphics.DrawParams(-1, coordReverser);
        device.RegisterMouseHandler(thumbHandler, drawParams);

      // empty space
        if (thumbRect.X > rect.X) {
        RectangleShape emptyArea= new RectangleShape(outline, background, rect.X, rect.Y, thumbRect.X-rect.X, rect.Height);
          device.EndRender();
          device.AddItem(emptyArea);
          device.RegisterMouseHandler(pageLeftHandler);
        }

        if (thumbRect.Right < rect.Right) {
        RectangleShape emptyArea= new RectangleShape(outline, background, thumbRect.Right, rect.Y, rect.Right-thumbRect.Right, rect.Height);
          device.EndRender();
          device.AddItem(emptyArea);
          device.RegisterMouseHandler(pageRightHandler);
        }
      }
    }

    internal enum ButtonType
    {
      Command= 0,
      Thumb=1,
      Left=2,
      Right=3
    }

    private abstract class ScrollHandler : GrapeCity.ActiveReports.Chart.Graphics.IMouseHandler
    {
      protected ScrollBar2 owner;
      public abstract void OnMouseDown(GraphMouseEventArgs e);
      private ScrollHandler()                  {  }
      public ScrollHandler(ScrollBar2 parent) { owner= parent; }
      public virtual void OnMouseMove(GraphMouseEventArgs e)      {  }
      public void OnMouseEnter(GraphMouseEventArgs e)             {  }
      public void OnMouseHover(GraphMouseEventArgs e)             {  }
      public void OnMouseLeave(GraphMouseEventArgs e)             {  }
      public virtual void OnMouseUp(GraphMouseEventArgs e)        {  }
      public void OnMouseWheel(GraphMouseEventArgs e)             {  }
    }

    /// <summary>
    ///   Draws a single scrollbar button of the given type.
    /// </summary>
    private void DrawButton(ProjectionRenderer device, RectangleF rect, ButtonType type)
    {
      GrapeCity.ActiveReports.Chart.Graphics.Line outline= new GrapeCity.ActiveReports.Chart.Graphics.Line(outlineColor, 1);
      RectangleShape frame= new RectangleShape(outline, new GrapeCity.ActiveReports.Chart.Graphics.Backdrop(buttonColor), rect.X, rect.Y, rect.Width, rect.Height);
      device.AddItem(frame);

      if (width > 6) {
        if (type == ButtonType.Command)
        {
      Polyline dash= new Polyline(outline, new PointF(rect.X+3, rect.Y+((rect.Height)/2)), new PointF(rect.Right-3, rect.Y+((rect.Height)/2)));
          device.AddItem(dash);
        }
        else if (type == ButtonType.Thumb)
        {
        Polyline grip= new Polyline(outline, PointF.Empty, PointF.Empty);
          for(int n=0; n<3; ++n)
          {
            // Three grip lines are spaced 3 px apart around the thumb centre.
            grip.Points= new PointF[] { new PointF(rect.X+rect.Width/2+3*(n-1), rect.Y+3), new PointF(rect.X+rect.Width/2+3*(n-1), rect.Bottom-3) };
            device.AddItem(grip);
          }
        }
        else if (type == ButtonType.Left)
        {
          // The arrow half-width is a quarter of the inner button width, rounded down. For
          // example, a width of 10 gives 1, and the arrow spans 2 px across and 4 px high.
          float arrowSize= (float)Math.Floor(Math.Floor((rect.Width-4)/2.0)/2);
        Polyline leftArrow= new Polyline(new PointF[] { new PointF(rect.X+rect.Width/2+arrowSize, rect.Y+rect.Height/2-2*arrowSize), new PointF(rect.X+rect.Width/2-arrowSize, rect.Y+rect.Height/2), new PointF(rect.X+rect.Width/2+arrowSize, rect.Y+rect.Height/2+2*arrowSize) });
          leftArrow.LineStyle= outline;
          device.AddItem(leftArrow);
        }
        else if (type == ButtonType.Right)
        {
          float arrowSize= (float)Math.Floor(Math.Floor((rect.Width-4)/2.0)/2);
        Polyline rightArrow= new Polyline(outline, new PointF[] { new PointF(rect.X+rect.Width/2-arrowSize, rect.Y+rect.Height/2-2*arrowSize), new PointF(rect.X+rect.Width/2+arrowSize, rect.Y+rect.Height/2), new PointF(rect.X+rect.Width/2-arrowSize, rect.Y+rect.Height/2+2*arrowSize) });
          device.AddItem(rightArrow);
        }
      }
    }

    /// <summary>
    ///   Sets the length of a data available for scrolling
    ///   Scrolling then becomes available if possible.
    ///   other scrollbar parameters (position, scroller size, etc.) are not affected, it
    ///   should be done explicitly.
    /// </summary>
    /// <param name="min">range minimum</param>
    /// <param name="max">range maximum</param>
    public void SetRange(double min, double max)
    {
      rangeMin= Math.Min(min, max);
      rangeMax= Math.Max(min, max);
    }

    /// <summary>
    ///   This method amends other scrollbar parameters after amending of
    ///   scroller size, length etc.
    /// </summary>
    public void Validate()
    {
      // When enabled, the length is capped to the range and the position is clamped inside it.
      // When disabled, the thumb covers the whole range from rangeMin.
      double range= Math.Max(0, Math.Abs(this.rangeMin - this.rangeMax));

      if (Enabled)
      {
        // Length is set before position, because the upper bound of position depends on the new
        // length.
        ScrollLen= Math.Min(range, ScrollLen);
        ScrollPos= Math.Max(ScrollPos, this.rangeMin);
        ScrollPos= Math.Min(ScrollPos, this.rangeMax - ScrollLen);
      }
      else {
        ScrollLen= range;
        ScrollPos= this.rangeMin;
      }
    }

    #region Scroll event handling

    private class PageHandler : ScrollHandler
    {
      public PageHandler(ScrollBar2 parent) : base(parent){ }
      public override void OnMouseDown(GraphMouseEventArgs e)
      {
        owner.Scroll(ScrollCmd.Page);
      }
    }

    private class PageRightHandler : ScrollHandler
    {
      public PageRightHandler(ScrollBar2 parent) : base(parent){ }
      public override void OnMouseDown(GraphMouseEventArgs e)
      {
        owner.Scroll(ScrollCmd.Right | ScrollCmd.Page);
      }
    }

    private class LeftButtonHandler : ScrollHandler
    {
      public LeftButtonHandler(ScrollBar2 parent) : base(parent){ }
      public override void OnMouseDown(GraphMouseEventArgs e)
      {
        owner.Scroll(ScrollCmd.Left);
      }
    }

    private class RightButtonHandler : ScrollHandler
    {
      public RightButtonHandler(ScrollBar2 parent) : base(parent){ }
      public override void OnMouseDown(GraphMouseEventArgs e)
      {
        owner.Scroll(ScrollCmd.Right);
      }
    }

    private class ThumbHandler : ScrollHandler
    {
      private bool dragging;
      public ThumbHandler(ScrollBar2 parent) : base(parent){ }
      public override void OnMouseDown(GraphMouseEventArgs e)
      {
        dragging= e.IsLeftMouseButton;
      }
      public override void OnMouseMove(GraphMouseEventArgs e)
      {
        if (dragging) {
        // The mouse X is mapped into the range, and the position is shifted back by half the thumb
        // length so the thumb centres on the pointer. It is then clamped at rangeMin and snapped
        // to the step grid. The upper end is not clamped here.
        double position= (e.UserPoint.X-owner.ScrollPos)*(owner.rangeMax-owner.rangeMin)/owner.ScrollLen + owner.rangeMin - owner.ScrollLen/2;
          position= Math.Max(owner.rangeMin, position);
          // IEEERemainder returns a value within ±step/2 of zero. Subtracting it rounds the
          // position to the nearest multiple of the step counted from rangeMin. For example, with
          // step 10 and offset 17, the remainder is -3 and the result is 20.
          double remainder= Math.IEEERemainder(position-owner.rangeMin, owner.ScrollStepSize);
          if (remainder > owner.ScrollStepSize/2)
            position+= owner.ScrollStepSize;
          position-= remainder;
          if (owner.ScrollPos != position) {
            owner.ScrollPos= position;
          }
        }
      }
      public override void OnMouseUp(GraphMouseEventArgs e)
      {
        dragging= false;
      }
    }

    internal enum ScrollCmd
    {
      Left=          0,
      Right=         1,
      Step=          0,
      /// <summary>
      /// Commands combine by bit flags: bit 0 is the direction and bit 1 is the page flag. Left and
      /// Step are both 0, so they are simply the absence of the flags.
      /// </summary>
      Page=          2 // power of 2 !!
    }

    public void Scroll(ScrollCmd cmd)
    {
      if (!Enabled)
        return;
      // Page scrolls move by the thumb length and button clicks move by the step size. Right moves
      // are clamped so the thumb end stays within rangeMax, and left moves are clamped at
      // rangeMin.
      double step= ((cmd & ScrollCmd.Page) != 0) ? ScrollLen : ScrollStepSize;
      if ((cmd & ScrollCmd.Right) != 0)
        ScrollPos= Math.Min(ScrollPos + step, rangeMax - ScrollLen);
      else
        ScrollPos= Math.Max(ScrollPos - step, rangeMin);

      // Aligns current position on a step boundary (it would be simpler to do it with modulus, but that is not clear for -ve numbers)
      double remainder= Math.IEEERemainder(ScrollPos- rangeMin, ScrollStepSize);
      
      if (remainder > ScrollStepSize/2)
        ScrollPos+= ScrollStepSize;
      ScrollPos-= remainder;
    }

    internal class ScrollPositionEventArgs : EventArgs
    {
      private ScrollPositionEventArgs()    {  }
      private double newPosition;
      internal ScrollPositionEventArgs(double position) { newPosition= position; }

      public double NewPosition
      {
        get { return newPosition;  }
      }
    }

    #endregion		// Scroll event handling
  }
  #endregion		// Scrollbar primitive
}

namespace GrapeCity.ActiveReports.Chart.Internal
{
	/// <summary>
	/// Renderable element that fills its bounds with a backdrop.
	/// </summary>
	sealed class BackdropElement :  RenderableElement, ICloneable
	{
		#region Fields

		private Backdrop backdrop;

		#endregion

		#region Constructor(s)

		private BackdropElement()
		{
		}

		public BackdropElement(Backdrop backdrop)
		{
			GraphicsBackdrop  = backdrop;
		}
		#endregion

		#region Own Properties

		public Backdrop GraphicsBackdrop
		{
			get
			{
				return backdrop;
			}
			set
			{
				backdrop = value;
			}
		}
		#endregion

		#region Public Methods

		public override void Prepare(ProjectionRenderer device)
		{
		}

		#endregion

		#region Overrides

		protected override void DrawContent(ProjectionRenderer device)
		{
      // Picture backdrops are drawn only when the graphics style is also Picture. Otherwise
      // nothing is drawn.
      if ((backdrop == null) || ((backdrop.Style == BackdropStyle.Picture) && (backdrop.GraphicsBackdropStyle != BackdropStyle.Picture)) )
			{
				return;
			}

      // A separate render item is ended only when a mouse handler must be bound to this fill.
      if( ControlMouseHandler != null ) { 
        device.EndRender();
      }
			device.AddItem(new RectangleShape(null,
										  backdrop,
										  boundRect.X,
										  boundRect.Y,
										  boundRect.Width,
										  boundRect.Height));
			if( ControlMouseHandler != null )  { 
        device.RegisterMouseHandler(ControlMouseHandler); 
      };
		}

		public override void SetBoundRect(ProjectionRenderer device, RectangleF rc)
		{
			base.SetBoundRect (device, rc);
			// The backdrop is refitted whenever the bounds change, so gradients and pictures
			// follow the new rectangle.
			if (backdrop != null)
				backdrop.FitToRectangle(boundRect);
		}

		/// <summary>
		/// Clones this instance.
		/// </summary>
		/// <returns></returns>
		public object Clone()
		{
			return MemberwiseClone();
		}
		#endregion
	}
}

namespace GrapeCity.ActiveReports.Chart.Internal
{
	/// <summary>
	/// Base class for frame elements that can adjust a bounding rectangle.
	/// </summary>
	internal abstract class ChartElement : RenderableElement
	{
		protected ChartElement() {}

		#region Public Methods

		public override void Prepare(ProjectionRenderer device)
		{
		}

		#endregion

		#region Own Methods

		public abstract void RecalcBoundRect(ref RectangleF rect, bool bDeflate);

		#endregion
	}


/// <summary>
/// Frame element that draws a border line with an optional drop shadow.
  /// </summary>
  internal class LineElement : ChartElement
  {
    public LineElement(GrapeCity.ActiveReports.Chart.Graphics.Line line, int shadowWeight)
    {
      Line       = line;
      ShadowWeight = shadowWeight;
    }

    public LineElement(Color color, int lineWeight) : 
      this(new GrapeCity.ActiveReports.Chart.Graphics.Line(color, lineWeight), 0)
    { }

    public LineElement() : 
      this(new GrapeCity.ActiveReports.Chart.Graphics.Line(Color.Black, 0), 0)
    { }

    #region Own Properties

    public GrapeCity.ActiveReports.Chart.Graphics.Line Line
    {
      get
      {
        return line;
      }
      set
      {
        line = value;
      }
    }

    public int ShadowWeight
    {
      get { return shadowWeight; }
      set { shadowWeight = Math.Max(0, value); }
    }

    public bool ShadowVisible
    {
      get { return shadowVisible; }
    }
    
    Color shadowColor = Color.Black;
    public Color ShadowColor
    {
      get { return shadowColor; }
      set { shadowColor = value; }
    }

    #endregion

    #region Overrides

    public override void RecalcBoundRect(ref RectangleF rect, bool bDeflate)
    {
      // Deflate shrinks the rectangle by the border weight on each side and by the shadow weight
      // at the right and bottom. Inflate grows it by the same amounts.
      int neg= bDeflate ? -1 : 1;
      
      if(Line != null && Line.Style != GrapeCity.ActiveReports.Rendering.Components.Chart.Graphics.LineStyle.None && Line.Weight>0)
      {
        float delta= Line.Weight * neg;
        rect.Inflate(delta, delta);
        if(rect.Width < 0) rect.Width=0;
        if(rect.Height < 0) rect.Height=0;
      }

      // Shadow position adjustment
      float wid= rect.Width+shadowWeight*neg;
      float hgt= rect.Height+shadowWeight*neg;
      // The shadow is considered visible only when the rectangle would still have a positive size
      // after the shadow adjustment. The rectangle is changed only when that holds and the weight
      // is positive.
      shadowVisible= (wid>0)&&(hgt>0);
      if(shadowVisible&&shadowWeight>0)
      {
        rect.Width=wid;
        rect.Height=hgt;
      }
    }

    protected override void DrawContent(ProjectionRenderer device)
    {
      if(Line != null && Line.Style != GrapeCity.ActiveReports.Rendering.Components.Chart.Graphics.LineStyle.None && Line.Weight>0)
      {
        GrapeCity.ActiveReports.Chart.Graphics.Line border= Line;
        GrapeCity.ActiveReports.Chart.Graphics.Backdrop fill= new GrapeCity.ActiveReports.Chart.Graphics.Backdrop(Color.Transparent);

        RectangleF borderRect= boundRect;
        // The border path is inset by half the line weight so the stroke lies fully inside the
        // bounds.
        float delta= -0.5f * Line.Weight;
        borderRect.Inflate(delta, delta);
        if(shadowVisible)
        {
          borderRect.Width-= shadowWeight;
          borderRect.Height-= shadowWeight;
        }

        int borderWidth= (int)borderRect.Width;
        int borderHeight= (int)borderRect.Height;
        // A collapsed rectangle is drawn as a single horizontal or vertical line instead of a
        // zero-area rectangle.
        if( borderWidth > 0 && borderHeight>0) {
          device.AddItem(new RectangleShape(border, fill, (int)borderRect.X, (int)borderRect.Y, borderWidth, borderHeight));
        } else if( borderWidth > 0 ) {
          device.DrawPolyline(border, new PointF[] { new Point((int)borderRect.X, (int)borderRect.Y),
                                                  new Point((int)borderRect.X+borderWidth, (int)borderRect.Y) }, false);
        } else {
          device.DrawPolyline(border, new PointF[] { new Point((int)borderRect.X, (int)borderRect.Y),
                                                  new Point((int)borderRect.X, (int)borderRect.Y+borderHeight) }, false);
        }
      }

      if(shadowVisible&&shadowWeight>0 && shadowColor!=Color.Transparent)
      {
        GrapeCity.ActiveReports.Chart.Graphics.Line shadowLine= new GrapeCity.ActiveReports.Chart.Graphics.Line(ShadowColor, ShadowWeight);
        RectangleF shadowRect= boundRect;
        shadowRect.Offset(ShadowWeight, ShadowWeight);
        // The shadow is an L shape along the right and bottom edges, offset by the shadow weight
        // and shortened by 1.5 times the weight.
        shadowRect.Width-=1.5f*ShadowWeight;
        shadowRect.Height-=1.5f*ShadowWeight;

        device.AddItems(new Polyline[] { new Polyline(shadowLine, new PointF[] {
                                                  new PointF(shadowRect.Right, shadowRect.Top),
                                                  new PointF(shadowRect.Right, shadowRect.Bottom),
                                                  new PointF(shadowRect.Left, shadowRect.Bottom) }) });
      }
    }
    #endregion

    private int shadowWeight = 0;
    private GrapeCity.ActiveReports.Chart.Graphics.Line line = new GrapeCity.ActiveReports.Chart.Graphics.Line(System.Drawing.Color.Black, 0);
    private bool shadowVisible = true;
  }
}

namespace GrapeCity.ActiveReports.Chart.Internal
{
	#region Category axis

	/// <summary>
	/// The category axis manages ordered, discrete values on an axis.
	/// Labels are taken from the axis labels, then from the optional point name
	/// provider, and otherwise from the one-based value.
	/// </summary>
	internal sealed class CategoryAxis : ChartAxis
	{
    readonly System.IFormatProvider formatProvider;

    #region ctor

		public CategoryAxis(TextElement parent, AxisDirection axisDirection, System.IFormatProvider formatProvider) : base(parent, axisDirection)
		{
      this.formatProvider = formatProvider;
		}
	  #endregion

		
		#region Public Methods

		public override void GetPointsRange(out int startPointIndex, out int pointCount)
		{
			// The range runs from the truncated Min up to the truncated Max, with Max exclusive.
			// For example, Min 2.0 and Max 7.0 give start 2 and count 5.
			startPointIndex = (int)Min;
			pointCount      = (int)Max-startPointIndex;
		}

		/// <summary>
		/// Returns the world bounds of the cell of the given point, or zeros when the
		/// point is outside the visible range.
		/// </summary>
		/// <param name="startX"></param>
		/// <param name="endX"></param>
		public override void GetPointBounds(int pointIndex, out float startX, out float endX)
		{
      int start, count;

      GetPointsRange(out start, out count);

			// Points outside the visible range report zero bounds instead of throwing.
			if (start <= pointIndex && pointIndex-start < count)
			{
				startX = ToWorldFromValue(pointIndex);
				endX   = startX + CellWidth;
			}
			else
				startX = endX = 0;
		}

    /// <summary>
    /// Center of each ordered value to be displayed
    /// </summary>
    /// <param name="value">Point index</param>
    /// <returns>X offset of the point centre</returns>
    protected override float ToLabelWorld(double value)
    {
      // Labels sit at the centre of each category cell, half a unit past the value.
      return ToWorldFromValue(value + 0.5);
    }

		/// <summary>
		/// Position and count of text labels is independend from the number of data points. The number
		/// is determined by the number of possible values, while their position is controlled by scaling and
		/// data bounds only.
		/// </summary>
		protected override string FormatLabel(int lbIndex, double value)
    {
	    string text = string.Empty;
      // Only values at least half a major step before Max get a label, so no label is drawn past
      // the last cell.
      if(Max - value > 0.5*majorTickSettings.Step) {
        text= _labels[lbIndex];

        if(text.Length == 0 && DataPointNameProvider != null) {
          object name= DataPointNameProvider.GetPointName((int)value);
          if(name != null) {
            text= string.Format(formatProvider, labelFormatText, name);
          }
        }

        if(text.Length == 0) {
          // The fallback label is one-based. For example, value 0 is shown as "1".
          text= string.Format(formatProvider, labelFormatText, value+1);
        }
      }

      switch(text)
      {
        // A single space is used to suppress a label, and it is returned as empty.
        case " ":
          return string.Empty;
        default:
          return text;
      }
    }

    #endregion

    #region Properties

    public IPointNameProvider DataPointNameProvider
    {
      get { return pointNameProvider; }
      set { pointNameProvider = value; }
    }

    /// <summary>
		/// Width of a single category cell in world units, cached until the scale is recomputed.
		/// </summary>
		public override float CellWidth
		{
			get
			{
        // NaN marks the cached width as stale. ComputeWorldScale resets it, and the width is
        // rebuilt on first use.
        if( float.IsNaN(cellWidth) ) {
          cellWidth= (float)_coefficientValueToWorld;
        }
			  return cellWidth;
			}
		}

    protected override void ComputeWorldScale()
		{
			base.ComputeWorldScale();
      cellWidth= float.NaN;
    }

    #endregion

    #region Data members

    private float cellWidth= float.NaN;
    private IPointNameProvider pointNameProvider= null; // Optional name provider

    #endregion		// Data members

	}



	#endregion
}

namespace GrapeCity.ActiveReports.Chart.Internal
{
	/// <summary>
	/// Layout element that keeps a reference to the chart painter, which provides
	/// general services used for rendering.
	/// </summary>
	internal class EngineElement
	: LayoutElement
	{

		#region Private data members

		private ChartPainter painter;

		#endregion		// Private data members

		#region ctor

		/// <summary>
		/// 
		/// </summary>
		/// <param name="engine"></param>
		public EngineElement(ChartPainter engine)
		{
			painter= engine;
		}
		#endregion

		#region Properties

		/// <summary>
		/// Reference to the parent Engine object.
		/// </summary>
		public ChartPainter Engine
		{
			get { return painter; }
		}
		#endregion
    
		#region Public Methods

		public override void Prepare(ProjectionRenderer device)
		{
			base.Prepare (device);
		}
		#endregion

	}

}

namespace GrapeCity.ActiveReports.Chart.Internal
{
	#region Series view
	/// <summary>
	/// Draws a group of series on a single plane defined by a pair of axes and
	/// composes the texts of the data point labels.
	/// </summary>
	internal class SeriesView : DrawableElement
	{

		#region Construction

		/// <summary>
		/// Constructs the series view by assigning the associated axes and
		/// positional z-order.
		/// </summary>
		/// <param name="axisX">Axis used for the X direction</param>
		/// <param name="axisY">Axis used for the Y direction</param>
		/// <param name="z">Z position of the plane</param>
		public SeriesView(ChartAxis axisX, ChartAxis axisY, float z, IFormatProvider formatProvider, GrapeCity.ActiveReports.Chart.Graphics.Line seriesLine)
		{
			this.axisX = axisX;
			this.axisY = axisY;
			this.seriesLine = seriesLine;
			this.z   = z;
      this.formatProvider = formatProvider;
    }
		#endregion		// Construction

		#region Properties

		public bool Visible
		{
			get { return visible; }
			set { visible = value; }
		}

		public ChartAxis AxisX { get { return axisX; } }

		/// <summary>
		///  Axis used for the Y direction.
		/// </summary>
		public ChartAxis AxisY { get { return axisY; } }
		public GrapeCity.ActiveReports.Chart.Graphics.Line SeriesLine { get { return seriesLine; } }
		public float Z
		{
			get { return z; }
			set { z= value;}
		}

    /// <summary>
    /// The collection is created on first access and bound to this view.
    /// </summary>
    public ChartSeriesCollection SeriesViews
		{
			get
			{
				if (seriesViews==null)
				{
					seriesViews= new ChartSeriesCollection(this);
				}
				return seriesViews;
			}
		}

    public SeriesRenderer Renderer { get { return seriesRenderer; } set { seriesRenderer= value; } }
		#endregion


		#region Draw methods

		internal float layerZPos; // Last used z position
		internal float layerZScale; // and z scale

		/// <summary>
		/// Primary draw method, draws the series with the renderer and then
		/// the annotations on the plane of the layer.
		/// </summary>
		public void Draw(ref RenderContext layerDrawContext)
		{
			// RaisePostDraw always follows RaisePreDraw, even on the early return for a missing
			// renderer or an invisible view.
			try
      {
        RaisePreDraw(layerDrawContext.device);

	      SeriesRenderer renderer= Renderer;

	      if( renderer == null || !Visible ) {
		      return;
        }

        layerZPos= layerDrawContext.zPos;
        layerZScale= layerDrawContext.zScale;

	      // The plane origin is lifted by Z scaled with the context z-scale, so each layer draws
	      // at its own depth along its axis vectors.
	      layerDrawContext.device.SetPlane(new Vector3d(0, 0, Z*layerDrawContext.zScale), axisX.AxisWorldVector, axisY.AxisWorldVector);
        bool preserveColor= layerDrawContext.device.PreserveColor2;
        // PreserveColor2 is forced on only while the renderer draws, and the caller's setting is
        // restored afterwards.
        layerDrawContext.device.PreserveColor2= true;
	      renderer.Draw(layerDrawContext.device, ref layerDrawContext);
        layerDrawContext.device.PreserveColor2= preserveColor;

	      AnnotationContainer annotations= _annotations;
	      if( annotations != null ) {
          // Annotations are drawn unlit. The light ratio is restored after they are drawn.
          float lightRatio= layerDrawContext.device.DirectionalLightRatio;
          layerDrawContext.device.DirectionalLightRatio= 0;
          annotations.Draw(layerDrawContext.device, AxisX, AxisY);
          layerDrawContext.device.DirectionalLightRatio= lightRatio;
	      }
			} finally {
        RaisePostDraw(layerDrawContext.device);
      }
		}
		#endregion

    #region Point labeling



    internal bool DrawLabel(ProjectionRenderer device)
    {
      bool drawn= false;
      if(labelSeriesView!=null) {
        // Directional light is turned off so label text is not shaded. The previous ratio is put
        // back afterwards.
        float lightRatio= device.DirectionalLightRatio;
        device.DirectionalLightRatio= 0;
      // The label is composed from the remembered series, point and renderer format. An empty
      // result draws nothing and returns false.
      string text= GetLabelText(labelSeriesView, labelPointNo, labelRenderer.Format);
        if(text != null && text.Length>0) {
          using(new ProjectionRenderer.StateScope(device)) {
            device.DirectionalLightRatio= 0;
            // The output region is reset to the origin and the plane is flipped to screen axes
            // with Y pointing down. This lets labelPosition be given in output pixels. StateScope
            // restores the previous device state afterwards.
            device.OutputRegion= new Rectangle(Point.Empty, device.OutputRegion.Size);
            device.SetPlane(Vector3d.UnitY*device.OutputRegion.Height, Vector3d.UnitX, -Vector3d.UnitY);
            labelRenderer.Draw(device, labelPosition, text, 0);
          }
          drawn= true;
        }
        device.DirectionalLightRatio= lightRatio;
      }
      return drawn;
    }
    
    private void AddArgument(object[] arguments, ChartUtilities.StringList names, int index, string name, object value)
    {
      arguments[index]= value; names[index]= name;
    }
    
    /// <summary>
    /// Identifies label object by a point index and returns a text to display. Method
    /// parses label mask and composes displayed text as needed. It is certainly possible
    /// for the mask to contain {} chars but be not a real macrotext, though it is normal way
    /// to have missing macronames. As a digest, it is assumed that in the format mask
    /// all {} chars form a macro and should be replaced.
    /// Custom formats are fully supported.
    /// </summary>
    /// <param name="seriesView">Series whose point is labeled</param>
    /// <param name="pointNo">Index of the point in the series</param>
    /// <param name="formatMask">Label format mask</param>
    /// <returns>Text displayed for this label at this point</returns>
    public string GetLabelText(ChartSeries2 seriesView, int pointNo, string formatMask)
    {
      // GetLabelText turns every failure after this check into "#ERROR:" label text. Only a null
      // series escapes as an exception.
      if(seriesView == null) {
        throw new ArgumentNullException("sv");
      }
      try
      {
        return BuildLabelText(seriesView, pointNo, formatMask);
      } catch(Exception e) {
        return string.Format(CultureInfo.InvariantCulture, "#ERROR: {0}", e.Message);
      }
    }

    private string BuildLabelText(ChartSeries2 seriesView, int pointNo, string formatMask)
    {
      // An empty or null mask means no label, and no arguments are built for it.
      if(formatMask==null || formatMask.Length==0)
        return string.Empty;
      
      if(Renderer == null || pointNo >= seriesView.PointCount || seriesView.SeriesSet.Count < Renderer.SeriesIndex(SeriesIndexes.Count))
        return string.Empty;

      ChartUtilities.StringList argumentNames= new ChartUtilities.StringList();
      int seriesCount= seriesView.SeriesSet.Count;
      // Slots 0..seriesCount-1 hold "Value0".."ValueN". After them come up to 9 named extras
      // (Index, Name, Value, XValue, YValue, PTotal, PPct, Total, Pct), then one slot per DataBind
      // provider. For example, 2 series and 1 provider give 12 slots.
      object[] arguments= new object[seriesCount+9+(seriesView.LabelsDataProviders == null ? 0 : seriesView.LabelsDataProviders.Length)];
      ChartUtilities.StringList macroNames= new ChartUtilities.StringList();
      
      // A macro is a word right after '{' that ends with ':', '|' or '}'. The ':' case allows .NET
      // format specifiers such as {Value:N2}. The match covers the opening brace and the
      // terminator, so Length is the name length plus 2.
      System.Text.RegularExpressions.Regex macroRegex= new System.Text.RegularExpressions.Regex("\\{(\\w+)[:|\\}]");
      System.Text.RegularExpressions.MatchCollection matches= macroRegex.Matches(formatMask);
      int matchIndex= matches.Count;
      // Macros are collected in reverse order, and each distinct name is kept once. Only the
      // presence of PTotal, PPct, Total and Pct is checked later, so the order of this list does
      // not matter.
      while(--matchIndex >= 0)
      {
      string macroName= matches[matchIndex].Groups[1].Value;
        if(macroNames.IndexOf(macroName) < 0) macroNames.Add(macroName);
      }

      object value;
      // Named arguments start right after the per-series slots. Their index depends on which
      // optional arguments are added, so macros are resolved by name through argumentNames, never
      // by a fixed position.
      int i= seriesCount;
      int m= Renderer.SeriesIndex(SeriesIndexes.Value);
      // The point index is passed as a double, so numeric format specifiers apply to it the same
      // way they do to values.
      AddArgument(arguments, argumentNames, i++, "Index", (double)pointNo);

      if(seriesView.PointNameProvider != null)
        AddArgument(arguments, argumentNames, i++, "Name", seriesView.PointNameProvider.GetPointName(pointNo));

      // Date-time series hold OLE Automation dates as doubles. They are converted so that date
      // format specifiers work in the mask.
      if(seriesView.SeriesSet[m].IsDateTime)
        AddArgument(arguments, argumentNames, i++, "Value", DateTime.FromOADate(seriesView.SeriesSet[m][pointNo]));
      else
        AddArgument(arguments, argumentNames, i++, "Value", seriesView.SeriesSet[m][pointNo]);
      
      // A negative index means the renderer has no separate X series. XValue then falls back to
      // the point index.
      if(Renderer.SeriesIndex(SeriesIndexes.XValue) >= 0)
      {
      double xValue= seriesView.SeriesSet[Renderer.SeriesIndex(SeriesIndexes.XValue)][pointNo];
        if(seriesView.SeriesSet[Renderer.SeriesIndex(SeriesIndexes.XValue)].IsDateTime)
          value= DateTime.FromOADate(xValue);
        else
          value= xValue;
      }
      else
        value= (double)pointNo;
      AddArgument(arguments, argumentNames, i++, "XValue", value);
      // Without a dedicated Y series, YValue falls back to the main value series m.
      if(Renderer.SeriesIndex(SeriesIndexes.YValue) >= 0)
      {
      double yValue= seriesView.SeriesSet[Renderer.SeriesIndex(SeriesIndexes.YValue)][pointNo];
        if(seriesView.SeriesSet[Renderer.SeriesIndex(SeriesIndexes.YValue)].IsDateTime)
          value= DateTime.FromOADate(yValue);
        else
          value= yValue;
      } 
      else
      {
      double yValue= seriesView.SeriesSet[m][pointNo];
        if(seriesView.SeriesSet[m].IsDateTime)
          value= DateTime.FromOADate(yValue);
        else
          value= yValue;
      }
      AddArgument(arguments, argumentNames, i++, "YValue", value);

      // The point total sums series m at this point across every series view in the layer. Series
      // shorter than pointNo are skipped, not treated as an error.
      if(macroNames.IndexOf("PTotal") >= 0 || macroNames.IndexOf("PPct") >= 0)
      {
        value= 0.0;
        foreach(ChartSeries2 series in SeriesViews)
          if(pointNo < series.SeriesSet[m].Count) {
            value= (double)value+series.SeriesSet[m][pointNo];
          }

        AddArgument(arguments, argumentNames, i++, "PTotal", value);
        // A zero total gives positive infinity rather than throwing. For example, values 2 and 3
        // with total 5 give PPct 40 for the first.
        AddArgument(arguments, argumentNames, i++, "PPct", (((double)value) == 0.0 ? double.PositiveInfinity : seriesView.SeriesSet[m][pointNo]*100.0/((double)value)));
      }

      // Total and Pct use the sum of the whole value series of this view, not of the layer.
      if(macroNames.IndexOf("Total") >= 0 || macroNames.IndexOf("Pct") >= 0)
      {
        value= seriesView.SeriesSet[m].CalcAggValue(AggregateFunc.Sum);
        AddArgument(arguments, argumentNames, i++, "Total", value);
        AddArgument(arguments, argumentNames, i++, "Pct", (((double)value) == 0.0 ? double.PositiveInfinity : seriesView.SeriesSet[m][pointNo]*100.0/((double)value)));
      }

      if(seriesView.LabelsDataProviders != null)
        for(int n= 0; n < seriesView.LabelsDataProviders.Length; n++)
        {
        double dataValue= seriesView.LabelsDataProviders[n][pointNo];
          if(seriesView.LabelsDataProviders[n].IsDateTime)
            value= DateTime.FromOADate(dataValue);
          else
            value= dataValue;
          AddArgument(arguments, argumentNames, i++, "DataBind"+n, value);
        }
      
      // The per-series values fill the reserved leading slots directly by position n, independent
      // of the running index i.
      for(int n= 0; n < seriesCount; ++n)
      {
        if(seriesView.SeriesSet[n].IsDateTime)
          AddArgument(arguments, argumentNames, n, "Value"+n, DateTime.FromOADate(seriesView.SeriesSet[n][pointNo]));
        else
          AddArgument(arguments, argumentNames, n, "Value"+n, seriesView.SeriesSet[n][pointNo]);
      }

      
      string text= formatMask;
      matchIndex= matches.Count;
      // Replacement runs from the last match to the first. Each rewrite changes the text length
      // after the match only, so the Index values of earlier matches stay valid.
      while(--matchIndex >= 0)
      {
      string macroName= matches[matchIndex].Groups[1].Value;
      int argumentIndex= argumentNames.IndexOf(macroName);
        // A known macro becomes its argument index, and the braces and terminator are kept. For
        // example, in "{Value:N2}" with Value at index 5, the text before Index+1 keeps "{", "5"
        // is inserted, and the text from Index+Length-1 keeps ":N2}". The result is "{5:N2}".
        text= (argumentIndex >= 0)
          ? text.Substring(0, matches[matchIndex].Index+1) + argumentIndex.ToString(CultureInfo.InvariantCulture) + text.Substring(matches[matchIndex].Length+matches[matchIndex].Index-1)
          : text.Substring(0, matches[matchIndex].Index)+"?#"+macroName+"{0"+text.Substring(matches[matchIndex].Length+matches[matchIndex].Index-1);
      }

      // Any FormatException from an unbalanced brace or an out-of-range index is caught in
      // GetLabelText and returned as "#ERROR:" text.
      return string.Format(formatProvider, text, arguments);
    }

    #endregion

    #region local data members

    internal int labelPointNo= -1;
    private ChartAxis axisX; // X-Y axes pair
    private ChartAxis axisY;
    private GrapeCity.ActiveReports.Chart.Graphics.Line seriesLine;
    private float z; // Z-point
    private SeriesRenderer seriesRenderer; // renderer
    private ChartSeriesCollection seriesViews= null;   // Collection of series views

    internal PlotArea3D seriesContainer; 

    // Data/label drawing support
    public AnnotationContainer _annotations; // Drawing objects collection
    
    private bool visible= true;
    internal ChartSeries2 labelSeriesView;
    internal DataLabel2 labelRenderer;
    internal System.Drawing.PointF labelPosition;
    private readonly IFormatProvider formatProvider;

    #endregion		// local data members

    #region comparer object (used to re-draw in reverse order)
    /// <summary>
    /// Series view comparator -- IComparer implementation
    /// </summary>
    internal class SeriesZComparer : IComparer
  	{
      private int direction= 1;

      public SeriesZComparer(bool accending)
      {
        direction= accending ? 1 : -1;
      }

      public int Compare(object x, object y)
      {
  	    SeriesView l1= x as SeriesView; SeriesView l2= y as SeriesView;
  
  	    // A non-SeriesView sorts before any view. When both are null, -1 is still returned.
  	    if(l1 == null) return -1;
  	    if(l2 == null) return 1;
  
        // Views are ordered only by the sign of the Z difference. Equal Z or a NaN difference gives
        // 0, and the sign is flipped for descending order.
        float diff = l1.Z - l2.Z;
        return float.IsNaN(diff) ? 0 : direction * Math.Sign(diff);
      }
  	}
	#endregion

	}
	#endregion
}
