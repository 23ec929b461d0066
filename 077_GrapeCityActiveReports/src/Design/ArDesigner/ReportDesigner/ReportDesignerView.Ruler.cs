/*
 * VRuler draws a vertical ruler beside the report design surface, split into one segment per entry
 * in Bands. Each segment is a grab-button strip of Thickness pixels followed by a ruled area of
 * Len (or DynaLen) times the designer's vertical DPI. HitTest maps a client point to a band's
 * button, its bottom size strip or its ruled area. The mouse handlers use that result to start a
 * drag that resizes the band above the button, raise SizeBand while dragging and BandSizeEnd on
 * release or double-click, or start vertical selection tracking. OnPaint fills margins, band
 * backgrounds, selection and highlight areas, then hands each ruled rectangle to PaintBand for
 * ticks and labels.
 */
#region using

using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Drawing;
using System.Drawing.Design;
using System.Windows.Forms;
#endregion

namespace GrapeCity.ActiveReports.Design.ArDesigner.ReportDesigner
{
  internal class VRuler : Ruler
  {
    #region fields
    /// <summary>
    /// Pixel dead zone: a drag must move more than this before a band is resized, and the no-band
    /// hit rectangle is narrowed by this much on each side.
    /// </summary>
    private const int RULERSIZE_THRESHOLD = 3;
    /// <summary>
    /// Index of the band whose button began the current drag, or -1 when none; it is reset on every
    /// left press, and only values above 0 drive resizing because the band changed is the one
    /// before it.
    /// </summary>
    private int capturedBandIndex;
    
    /// <summary>
    /// Margins are in inches and are multiplied by dpiY and the zoom factor where used; borders are
    /// added as plain pixels.
    /// </summary>
    protected float m_fBorderBottom;
    protected float m_fBorderTop;
    protected float m_fMarginBottom;
    protected float m_fMarginTop;
    /// <summary>
    /// Y of the press that began a drag; OnMouseUp subtracts the release Y from it to get the total
    /// delta, while buttonClickPoint tracks only the last applied step.
    /// </summary>
    private float startY;
    private SizeBandEventHandler sizeBandHandler;
    private BandSizeEndEventHandler bandSizeEndHandler;
    /// <summary>
    /// Kept in top-to-bottom order, which is the order HitTest and OnPaint lay the bands out in.
    /// </summary>
    protected IList<BandInfo> bands = new List<BandInfo>();
    /// <summary>
    /// Moved to the pointer after each applied resize step, so each step's increment is measured
    /// from the previous step.
    /// </summary>
    protected Point buttonClickPoint = Point.Empty;
    #endregion

    #region public propertys
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    public Units Units
    {
      get
      {
        return m_puUnits;
      }
      set
      {
        m_puUnits = value;
        // Sets tick layout per unit: Inches draws 8 ticks per inch with the longer tick at the 4th
        // and labels rising by 1; Document uses the same ticks but labels rise by 300; Pixels
        // labels rise by dpiY; Centimeters draws 4 ticks per centimetre with the longer one at the
        // 2nd.
        switch (m_puUnits)
        {
          case Units.Centimeters:
            m_nTicksPerUnit = 4;
            m_nLargeTickPerTick = 2;
            m_nUnitsIncrement = 1;
            break;
          case Units.Inches:
            m_nTicksPerUnit = 8;
            m_nLargeTickPerTick = 4;
            m_nUnitsIncrement = 1;
            break;
          case Units.Document:
            m_nTicksPerUnit = 8;
            m_nLargeTickPerTick = 4;
            m_nUnitsIncrement = 300;
            break;
          case Units.Pixels:
            m_nTicksPerUnit = 8;
            m_nLargeTickPerTick = 4;
            m_nUnitsIncrement = (int)Win.Internal.DesignSettings.dpiY;
            break;
          default:
            break;
        }
        // Repaint so the new tick layout shows at once.
        Invalidate();
      }
    }

