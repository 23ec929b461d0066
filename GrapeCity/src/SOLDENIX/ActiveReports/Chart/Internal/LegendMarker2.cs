/*
 * Builds and draws chart legend entries, and provides a logarithmic axis scale. LegendMarker2
 * turns a series style into a LegendEntry and measures its label text to size itself. It then
 * draws a swatch shape, an optional SeriesMarker symbol over it, and the text beside it.
 * LineLegendMarker and SymbolLegendMarker replace the swatch with candlestick or financial glyphs.
 * SeriesMarker holds one symbol's settings and hands drawing to MarkerGraphic, which works out the
 * polygon for each shape. MarkerSize stays empty until GetDefaultSize calls SetMarkerSize, so
 * drawing depends on sizing having run first.
 */
namespace GrapeCity.ActiveReports.Chart.Internal
{
  using System;
  using System.Drawing;
  using GrapeCity.ActiveReports.Chart;
  using GrapeCity.ActiveReports.Chart.Core;
  using GrapeCity.ActiveReports.Rendering.Components.Chart.Items;
  using Drawing = GrapeCity.ActiveReports.Chart.Drawing;
  using Graphics = GrapeCity.ActiveReports.Chart.Graphics;
  #region Internal Helper Classes

  /// <summary>
  /// Legend item that pairs a marker swatch with label text; the swatch dimensions come from the
  /// text height, and the subclasses change them through SetMarkerSize and CreateMarkerShape.
  /// </summary>
  internal class LegendMarker2 : LegendMarker
  {
    /// <summary>
    /// Marker size.
    /// </summary>
    protected Size MarkerSize = Size.Empty;
    /// <summary>
    /// The entry that drawing reads; DrawMarker returns early when it is null, which only the
    /// LegendEntry constructor can cause.
    /// </summary>
    private LegendEntry entry;

    #region Constructors

    /// <summary>
    /// Reads shape.Style and shape.MarkerKind, so shape must not be null; a style that is not a
    /// LineStyle2 arrives as null and leaves the entry without fill, border or line.
    /// </summary>
    public LegendMarker2( StdLegendMarkers type, SeriesDescriptor shape, string text):
      this(type, shape.Style as LineStyle2, text, shape.MarkerKind)
    {
    }

    public LegendMarker2( StdLegendMarkers type, LineStyle2 shape, string text, SeriesMarker marker )
    {
      entry = new LegendEntry();
      entry.Markers = type;
      entry.Text = text;
      entry.Style = marker;

      // With no style, Symbol, Fill and Line stay unset: a Line marker then draws no swatch, and a
      // Bar or Area swatch falls back to a default border line.
      if (shape != null)
      {
        entry.Symbol = shape.Fill;
        // The outline is wrapped so that CreateMarkerShape can read it back through
        // Fill.BorderLine.
        entry.Fill = new LineBorderElement(shape.Outline, 0);
        entry.Line = shape.Stroke;
      } // if

      // For bars with an OutlineStyle, the style's Highlight backdrop replaces the plain fill as
      // the swatch fill.
      if (shape is OutlineStyle && type == StdLegendMarkers.Bar)
      {
        entry.Symbol = (shape as OutlineStyle).Highlight;
      } // if
    } // LegendMarker2(...)

    /// <summary>
    /// Keeps the given entry by reference, so drawing changes such as the InvertedY reset and the
    /// backdrop fit show up on the caller's object.
    /// </summary>
    public LegendMarker2( LegendEntry markerLegendStyle )
    {
      entry = markerLegendStyle;
    } // LegendMarker2(...)
    #endregion Constructors

    #region Overridden members

    /// <summary>
    /// Measures the label with the current label style, then sizes the item as text width plus a 5
    /// pixel gap plus marker width. For example, text 50 wide and 20 high gives height 28, a base
    /// marker of 34 by 17, and a size of 89 by max(28, 21) = 28.
    /// </summary>
    protected override SizeF GetDefaultSize( GraphicsStateBase gr)
    {
      TextLabel2 textShape = new TextLabel2(((StyledElementBase)this).LabelStyle.ToTextStyle(), PointF.Empty, entry.Text);

      RectangleF bounds = GeometryUtil.GetQuadBounds(gr.GetPolygon(textShape, false));

      // Adding 0.5 before the int cast rounds positive values to the nearest whole pixel.
      int height = (int)(bounds.Height * 1.4f + 0.5f);

      SetMarkerSize(height);

      return new SizeF (
        (int)bounds.Width + 5 + MarkerSize.Width,
        Math.Max(height, MarkerSize.Height + 4 ) );
    } // GetDefaultSize

    /// <summary>
    /// Draw the marker and the label text. Draw only within the bounds.
    /// </summary>
    /// <param name="gr">
    ///   RenderEngine.
    /// </param>
    protected override void DrawContent( GraphicsStateBase gr)
    {
      // Bounds is copied, so the 5 pixel downward shift only affects this drawing pass.
      RectangleF bounds = Bounds;

      bounds.Offset(0, 5);

      float scaleX = 1.0f;
      float scaleY = 1.0f;

      // The scales only shrink, never grow: a width of 60 against a minimum of 80 gives scaleX
      // 0.75, and anything at or above the minimum keeps 1.
      if (bounds.Width < MinimumSize.Width)
      {
        scaleX = bounds.Width / MinimumSize.Width;
      } // if

      if (bounds.Height < MinimumSize.Height)
      {
        scaleY = bounds.Height / MinimumSize.Height;
      } // if

      // Draw the marker
      //
      bool hasAntiAlias = gr.UseMapper;
      // UseMapper is forced on only while the marker is drawn, and the saved value is restored
      // right after.
      gr.UseMapper = true;

      // The marker sits at the top-left of the shifted bounds, scaled by the same factors as the
      // text.
      RectangleF markerBounds = new RectangleF(bounds.X,
                                                    bounds.Y,
                                                   ( MarkerSize.Width ) * scaleX,
                                                   ( MarkerSize.Height ) * scaleY );
      DrawMarker( gr, markerBounds );

      gr.UseMapper = hasAntiAlias;

      // Draw the name ( optional )
      //
      if (entry.Text != string.Empty)
      {
        // Set when the scaled font cannot be built; the label is then skipped entirely rather than
        // drawn at full size.
        bool error = false;

        Drawing.Font font;
        float widthRatio, heightRatio;
        widthRatio = scaleX;
        heightRatio = scaleY;

		// Set the marker text style
		//
		LabelStyle2 markerTextStyle = new LabelStyle2()
		{
			Angle = ((StyledElementBase)this).LabelStyle.Angle,
			Color = ((StyledElementBase)this).LabelStyle.Color,
			Font = ((StyledElementBase)this).LabelStyle.Font,
		};

		// Adjust font size
		//
		font = markerTextStyle.Font;

        // Only shrinks the font when the item is below its minimum size. The smaller ratio wins
        // and the result is never below 1, so a 10 point font with ratios 0.75 and 0.9 becomes
        // 7.5.
        if (widthRatio < 1.0f || heightRatio < 1.0f)
        {
          try
          {
            float ratio = Math.Min(widthRatio, heightRatio);
            // Prefers OriginalFontName when set, otherwise the font's Name, and keeps style, unit
            // and GDI settings unchanged.
            markerTextStyle.Font = new Drawing.Font(
              string.IsNullOrEmpty(font.OriginalFontName) ? font.Name : font.OriginalFontName,
              Math.Max(font.Size * ratio, 1f),
              font.Style,
              font.Unit,
              font.GdiCharSet,
              font.GdiVerticalFont);
          }
          catch
          {
            // Falls back to the unscaled font and sets the flag that suppresses the text.
            markerTextStyle.Font = font;
            error = true;
          } // catch
        } // if

        if (!error)
        {
          Graphics.TextStyle textStyle = markerTextStyle.ToTextStyle();

          // A top-left anchor makes the point below the text's top-left corner.
          textStyle.Anchor = Graphics.TextAnchor.TopLeft;

          // The text starts after the scaled marker width plus the same 5 pixel gap that
          // GetDefaultSize reserves.
          gr.DrawObject(new TextLabel2(textStyle, new PointF(bounds.Left + MarkerSize.Width * widthRatio + 5,
                                                      bounds.Top),
                                            entry.Text));
        } // if
      } // if
    } // DrawContent