    /// <summary>
    /// Returns the live list, so items added or changed appear on the next paint.
    /// </summary>
    public IList<BandInfo> Bands
    {
      get
      {
        return bands;
      }
    }

    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    public float MarginTop
    {
      get
      {
        return m_fMarginTop;
      }
      set
      {
        m_fMarginTop = value;
      }
    }

    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    public float MarginBottom
    {
      get
      {
        return m_fMarginBottom;
      }
      set
      {
        m_fMarginBottom = value;
      }
    }

    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    public float BorderTop
    {
      get
      {
        return m_fBorderTop;
      }
      set
      {
        m_fBorderTop = value;
      }
    }

    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    public float BorderBottom
    {
      get
      {
        return m_fBorderBottom;
      }
      set
      {
        m_fBorderBottom = value;
      }
    }
    #endregion

    #region events

    /// <summary>
    /// Add and remove retry the compare-exchange until the field still holds the delegate read
    /// before combining, so concurrent subscriptions are not lost.
    /// </summary>
    internal event SizeBandEventHandler SizeBand
    {
      add
      {
        SizeBandEventHandler sizeBandEventHandler = this.sizeBandHandler;
        SizeBandEventHandler sizeBandEventHandler1;
        do
        {
          sizeBandEventHandler1 = sizeBandEventHandler;
          sizeBandEventHandler = System.Threading.Interlocked.CompareExchange<SizeBandEventHandler>(ref this.sizeBandHandler, (SizeBandEventHandler)Delegate.Combine(sizeBandEventHandler1, value), sizeBandEventHandler1);
        }
        while ((object)sizeBandEventHandler != (object)sizeBandEventHandler1);
      }
      remove
      {
        SizeBandEventHandler sizeBandEventHandler = this.sizeBandHandler;
        SizeBandEventHandler sizeBandEventHandler1;
        do
        {
          sizeBandEventHandler1 = sizeBandEventHandler;
          sizeBandEventHandler = System.Threading.Interlocked.CompareExchange<SizeBandEventHandler>(ref this.sizeBandHandler, (SizeBandEventHandler)Delegate.Remove(sizeBandEventHandler1, value), sizeBandEventHandler1);
        }
        while ((object)sizeBandEventHandler != (object)sizeBandEventHandler1);
      }
    }

    /// <summary>
    /// Same lock-free compare-exchange pattern as SizeBand.
    /// </summary>
    internal event BandSizeEndEventHandler BandSizeEnd
    {
      add
      {
        BandSizeEndEventHandler bandSizeEndEventHandler = this.bandSizeEndHandler;
        BandSizeEndEventHandler bandSizeEndEventHandler1;
        do
        {
          bandSizeEndEventHandler1 = bandSizeEndEventHandler;
          bandSizeEndEventHandler = System.Threading.Interlocked.CompareExchange<BandSizeEndEventHandler>(ref this.bandSizeEndHandler, (BandSizeEndEventHandler)Delegate.Combine(bandSizeEndEventHandler1, value), bandSizeEndEventHandler1);
        }
        while ((object)bandSizeEndEventHandler != (object)bandSizeEndEventHandler1);
      }
      remove
      {
        BandSizeEndEventHandler bandSizeEndEventHandler = this.bandSizeEndHandler;
        BandSizeEndEventHandler bandSizeEndEventHandler1;
        do
        {
          bandSizeEndEventHandler1 = bandSizeEndEventHandler;
          bandSizeEndEventHandler = System.Threading.Interlocked.CompareExchange<BandSizeEndEventHandler>(ref this.bandSizeEndHandler, (BandSizeEndEventHandler)Delegate.Remove(bandSizeEndEventHandler1, value), bandSizeEndEventHandler1);
        }
        while ((object)bandSizeEndEventHandler != (object)bandSizeEndEventHandler1);
      }
    }

    #endregion
    
    #region helper methods
    /// <summary>
    /// With no bands returns m_fRange unchanged; otherwise sums each band's length times dpiY plus
    /// its Thickness, e.g. two 1-inch bands of thickness 20 at 96 dpi give 2 × (96 + 20) = 232.
    /// </summary>
    private float TotalRange()
    {
      float val = 0;

      int cCount = bands.Count;
      if (cCount == 0)
        return ((m_fRange));

      for (int i = 0; i < cCount; ++i)
      {
        BandInfo ci = bands[i];
        val += (m_bDynaSize ? ci.DynaLen : ci.Len) * Win.Internal.DesignSettings.dpiY;
        val += ci.Thickness;
      }

      return val;
    }
    