    /// <summary>
    /// Draws the swatch from CreateMarkerShape, then the entry's SeriesMarker symbol centred on it,
    /// inside the given marker rectangle.
    /// </summary>
    private void DrawMarker( GraphicsStateBase gr, RectangleF bounds)
    {
      LegendEntry current = entry;

      if (current == null) return;

      BackdropElement style = current.Symbol;

      if (style != null)
      {
        // Resets the symbol backdrop's InvertedY before the swatch is built; the change stays on
        // the shared backdrop.
        current.Symbol.BackdropSource.InvertedY = false;
      }

      // Shrinks the swatch by one pixel on the left and right only.
      bounds.Inflate(-1, .0f);
      ShapeBase2 markerShape = CreateMarkerShape(current, bounds);

      if (markerShape != null)
      {
        gr.DrawObject(markerShape);
      }

      // The symbol is drawn at 45% of MinimumSize.Height (a minimum height of 20 gives size 9),
      // and its own size is put back afterwards so the SeriesMarker object is left as it was.
      if ( current.Style != null )
      {
        SeriesMarker oldMarker = current.Style;
        int oldSize = oldMarker.Size;
        oldMarker.Size = (int)(MinimumSize.Height * .45f);

        // Centre point uses the unscaled MarkerSize.Width with integer halving, and the vertical
        // middle of the shrunken swatch.
        PointF offset = new PointF(bounds.Left + MarkerSize.Width / 2, bounds.Top + bounds.Height / 2);

        for (int i = 0; i < 1; i++)
        {
          if (oldMarker.Fill != null)
            oldMarker.Fill.BackdropSource.InvertedY = false;
          oldMarker.Draw(gr, offset, null);

          offset.X += MarkerSize.Width / 2;
        } // for i

        oldMarker.Size = oldSize;
      }
    } // DrawMarker

    #endregion Overridden members

    #region Protected members
    /// <summary>
    /// Base swatch is 1.2 times wide and 0.6 times as tall as the given height, rounded; a height
    /// of 28 gives 34 by 17.
    /// </summary>
    protected virtual void SetMarkerSize( int markerSize)
    {
      MarkerSize = new Size((int)( markerSize * 1.2f + 0.5f ),
                              (int)( markerSize * 0.6f + 0.5f ));
    } // SetMarkerSize

    /// <summary>
    /// Returns null for any marker kind other than Line, Area or Bar, including None, so only the
    /// symbol and text are drawn for those.
    /// </summary>
    protected virtual ShapeBase2 CreateMarkerShape( LegendEntry legendEntry, RectangleF bounds)
    {
      ShapeBase2 result = null;
      switch ( legendEntry.Markers )
      {
        case StdLegendMarkers.Line:
          Graphics.Line line = legendEntry.Line;

          // An entry with no line gets no swatch at all.
          if (line == null) break;

          // Moves the line down by half the marker height (integer division) so the horizontal
          // stroke runs through the swatch's middle.
          bounds.Offset(0, MarkerSize.Height / 2);

          ShapeBase2 linePath = new LinePath( legendEntry.Line,
                                       bounds.Location,
                                       new PointF(bounds.Right, bounds.Top ));
          result = linePath;
          break;
        case StdLegendMarkers.Area:
        case StdLegendMarkers.Bar:
          {
            Graphics.Line drawLine = ( legendEntry.Fill != null &&
                                       legendEntry.Fill.BorderLine != null ) ?
                                     legendEntry.Fill.BorderLine.Clone() as Graphics.Line :
                                     new Graphics.Line();
            // Border weight is capped at 4. Heavier borders inset the rectangle by floor(weight /
            // 2) on each side, so weight 3 insets 1 pixel and weight 4 insets 2.
            drawLine.Weight = Math.Min( 4, drawLine.Weight );

            if (drawLine.Weight > 1 )
            {
              bounds = RectangleF.Inflate( bounds,
                   -(float)Math.Floor( (float)(drawLine.Weight / 2 ) ),
                   -(float)Math.Floor( (float)( drawLine.Weight / 2 ) ) );
            }

            RectanglePath rectPath = new RectanglePath(drawLine,
                                              null,
                                              bounds.X,
                                              bounds.Y,
                                              bounds.Width,
                                              bounds.Height );

            if ( legendEntry.Symbol != null )
            {
              // The backdrop is fitted to the inset rectangle before use, so a gradient spans just
              // the swatch.
              legendEntry.Symbol.BackdropSource.FitToRectangle(bounds);
              rectPath.Backdrop = legendEntry.Symbol.BackdropSource;
            }

            // Area swatches start their path at the midpoint of the left edge.
            if (legendEntry.Markers == StdLegendMarkers.Area)
            {
              rectPath.FirstPoint =
                new PointF(bounds.X, bounds.Y + bounds.Height / 2);
            }

            result = rectPath;
            break;
          }
      }

      return result;
    } // CreateMarkerShape
    #endregion Protected members
    #region Static members