    /// <summary>
    /// Walks bands from the top margin down and returns on the first match; the first band whose
    /// rectangles contain the point wins, and extendsTop/extendsBottom are returned without the
    /// scroll offset.
    /// </summary>
    internal HitArea HitTest(Point p, out float extendsTop, out float extendsBottom, out int theBandIndex)
    {
      HitArea ha = HitArea.Nothing;
      extendsTop = 0;
      extendsBottom = 0;
      theBandIndex = 0;
      // Top margin in pixels plus the top border, e.g. 0.5 in at 96 dpi, zoom 1 and border 4 gives
      // 52.
      float headerTranslationY = (m_fMarginTop * Win.Internal.DesignSettings.dpiY * m_fZoomFactor) + m_fBorderTop;
      float rulerheight = m_fRange*Win.Internal.DesignSettings.dpiY*m_fZoomFactor;
      int cCount = bands.Count;
      if (cCount < 1)
      {
        RectangleF rc = ClientRectangle;
        rc.Y += m_fCorner + m_fBorderTop + headerTranslationY;
        rc.Height = rulerheight; // Will be all of the ruler
        rc.Offset(0, -m_fScrollAmount);
        // Narrows the rectangle by 3 pixels on the left and right only.
        rc.Inflate(-RULERSIZE_THRESHOLD, 0);
        if (rc.Contains(p.X, p.Y))
        {
          // Undoes the scroll offset so the reported extents are in unscrolled coordinates, as in
          // the band case.
          rc.Offset(0, m_fScrollAmount);
          ha = HitArea.Inside;
          extendsTop = rc.Top;
          extendsBottom = rc.Bottom;
          theBandIndex = 0;
        }
      }
      else
      {
        float y = headerTranslationY;
        float prevY = 0;
        float my = 0;

        RectangleF rc;
        for (int i = 0; i < cCount; ++i)
        {
          BandInfo ci = bands[i];
          rc = ClientRectangle;

          // Get the area containing the button
          rc.Y = y;
          rc.Height = ci.Thickness;
          rc.Offset(0, -m_fScrollAmount);

          // Top of this band's ruled area, just below its button.
          prevY = y + ci.Thickness;
          if (rc.Contains(p))
          {
            theBandIndex = i;
            return HitArea.Button;
          }

          y += ci.Thickness;
          y += (m_bDynaSize ? ci.DynaLen : ci.Len)* Win.Internal.DesignSettings.dpiY;
          my = y;

          // Get the area at the bottom of the band-button
          rc.Y = y - 5;
          // The last 5 pixels of the band's area form the size strip; being tested before the
          // ruled area, they report Size rather than Inside.
          rc.Height = 5;
          rc.Offset(0, -m_fScrollAmount);
          if (rc.Contains(p))
          {
            theBandIndex = i;
            return HitArea.Size;
          }

          // Get the area that should be the band's ruler
          rc.Y = prevY;
          // Remaining span from the button's bottom to the band's end counts as the band's ruled
          // area.
          rc.Height = my - prevY;
          rc.Offset(0, -m_fScrollAmount);
          if (rc.Contains(p))
          {
            theBandIndex = i;
            extendsTop = prevY;
            extendsBottom = my;
            return HitArea.Inside;
          }
        }
      }

      return ha;
    }

    #endregion

    #region Overridden Ruler methods
    [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
    protected override void OnMouseDown(MouseEventArgs e)
    {
      if (e.Button == MouseButtons.Left)
      {
        float extendsTop = 0, extendsBottom = 0;
        int bandIndex = 0;
        Point p = Point.Empty;
        p.X = e.X;
        p.Y = e.Y;

        // Cleared first so a press that does not hit a resizable button leaves no drag active for
        // OnMouseMove or OnMouseUp.
        capturedBandIndex = -1;
        HitArea hitArea = HitTest(p, out extendsTop, out extendsBottom, out bandIndex);
        switch (hitArea)
        {
          case HitArea.Nothing:
            break;
          case HitArea.Button:
            // A button press resizes the section above it, so band 0 is rejected by
            // CanResizeUpperSection.
            if (bandIndex > -1 && CanResizeUpperSection(bandIndex))
            {
              buttonClickPoint = p;
              // On a double-click the drag is not started and any capture is released;
              // OnDoubleClick handles that gesture.
              if (e.Clicks > 1)
              {
                if (Capture)
                {
                  Capture = false;
                }
                return;
              }
              // Capturing keeps mouse moves and the release routed here even outside the control.
              startY = p.Y;
              capturedBandIndex = bandIndex;
              Capture = true;
            }
            break;
          case HitArea.Size:
            if (sizeBandHandler != null)
            {
              PointToScreen(p);
              // Band 0 raises nothing here; other bands raise SizeBand with increment 0 and the
              // flag set to true.
              if (bandIndex > 0)
              {
                sizeBandHandler(this, new SizeBandEventArgs(bandIndex, p, 0, true));
              }
            }
            break;
          case HitArea.Inside:
            // Selection dragging within a band's ruled area is delegated to
            // HandleVSelectionTracking with that band's extents.
            new HandleVSelectionTracking(this, extendsTop, extendsBottom, bandIndex);
            break;
          default:
            break;
        }
      }
    }

    /// <summary>
    /// Checks, if the section above the given index can be resized 
    /// </summary>
    private bool CanResizeUpperSection(int index)
    {
      if (index < 1)
      {
        return false;
      }
      // The cast assumes the parent is a ReportDesignerView and throws InvalidCastException
      // otherwise.
      ReportDesignerView designer = (ReportDesignerView)this.Parent;
      if (designer.Report == null || designer.Report.Sections.Count < index)
      {
        return false;
      }

      // The button at band i sits on top of band i, so the section it resizes is Sections[index -
      // 1], and only while that section is expanded on the design surface.
      GrapeCity.ActiveReports.SectionReportModel.Section upperSection = designer.Report.Sections[index - 1];
      bool resizable = AllowSectionResize(designer, upperSection);
      if (resizable && upperSection != null)
      {
        resizable = designer.DesignSurfaceView.IsSectionExpanded(upperSection);
      }
      return resizable;
    }
    /// <summary>
    /// Checks, if the section with given index can be resized 
    /// </summary>
    private bool CanResizeCurrentSection(int index)
    {
      if (index < 0)
      {
        return false;
      }
      ReportDesignerView designer = (ReportDesignerView)this.Parent;
      if (designer.Report == null || designer.Report.Sections.Count < index)
      {
        return false;
      }

      GrapeCity.ActiveReports.SectionReportModel.Section currentSection = designer.Report.Sections[index];
      if (currentSection == null)
      {
        return false;
      }
      bool resizable = AllowSectionResize(designer, currentSection);
      if (resizable)
      {
        // A section of zero height cannot be resized from its own button.
        resizable = currentSection.Height != 0 && designer.DesignSurfaceView.IsSectionExpanded(currentSection);
      }
      return resizable;
    }
    /// <summary>
    /// Returns true only when the designer, its Report and the section are all non-null.
    /// </summary>
    private static bool AllowSectionResize(ReportDesignerView designer, IComponent section)
    {
      if (designer == null)
      {
        return false;
      }
      if (section == null || designer.Report == null)
      {
        return false;
      }
      return true;
    }

    protected override void OnMouseMove(MouseEventArgs e)
    {
      if (e.Button == MouseButtons.Left)
      {
        Point p = new Point(e.X, e.Y);

        if (Capture)
        {
          // A drag is live only for bands above 0, matching the check in OnMouseDown.
          if (capturedBandIndex > 0)
          {
            // Moves of 3 pixels or less are ignored without moving buttonClickPoint, so small
            // moves add up until they pass the threshold.
            if ((Math.Abs(p.Y - buttonClickPoint.Y) > (RULERSIZE_THRESHOLD)))
            {
              // Positive when moving up; e.g. from Y 100 to 110 gives -10, and at 96 dpi the upper
              // band's Len grows by 10 / 96 ≈ 0.104 in.
              float inc = buttonClickPoint.Y - p.Y;


              BandInfo bi = Bands[capturedBandIndex - 1];
              float len = bi.Len - inc / Win.Internal.DesignSettings.dpiY;
              // Length is clamped at zero so the band cannot invert.
              if (len < 0)
              {
                len = 0;
              }

              bi.Len = len;
              buttonClickPoint.Y = p.Y;
              Invalidate();

              // SizeBand gets this step's increment as an int with the flag false, unlike the true
              // flag from a size-strip press.
              if (sizeBandHandler != null)
              {
                PointToScreen(p);
                sizeBandHandler(this, new SizeBandEventArgs(capturedBandIndex, p, (int)inc, false));
              }
            }
            // Returning here skips the hover cursor logic during a drag.
            return;
          }
        }

        float extendsTop = 0, extendsBottom = 0;
        int bandIndex = 0;
        HitArea hitArea = HitTest(p, out extendsTop, out extendsBottom, out bandIndex);
        switch (hitArea)
        {
          case HitArea.Button:
            // Hovering over a resizable button sets the arrow cursor; the other areas leave the
            // cursor as it is.
            if (CanResizeUpperSection(bandIndex))
            {
              System.Windows.Forms.Cursor.Current = Cursor = Cursors.Arrow;
            }
            break;
          case HitArea.Size:
          case HitArea.Nothing:
          case HitArea.Inside:
            break;
          default:
            System.Windows.Forms.Cursor.Current = Cursor = Cursors.Arrow;
            break;
        }
      }
    }

    protected override void OnDoubleClick(EventArgs e)
    {
      base.OnDoubleClick(e);

      // EventArgs carries no position, so the current cursor position is mapped into client
      // coordinates.
      Point p = PointToClient(Cursor.Position);

      int bandIndex = -1;
      float extTop = 0;
      float extBottom = 0;

      HitArea hitArea = HitTest(p, out extTop, out extBottom, out bandIndex);
      // A double-click on a button targets the band's own section rather than the one above, and
      // raises BandSizeEnd with delta 0 and the flag true.
      if ((HitArea.Button == hitArea) && bandIndex >= 0 && CanResizeCurrentSection(bandIndex))
      {
        BandSizeEndEventHandler h = bandSizeEndHandler;
        if (h != null)
        {
          h(this, new BandSizeEndEventArgs(bandIndex, 0, true));
        }
      }
    }

    protected override void OnMouseUp(MouseEventArgs e)
    {
      if (e.Button == MouseButtons.Left)
      {
        if (Capture)
        {
          Capture = false;

          if (capturedBandIndex > 0)
          {
            // Total delta from press to release, positive when dragged upward; pressing at 100 and
            // releasing at 130 gives -30.
            float delta = startY - e.Y;
            if (bandSizeEndHandler != null)
            {
              bandSizeEndHandler(this, new BandSizeEndEventArgs(capturedBandIndex, delta));
            }
          }
        }
      }
      else
      {
        // Releasing any other button only drops capture.
        if (Capture)
        {
          Capture = false;
        }
      }
    }

    protected override void OnPaint(PaintEventArgs e)
    {
      base.OnPaint(e);

      ReportDesignerView designer = Parent as ReportDesignerView;
      if (designer != null)
      {
        if (designer.DesignSurfaceView != null)
        {
          // Refreshes the surface's cached items before the ruler is drawn.
          designer.DesignSurfaceView.UpdateCachedSurfaceItems();
        }
      }

      Graphics gr = e.Graphics;
      RectangleF rect = ClientRectangle;

      // t is the top margin in pixels plus the top border; b is the bottom margin in pixels.
      float t = m_fMarginTop * Win.Internal.DesignSettings.dpiY * m_fZoomFactor + m_fBorderTop;
      float b = m_fMarginBottom * Win.Internal.DesignSettings.dpiY * m_fZoomFactor;

      float val = 0;  // Current value in ruler
      float scrolled = 1;  // Number of pixels in ruler scrolled off bottom

      RectangleF rectInner = rect;
      // For centimetres and inches the inner area is inset 2 pixels from each side.
      switch (m_puUnits)
      {
        case Units.Centimeters:
        case Units.Inches:
          rectInner.X += 2;
          rectInner.Width = rect.Width - 4;
          break;
      }

      // Height of all bands: TotalRange times dpiY and the zoom factor.
      int fullHeight = (int)(TotalRange() * Win.Internal.DesignSettings.dpiY * m_fZoomFactor);
      rectInner.Height = m_fBorderTop + t + fullHeight + b + m_fBorderBottom;
      RectangleF rcHighlightOuter = rectInner;
      rcHighlightOuter.Height = rectInner.Height - m_fBorderBottom - m_fBorderTop;

      rcHighlightOuter.Inflate(-2, 0);

      RectangleF clipRect = rectInner;
      clipRect.Inflate(-2, 0);

      // Later drawing is clipped to the inner area, narrowed by 2 pixels on each side.
      gr.IntersectClip(clipRect);

      //draw a rect for highlighting the complete outer part of the ruler
      var marginBrush = new SolidBrush(marginColor);
      gr.FillRectangle(marginBrush, rcHighlightOuter.X, m_fBorderTop, rcHighlightOuter.Width, rcHighlightOuter.Height-m_fBorderTop);

      int cBands = bands.Count;
      // With no bands the top margin is ruled in reverse, ticks running up from its bottom edge.
      if (cBands == 0)
      {
        rcHighlightOuter.Offset(0, -m_fScrollAmount);
        var rect2 = rcHighlightOuter;
        rect2.Height = t;
        gr.FillRectangle(marginBrush, rect2);
        PaintBand(gr, rect2, true);
      }

      //Drawing ruler (actively changing size)
      rcHighlightOuter.Y += t;
      // From here the area covers only the part between the top and bottom margins.
      rcHighlightOuter.Height -= (b + t);
      RectangleF childRect = rcHighlightOuter;
      childRect.Height = fullHeight;
      if (cBands == 0)
      {

        // The bottom margin is filled, then the single band and the bottom margin share val and
        // scrolled so numbering runs on across them.
        RectangleF childRect2 = rcHighlightOuter;
        childRect2.Y = childRect2.Bottom;
        childRect2.Height = b;
        gr.FillRectangle(marginBrush, childRect2);

        //Draw one big band
        PaintBand(gr, childRect, false, ref val, ref scrolled);
        PaintBand(gr, childRect2, false, ref val, ref scrolled);

      }
      else
      {
        // Two passes: the first fills each band's ruled background and the selection, the second
        // draws grab handles, highlights and ticks over them.
        RectangleF myChildRect = childRect;

        float y = myChildRect.Top;
        for (int i = 0; i < cBands; ++i)
        {
          BandInfo currBand = bands[i];

          y += currBand.Thickness;
          childRect.Y = y;
          float cl = (m_bDynaSize ? currBand.DynaLen : currBand.Len) * Win.Internal.DesignSettings.dpiY;
          childRect.Height = cl;
          childRect.Offset(0, -m_fScrollAmount);

          using (var brush = new SolidBrush(rulerBackColor))
          {
            gr.FillRectangle(brush, childRect);
          }

          // Render the selection
          if (Selection != RectangleF.Empty && childRect.IntersectsWith(Selection))
          {
            using (Brush selBrush = new SolidBrush(selectionColor))
            { gr.FillRectangle(selBrush, this.Selection); }
          }

          y += cl;
        }

        childRect = myChildRect;

        y = myChildRect.Top;
        using (var backBrush = new SolidBrush(backColor))
        using (Brush hightlightRectBrush = new SolidBrush(ControlPaint.Light(selectionColor)))
        {
          for (int i = 0; i < cBands; ++i)
          {
            BandInfo currBand = bands[i];

            childRect.Y = y;
            childRect.Height = currBand.Thickness;
            childRect.Offset(0, -m_fScrollAmount);
            // The grip lines show when either the section above or the band's own section can be
            // resized.
            bool enableResize = (CanResizeUpperSection(i) || CanResizeCurrentSection(i));
            DrawVBandGrabHandle(gr, backBrush, childRect, enableResize);
            y += currBand.Thickness;

            childRect.Y = y;

            float cl = (m_bDynaSize ? currBand.DynaLen : currBand.Len) * Win.Internal.DesignSettings.dpiY;
            childRect.Height = cl;
            childRect.Offset(0, -m_fScrollAmount);


            // The last band's ruled rectangle is stretched to the full band height so ticks run to
            // the end.
            if (i == cBands - 1)
              childRect.Height = myChildRect.Height;


            // Highlight areas are keyed by band index; Start and Length are in inches, scaled by
            // dpiY and the zoom factor and measured from the band's top.
            foreach (var area in _hightlightAreas)
            {
              if (area.Key == i)
              {
                var highLightedRect = childRect;
                highLightedRect.Y += area.Value.Start * Win.Internal.DesignSettings.dpiY * m_fZoomFactor;
                highLightedRect.Height = area.Value.Length * Win.Internal.DesignSettings.dpiY * m_fZoomFactor;
                gr.FillRectangle(hightlightRectBrush, highLightedRect);
              }
            }

            // The three-argument overload restarts labels at 0 for each band.
            PaintBand(gr, childRect, false);

            y += cl;
          }
        }
      }
      // Restores the clip that IntersectClip narrowed earlier.
      gr.SetClip(ClientRectangle);

      marginBrush.Dispose();
    }

    private void PaintBand(Graphics gr, RectangleF rect, bool bReverse)
    {
      // Fresh counters, so labels in this rectangle start from 0.
      float val = 0;  // Current value in ruler
      float scrolled = 1;  // Number of pixels in ruler scrolled off bottom

      PaintBand(gr, rect, bReverse, ref val, ref scrolled);
    }

    /// <summary>
    /// Draws ticks from the rectangle's top downward, or from its bottom upward when bReverse is
    /// set. Starting from scrolled 1, it draws ticks for scrolled 1 through m_nTicksPerUnit - 1,
    /// then steps once more to the unit line, adds m_nUnitsIncrement to val and draws the label.
    /// For Inches that is 7 ticks with the 4th long, then a label. It returns as soon as a step
    /// passes the far edge, and val and scrolled are passed by ref so a caller can continue
    /// counting into the next rectangle.
    /// </summary>
    private void PaintBand(Graphics gr, RectangleF rect, bool bReverse, ref float val, ref float scrolled)
    {
      RectangleF inner = rect;

      float scale;
      switch (m_puUnits)
      {
        case Units.Document:
          // scale is pixels per tick; e.g. Inches at 96 dpi and zoom 1 gives 96 / 8 = 12, and
          // Centimeters gives 100 × 96 / 254 / 4 ≈ 9.45.
          scale = gr.DpiY * m_fZoomFactor / (float)m_nTicksPerUnit;
          break;
        case Units.Pixels:
          scale = gr.DpiY * m_fZoomFactor / (float)m_nTicksPerUnit;
          break;
        case Units.Inches:
          scale = gr.DpiY * m_fZoomFactor / (float)m_nTicksPerUnit;
          break;
        case Units.Centimeters:
          scale = 100f * gr.DpiY / 254f * m_fZoomFactor / (float)m_nTicksPerUnit;
          break;
        default:
          scale = 1;
          break;
      }

      RectangleF smallRect = (RectangleF)Rectangle.Empty;
      // Ticks start at the horizontal centre; small ticks are 3 pixels wide from 1 pixel left of
      // centre, large ones 6 pixels wide from 2 pixels left.
      smallRect.X = (inner.Left + inner.Right) / 2;
      smallRect.Y = inner.Y;
      smallRect.Width = inner.Right - smallRect.X;
      smallRect.Height = inner.Height;

      RectangleF largeRect = smallRect;
      smallRect.X -= 1;
      smallRect.Width = 3;
      largeRect.X -= 2;
      largeRect.Width = 6;

      float min = bReverse ? inner.Top : inner.Bottom;
      float tickSpot = bReverse ? inner.Bottom : inner.Top;

      using (SolidBrush brush = new SolidBrush(textColor))
      {
        while (bReverse ? tickSpot > min : tickSpot < min)
        {
          while (scrolled < m_nTicksPerUnit)
          {
            tickSpot += bReverse ? -scale : scale;
            if (bReverse ? (tickSpot < min) : (tickSpot > min))
            {
              return;
            }

            // Ticks closer than 2 pixels apart are skipped, but labels are still drawn.
            if (scale > 2)
            {
              RectangleF thisRect = (m_nLargeTickPerTick == scrolled) ? largeRect : smallRect;
              thisRect.Y = (int)tickSpot;
              thisRect.Height = 1;
              gr.FillRectangle(brush, thisRect);
            }

            ++scrolled;
          }

          tickSpot += bReverse ? -scale : scale;
          if (bReverse ? (tickSpot < min) : (tickSpot > min))
          {
            return;
          }

          val += m_nUnitsIncrement;
          scrolled = 1;

          if (bReverse ? tickSpot >= min : tickSpot <= min)
          {
            string vLabel = String.Format("{0}", val);
            float x = (inner.Left + inner.Right) / 2 + 1;
            // Centres the label vertically on the unit line.
            float y = (tickSpot - (Font.Height - 1) / 2);
            using (StringFormat sf = StringFormat.GenericDefault.Clone() as StringFormat)
            {
              sf.Alignment = StringAlignment.Center;
              sf.LineAlignment = StringAlignment.Near;
              sf.FormatFlags |= StringFormatFlags.NoClip;
              gr.DrawString(vLabel, Font, brush, x, y, sf);
            }
          }
        }
      }
    }
    /// <summary>
    /// Fills the button, gives it a raised border and, when resizing is enabled, draws two
    /// dark-over-light line pairs near the middle as a grip.
    /// </summary>
    void DrawVBandGrabHandle(Graphics gr, Brush brushBackwardSlash, RectangleF bandRect, bool enableResize)
    {
      gr.FillRectangle(brushBackwardSlash, bandRect);

      DrawBorder3D(gr, bandRect);
      if (enableResize)
      {
        float borderWidth = bandRect.Width;
        bandRect.X += 2;
        bandRect.Width = borderWidth - 5;

        // The first dark line sits 2 pixels above the vertical centre.
        bandRect.Y = ((bandRect.Bottom + bandRect.Top) / 2) - 2;
        bandRect.Height = 1;
        gr.FillRectangle(SystemBrushes.ControlDarkDark, bandRect);


        bandRect.Offset(0, 1);
        bandRect.X += 1;
        bandRect.Width = borderWidth - 6;
        gr.FillRectangle(SystemBrushes.ControlLightLight, bandRect);

        float newX = bandRect.X - 1;

        bandRect.X = newX;

        bandRect.Width = borderWidth - 5;

        bandRect.Offset(0, 2);
        gr.FillRectangle(SystemBrushes.ControlDarkDark, bandRect);


        bandRect.Offset(0, 1);
        bandRect.X += 1;
        bandRect.Width = borderWidth - 6;
        gr.FillRectangle(SystemBrushes.ControlLightLight, bandRect);
      }
    }

    /// <summary>
    /// Light lines on the left and top and dark lines on the bottom and right give a raised look.
    /// </summary>
    private static void DrawBorder3D(Graphics gr, RectangleF rectangle)
    {
      using (Pen lightLightPen = new Pen(SystemColors.ControlLightLight))
      {
        gr.DrawLine(lightLightPen, rectangle.X, rectangle.Bottom, rectangle.X, rectangle.Y);
        gr.DrawLine(lightLightPen, rectangle.X, rectangle.Y, rectangle.Right, rectangle.Y);
      }

      using (Pen darkPen = new Pen(SystemColors.ControlDark))
      {
        float right1 = rectangle.Right - 1;
        float bottom1 = rectangle.Bottom - .5f;
        gr.DrawLine(darkPen, rectangle.X, bottom1, right1, bottom1);
        gr.DrawLine(darkPen, right1, bottom1, right1, rectangle.Y);
      }
    }
    #endregion
  }
}