    /// <summary>
    /// Returns the style's label unchanged, or an empty string for a null style, unless it contains
    /// '{' and the series has an owner; only then does the owner format the label for the given
    /// width.
    /// </summary>
    internal static string FormatLabelText( SeriesDescriptor seriesInfo,
                                  LineStyle2 style,
                                  int width )
    {
      string label = string.Empty;

      if (style != null)
      {
        label = style.Label;
      }

      if ( label.IndexOf( '{' ) < 0 ||
           seriesInfo == null ||
           seriesInfo.Owner == null) return label;

      return seriesInfo.Owner.FormatText( seriesInfo,
                                          width,
                                          label );
    } // FormatLabelText
    #endregion
  }
  #endregion Internal Helper Classes
  #region Internal Helper Marker Classes
  /// <summary>
  /// Legend item whose swatch is a candlestick glyph built from the series' connector style; it
  /// passes None to the base, whose shape logic it replaces.
  /// </summary>
  internal sealed class LineLegendMarker : LegendMarker2
  {
    public LineLegendMarker( SeriesDescriptor seriesInfo, string text):
      base( StdLegendMarkers.None, seriesInfo, text )
    {
      this.seriesInfo = seriesInfo;
    } // LineLegendMarker(...)

    protected override void SetMarkerSize( int markerSize)
    {
      // Taller than the base swatch: a height of 28 gives 34 by 42.
      MarkerSize = new Size( (int)( markerSize * 1.2f + 0.5f ),
                          (int)( markerSize * 1.5f + 0.5f ) );
    } // SetMarkerSize

    protected override ShapeBase2 CreateMarkerShape( LegendEntry legendEntry, RectangleF bounds)
    {
      // Connector is null when the series style is not a ConnectorStyle.
      CandlestickShape path = new CandlestickShape() { Connector = seriesInfo.Style as ConnectorStyle };

      // Passes the horizontal centre, the top and bottom, and the points one third and two thirds
      // down the bounds.
      path.SetGeometry(bounds.Left + bounds.Width / 2,
          bounds.Top,
          bounds.Bottom,
          bounds.Top + bounds.Height / 3,
          bounds.Top + bounds.Height * 2/3 );

      return path;
    } // CreateMarkerShape
    private SeriesDescriptor seriesInfo;
  }

  /// <summary>
  /// Legend item drawing a financial glyph from the series' leader style, with the two inner
  /// positions included only when showTicks is set.
  /// </summary>
  internal sealed class SymbolLegendMarker : LegendMarker2
  {
    public SymbolLegendMarker( SeriesDescriptor seriesInfo, string text, bool showTicks):
      base( StdLegendMarkers.None, seriesInfo, text )
    {
      this.seriesInfo = seriesInfo;
      this.showTicks = showTicks;
    } // SymbolLegendMarker(...)

    protected override void SetMarkerSize( int markerSize)
    {
      // Same as LineLegendMarker plus 5 extra pixels of height: a height of 28 gives 34 by 47.
      MarkerSize = new Size( (int)( markerSize * 1.2f + 0.5f ),
                          (int)( markerSize * 1.5f + 0.5f + ( 5f ) ) );
    } // SetMarkerSize

    protected override ShapeBase2 CreateMarkerShape( LegendEntry legendEntry, RectangleF bounds)
    {
      FinancialGeometry path = new FinancialGeometry( ) { Bracket = seriesInfo.Style as LeaderStyle };

      // Without ticks, 0 is passed for both inner positions in place of the one-third and
      // two-thirds points.
      path.SetGeometry(bounds.Left  + bounds.Width / 2,
          bounds.Top,
          bounds.Bottom,
          showTicks ? bounds.Top + bounds.Height / 3 : 0,
          showTicks ? bounds.Top + bounds.Height * 2/3 : 0 );

      return path;
    } // CreateMarkerShape

    private SeriesDescriptor seriesInfo;
    private bool showTicks;
  }

  /// <summary>
  /// Settings for one plotted symbol plus the drawing of that symbol and its label. Visible starts
  /// false, so Draw does nothing until it is set.
  /// </summary>
  internal class SeriesMarker : InteractiveElementBase
  {
    #region Constructors

    public SeriesMarker( ) : base()
    {
    } // SeriesMarker

    #endregion Constructors

    #region Nested Types

    /// <summary>
    /// Pyramid shares Triangle's geometry in MarkerGraphic.
    /// </summary>
    internal enum MarkerType
    {
      None = 0,
      Point = 1,
      Square,
      Circle,
      Triangle,
      InvTriangle,
      Diamond,
      Pyramid,
      Cross
    }

    #endregion Nested Types

    #region Internal Properties

    public bool Visible
    {
      get { return visible; }
      set { visible = value; }
    } // Visible

    public int Size
    {
      get { return size; }
      set
      {
        // Negative sizes are stored as 0, which Draw treats as no shape.
        value = value < 0 ? 0 : value;
        size = value;
      } // set
    } // Size

    public MarkerType Shape
    {
      get { return markerType; }
      set { markerType = value; }
    } // Shape

    public BackdropElement Fill
    {
      get { return fill; }
      set { fill = value; }
    } // Fill

    public Graphics.Line Outline
    {
      get { return outline; }
      set { outline = value; }
    } // Outline

    public IItemRenderer Label
    {
      get { return label; }
      set { label = value; }
    }

    public float Weight
    {
      get { return weight; }
      set { weight = value; }
    }

    /// <summary>
    /// Applies the anti-alias setting and draws the shape when a type, a positive size and a fill
    /// or outline are set. It then renders the label with UseMapper off and restores the anti-alias
    /// mode; an invisible marker returns before anything is applied.
    /// </summary>
    public void Draw( GraphicsStateBase gr, PointF offset, string text )
    {
      if ( !Visible ) return;

      gr.ApplyAntiAliasMode(AntiAliasSetting);

      if ( markerType != MarkerType.None && Size > 0 )
      {
        if ( Fill != null || Outline != null )
        {
          MarkerGraphic shape = new MarkerGraphic( markerType, offset, Size );
          if ( outline != null )
            shape.Outline = outline;

          if (Fill != null)
          {
            RectangleF shapeBounds = new RectangleF( offset, SizeF.Empty );
            // The fill is fitted to a size by size square centred on the offset; size 9 at (100,
            // 50) gives the square from (95.5, 45.5) to (104.5, 54.5).
            shapeBounds.Inflate( size / 2.0f, size / 2.0f );

            Fill.BackdropSource.FitToRectangle(shapeBounds);
            shape.Fill = Fill.BackdropSource;
          } // if

          gr.DrawObject( shape );
        } // if
      } // if

      if ( label != null )
      {
        bool hasAntiAlias = gr.UseMapper;
        // The label is rendered with UseMapper off, and the previous value is restored afterwards.
        gr.UseMapper = false;
        label.Render( gr,
                            offset,
                            text,
                            size );
        gr.UseMapper = hasAntiAlias;
      } // if

      gr.RestoreAntiAliasMode( AntiAliasSetting );
    } // Draw(...)
    #endregion Internal Members
    #region Private Members
    private bool visible;
    private MarkerType markerType;

    private BackdropElement fill;
    private Graphics.Line outline;
    private IItemRenderer label;
    private int size = 5;
    private float weight = 1f;
    #endregion Private Members
  }

  /// <summary>
  /// Shape that renders one series symbol around a centre point. Polygon shapes are filled and
  /// outlined as closed paths, while Cross, Circle and Point are drawn directly.
  /// </summary>
  internal class MarkerGraphic : ShapeBase2
  {
    public MarkerGraphic(SeriesMarker.MarkerType markerType, PointF location, float markerSize)
    {
      center = location;
      this.markerType = markerType;
      size = markerSize;
    } // MarkerGraphic

    public PointF Center
    {
      get { return center; }
      set { center = value; }
    } // Center

    public float Size
    {
      get { return size; }
      set { size = value; }
    } // Size

    public SeriesMarker.MarkerType Shape
    {
      get { return markerType; }
      set { markerType = value; }
    } // Shape

    public Graphics.Backdrop Fill
    {
      get { return fill; }
      set { fill = value; }
    } // Fill

    public Graphics.Line Outline
    {
      get { return outline; }
      set { outline = value; }
    } // Outline

    protected override void ProcessRender( GraphicsStateBase gr)
    {
      float scSize = Size;

      // A zero size, type None, or having neither fill nor outline draws nothing.
      if (scSize == 0 || Shape == SeriesMarker.MarkerType.None) return;

      if (fill == null && outline == null) return;

      PointF[] pts = null;

      // Size is a float, so halving keeps fractions: size 9 gives 4.5.
      float sizeo2 = Size / 2;
      // c is 88% of the inradius of an equilateral triangle with side Size. Size 10 gives c ≈
      // 2.54, so the apex sits about 5.08 from the centre and the base about 2.54 on the other
      // side.
      float c = (float)(Size * CTRIANGLE_CENTER) * .88f;

      // Bounding square of the symbol, used both to fit the fill and as the Square outline.
      PointF[] pts0 = new PointF[]
                         {
                           new PointF(Center.X - sizeo2,
                                       Center.Y - sizeo2),
                           new PointF(Center.X + sizeo2,
                                       Center.Y - sizeo2),
                           new PointF(Center.X + sizeo2,
                                       Center.Y + sizeo2),
                           new PointF(Center.X - sizeo2,
                                       Center.Y + sizeo2)
                         };

      if (fill != null)
      {
        fill.FitToRectangle(pts0);

        // With a fill that is not InvertedY, c is negated, which swaps the vertical direction of
        // Triangle and InvTriangle; without a fill the sign stays positive.
        if (!fill.InvertedY) c = -c;
      }

      switch (Shape)
      {
        case SeriesMarker.MarkerType.Square:
          pts = pts0;
          break;
        case SeriesMarker.MarkerType.Triangle:
        case SeriesMarker.MarkerType.Pyramid:
          pts = new PointF[]
                  {
                    new PointF(Center.X, Center.Y + 2 * c ),
                    new PointF(Center.X + sizeo2, Center.Y - c),
                    new PointF(Center.X - sizeo2, Center.Y - c)
                  };
          break;
        case SeriesMarker.MarkerType.InvTriangle:
          pts = new PointF[]
                  {
                    new PointF(Center.X, Center.Y - 2 * c ),
                    new PointF(Center.X + sizeo2, Center.Y + c),
                    new PointF(Center.X - sizeo2, Center.Y + c)
                  };
          break;
        // Vertices lie at the midpoints of the bounding square's edges.
        case SeriesMarker.MarkerType.Diamond:
          pts = new PointF[]
                  {
                    new PointF(Center.X, Center.Y - sizeo2),
                    new PointF(Center.X + sizeo2, Center.Y),
                    new PointF(Center.X, Center.Y + sizeo2),
                    new PointF(Center.X - sizeo2, Center.Y)
                  };
          break;
        case SeriesMarker.MarkerType.Cross:
          // A cross is two open diagonals drawn with the outline only, so a fill-only cross draws
          // nothing.
          if (outline != null)
          {
            PointF[] pts1 = new PointF[]
                              {
                                new PointF(Center.X - sizeo2,
                                            Center.Y - sizeo2),
                                new PointF(Center.X + sizeo2,
                                            Center.Y + sizeo2)
                              };
            PointF[] pts2 = new PointF[]
                              {
                                new PointF(Center.X - sizeo2,
                                            Center.Y + sizeo2),
                                new PointF(Center.X + sizeo2,
                                            Center.Y - sizeo2)
                              };

            gr.DrawLine(outline, pts1, false);
            gr.DrawLine(outline, pts2, false);
          }
          break;
        case SeriesMarker.MarkerType.Circle:
          // The circle is a full 0 to 2π sweep with radius half the size, filled and outlined in
          // one call.
          gr.DrawBackdropRadialFill(outline,
                                 fill,
                                 Center,
                                 0, 0, /* axes radii */
                                 sizeo2, sizeo2, /* arcs radii */
                                 0, (float)(2 * Math.PI),
                                 false);
          break;
        case SeriesMarker.MarkerType.Point:
          // A point is a solid disc in the outline colour, so without an outline it draws nothing.
          if (outline != null)
            gr.DrawBackdropRadialFill(null, new Graphics.Backdrop(Outline.Color), Center,
              0, 0, /* axes radii */
              sizeo2, sizeo2, /* arcs radii */
              0, (float)(2 * Math.PI),
              true
              );
          break;
      } // switch

      // Only Square, Triangle, Pyramid, InvTriangle and Diamond set pts: their fill is drawn
      // first, then the outline as a closed path on top.
      if (pts != null)
      {
        if (fill != null)
          gr.DrawBackdropOutline(fill, pts);

        if (outline != null)
          gr.DrawLine(outline, pts, true);
      }
    } // DrawShape

    #region Private Members

    /// <summary>
    /// 1 / (2√3) ≈ 0.2887, the inradius of an equilateral triangle with unit side.
    /// </summary>
    private static readonly float CTRIANGLE_CENTER =
      0.5f / (float)Math.Sqrt(3);

    private PointF center = new PointF( 0, 0 );
    private float size;
    private Graphics.Backdrop fill;
    private Graphics.Line outline;
    private SeriesMarker.MarkerType markerType;
    #endregion Private Members
  }
  #endregion Internal Helper Marker Classes

  #region Log scale axis

  /// <summary>
  /// Axis class, that represents logarithmic axis.
  /// </summary>
  internal sealed class LogarithmicScale : Axis2
  {
    /// <summary>
    /// This property
    /// returns true if this axis is logarithmic.
    /// </summary>
    public bool HasBase
    {
      // The scale works in logarithmic space only for a positive base; the default base of 0 keeps
      // linear behaviour.
      get { return logBase > 0; }
    }

    /// <summary>
    /// Gets or sets the base of logarithm. Zero turns the logarithmic scale off.
    /// </summary>
    public double Base
    {
      get { return logBase; }
      set
      {
        // Any nonzero base of 1 or less throws, negatives included; 10 is accepted, while 1 and
        // 0.5 are rejected.
        if (value != 0 && value <= 1)
        {
          throw new ArgumentException(ResourceStringTable.GetResourceString(6099));
        }
        logBase = value;
      }
    }

    /// <summary>
    /// Gets and sets the power of ten by which the tick label values are divided.
    /// </summary>
    public double Factor
    {
      get { return factor; }
      set
      {
        // Only exact powers of ten pass: 1000 gives log 3 and is kept, while 500 gives about 2.70
        // and throws. Negative values give NaN and throw; 0 gives negative infinity, which rounds
        // to itself and is accepted.
        double log = Math.Log10(value);
        if (Math.Round(log, 0) != log)
          throw new ArgumentException(ResourceStringTable.GetResourceString(6057));
        factor = value;
      }
    }

    /// <summary>
    /// Identifies whether the factor is appended to the axis title. Default value is true.
    /// </summary>
    public bool ShowFactor
    {
      get { return showFactor; }
      set { showFactor = value; }
    }

    #region Protected Methods

    /// <summary>
    /// Values below the lower bound (itself at least 1) or above the maximum are clamped before the
    /// logarithm. With base 10, range 1 to 1000 and positions 0 to 300, scaleFactor is 100, so the
    /// value 100 maps to 200.
    /// </summary>
    public override float ValueToPosition(double value)
    {
      if (HasBase)
      {
        double halfMin = Math.Max(ActualMinimum, 1);
        double max = Math.Max(ActualMaximum, halfMin);

        value = Math.Log(Math.Max(halfMin, Math.Min(value, max)), Base);

        return (float)(((value) - logMinimum)*scaleFactor) + startPosition;
      }

      return base.ValueToPosition(value);
    }

    /// <summary>
    /// Sets scaleFactor and logMinimum, which ValueToPosition needs, so it must run before
    /// positions are asked for.
    /// </summary>
    protected override void UpdateScale()
    {
      if (HasBase)
      {
        // Re-compute the min-max constraints in logarithmic
        // space. Start by taking the logarithms of the extremes.
        //
        double halfMin = Math.Max(ActualMinimum, 1);
        double logMax = Math.Log(Math.Max(ActualMaximum, halfMin), Base);

        // The span is the difference between the two logarithms.
        //
        double span = logMax - Math.Log(halfMin, Base);

        // Guards against a degenerate logarithm span so that the division below stays finite.
        if ((Double.IsInfinity(span)) || (Double.IsNaN(span)))
          span = 0;

        // A zero span leaves scaleFactor at 0, which maps every value to startPosition.
        if (span != 0)
          span = (endPosition - startPosition) / span;

        scaleFactor = span;

        // Logarithm of the lower bound
        //
        logMinimum = Math.Log(halfMin, Base);

        return;
      }

      base.UpdateScale();
    }

    /// <summary>
    /// A preset tick label wins; otherwise the value is divided by the factor and formatted, so
    /// with factor 1000 the value 5000 shows as 5.
    /// </summary>
    protected override string FormatLabel(int index, double value)
    {
      string logString = tickLabels[index];

      if (logString.Length == 0)
      {
        if (factor != 0 && factor != 1)
          value = value / factor;

        logString = string.Format(formatProvider, labelFormat, value);
      }

      return logString;
    }

    /// <summary>
    /// The factor is appended to the title after a resource separator only when it differs from 1
    /// and ShowFactor is on.
    /// </summary>
    protected override string GetTitle()
    {
      string axisLabel = base.GetTitle();

      if (factor != 1 && ShowFactor)
        axisLabel += ResourceStringTable.GetResourceString(5942) + factor.ToString();

      return axisLabel;
    }

    #endregion

    #region Natives

    /// <summary>
    /// Initializes a new instance of the logarithmic Axis class with the specified
    /// owner and direction.
    /// </summary>
    /// <param name="owner">Owning element</param>
    /// <param name="direction">Orientation of the axis</param>
    /// <param name="format">Format provider used when formatting the tick labels</param>
    public LogarithmicScale( StyledElementBase owner, AxisDirection direction, IFormatProvider format) : base( owner, direction)
    {
      formatProvider = format;
    } // LogarithmicScale(...)

    #endregion

    #region Variables

    private double logBase;
    /// <summary>
    /// Logarithm of the clamped lower bound, set in UpdateScale and subtracted in ValueToPosition.
    /// </summary>
    private double logMinimum;
    private double factor = 1;
    private bool showFactor = true;

    private readonly IFormatProvider formatProvider;

    #endregion Variables
  }

  #endregion

  /// <summary>
  /// Exception that carries only a message for chart errors.
  /// </summary>
  internal class ChartException : Exception
  {
    public ChartException( string message) : base (message)
    {
    }

  } // ChartException
} // SOLDENIX.ActiveReports.Chart.Internal
