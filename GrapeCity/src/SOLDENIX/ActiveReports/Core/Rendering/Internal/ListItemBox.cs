using System;
using System.Drawing;
using System.Text;
using System.Xml;
using GrapeCity.ActiveReports.Drawing;
using GrapeCity.ActiveReports.FormattedText;
using GrapeCity.ActiveReports.FormattedText.Layout.Boxes;
using GrapeCity.ActiveReports.FormattedText.SharpVectors.Dom.Css;
using GrapeCity.ActiveReports.Rendering.GraphicalRenderers;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
  /// <summary>
  /// The list item box covers both the item contents and the marker box for that item.
  /// </summary>
  internal sealed class ListItemBox : HtmlBox
  {
    private const float TwipsPerPx = 15f;

    bool isInside; // List item position = "inside"
    bool isTocNested; // TOC related, TOC adds padding-left with indention to nested list item, removes padding-right
    ListMarkerBox marker;

    /// <summary>
    /// Constructs a new block box.
    /// </summary>
    /// <param name="element">Element characterizing this box.</param>
    /// <param name="container">The container.</param>
    /// <param name="options">The text formatting options.</param>
    public ListItemBox(StyledElement element, ILayoutBox container, RenderContext options) : base((XmlNode)element, container, BoxType.Block, options)
    {
      var style = ComputedStyle();

      // The marker indent is a third of the item's font size, in twips. For example, a 12 px font
      // gives 12 / 3 * 15 = 60 twips.
      float indent = RenderContext.Resources.GetFontForStyle(style, Content.Element, PseudoContext, RenderContext.MetricsProvider as IFontNameResolver, RenderContext.DefaultFont).Size / 3 * TwipsPerPx;
      var direction = style.GetPropertyValue("direction");
      // IsVisible is used as a left-to-right flag for the item. It is false only when direction is
      // "rtl" (any case). MeasureContent later copies it onto the marker.
      IsVisible = !"rtl".Equals(direction, StringComparison.InvariantCultureIgnoreCase);
      if (IsVisible)
      {
        // In left-to-right text the marker indent goes into Spacing slot 3. In right-to-left text
        // it goes into slot 1, on the opposite side.
        Spacing.paddings[3] += indent;
      }
      else
      {
        Spacing.paddings[1] += indent;
        var cs = ((HtmlBox)Container).ComputedStyle();
        // A container with padding-left "40px" and padding-right "0" is treated as a nested TOC
        // list. These are exact string matches, so an equivalent value written any other way is
        // not detected.
        if (cs.GetPropertyValue("padding-left") == "40px" && cs.GetPropertyValue("padding-right") == "0")
        { // Applied to TOC nested items
          isTocNested = true;
          // 40 px * 15 = 600 twips are moved from slot 3 to slot 1, so a right-to-left TOC item is
          // indented on the other side. MeasureContent subtracts the same 600 from the marker X,
          // and the two must stay in step.
          Spacing.paddings[3] -= (40 * 15);
          Spacing.paddings[1] += (40 * 15);
        }
      }
      // The insets must be set after every spacing adjustment above, otherwise line layout uses
      // stale padding.
      LineLayout.SetPadding(SumTopLeftSpacing(Spacing), SumBottomRightSpacing(Spacing));
    }

    /// <summary>
    /// Requests skip box.
    /// </summary>
    public override LineBox RequestLineBox(LayoutBox2 skipBox)
    {
      // This must be read before base.RequestLineBox, which adds the new line to Lines.
      bool firstLine = Lines.Count == 0;
      var line = base.RequestLineBox(skipBox);
      if (firstLine)
      {
        if (marker != null)
        {
          // add marker only to the first line
          if (isInside)
          { // inside position
            // Only an inside marker becomes a box in the first line and flows with the text. An
            // outside marker is positioned in MeasureContent and drawn separately by Draw.
            line.AddBox(marker);
          }
        }
      }
      return line;
    }

    /// <summary>
    /// Measures the item block.
    /// </summary>
    protected override SizeF MeasureContent(SizeF availableWidth)
    {
      var markerSizeAvailable = SizeF.Empty;
      if (marker != null)
      {
        // The marker is measured before the content so that the item's height can be at least the
        // marker's height.
        markerSizeAvailable = marker.Measure(availableWidth);
      }
      var blockSize = base.MeasureContent(availableWidth);
      if (marker != null)
      {
        blockSize.Height = Math.Max(blockSize.Height, markerSizeAvailable.Height);
        if (!isInside)
        {
          var markerLocation = PointF.Empty;
          // calculate position of the marker depending on whether its baseline was set, outside position
          if (marker.Baseline != 0)
          {
            // we have a baseline
            if (Lines.Count > 0)
            {
              // This aligns the marker baseline with the first text line. For example, if the line
              // baseline is 100 and the marker baseline is 150, Y becomes -50.
              markerLocation.Y = Lines[0].Baseline - marker.Baseline;
              if (markerLocation.Y < 0)
              {
                // A negative Y would put the marker above the item. Instead, every line and its
                // boxes move down by -Y (50 in the example above) and the marker sits at 0. This
                // runs on every measure while Y comes out negative.
                foreach (var line in Lines)
                {
                  foreach (var box in line.Boxes)
                  {
                    box.Location = new PointF(box.Location.X, box.Location.Y - markerLocation.Y);
                    box.Baseline -= markerLocation.Y;
                  }
                  line.MoveTo(new PointF(line.Location.X, line.Location.Y - markerLocation.Y));
                  line.Baseline -= markerLocation.Y;
                }
                markerLocation.Y = 0;
              }
            }
          }
          else
          {
            // no baseline for the list marker, aligning to baseline of the text
            markerLocation.Y = markerSizeAvailable.Height - marker.GetLabelSize().Height;
          }
          if (!IsVisible)
          {
            // In right-to-left text an outside marker sits at the item's far edge, on the right.
            markerLocation.X = blockSize.Width;
            if (isTocNested)
            {
              // TOC specific
              markerLocation.X -= (40 * 15);
            }
          }

          marker.Location = markerLocation;
          // The marker shares the item's layer so it is drawn together with the item.
          marker.Layer = this.Layer;
          marker.IsVisible = this.IsVisible;
        }
      }
      return blockSize;
    }

    /// <summary>
    /// Gets li marker.
    /// </summary>
    internal ListMarkerBox Marker
    {
      get { return marker; }
    }

    internal void CreateMarker()
    {
      var style = ComputedStyle();
      var positionString = style.GetPropertyValue("list-style-position"); // outside or inside
      // The position is re-read on every call, even when the marker already exists. Anything other
      // than "inside", including null, counts as outside.
      isInside = "inside".Equals(positionString, StringComparison.InvariantCultureIgnoreCase);

      // The marker is created only once. Its text is fixed at creation, so a later reorder of the
      // list does not renumber it.
      if (marker == null)
      {
        var markerType = ListMarkerBox.ParseListStyleType(style.GetPropertyValue("list-style-type"));
        switch (markerType)
        {
          case ListStyleType.None:
            break;
          case ListStyleType.Decimal:
          case ListStyleType.DecimalLeadingZero:
          case ListStyleType.UpperLatin:
          case ListStyleType.LowerLatin:
          case ListStyleType.LowerGreek:
          case ListStyleType.Armenian:
          case ListStyleType.Georgian:
          case ListStyleType.UpperRoman:
          case ListStyleType.LowerRoman:
            // Counted types need the 1-based position among sibling list items. The total count is
            // used only for leading-zero padding.
            marker =
              new ListMarkerBox(
                this, markerType, GetMarkerIndex((ILayoutBox)Container, this), CountListItems((ILayoutBox)Container), Content.Element, RenderContext);
            break;
          default:
            // The index and count of -1 are never read by the bullet and none branches of
            // CreateMarkerContent.
            marker = new ListMarkerBox(this, markerType, -1, -1, Content.Element, RenderContext);
            break;
        }
      }
    }

    /// <summary>
    /// Draws a box.
    /// </summary>
    /// <param name="gr">GraphicsContext to use for drawing.</param>
    /// <param name="layout">Layout engine status info.</param>
    public override void Draw(GraphicsRenderContext gr, IBoxStatusHolder layout)
    {
      // Complete and None return before anything is drawn, so no accessibility tag is started or
      // ended for those states.
      if (layout.CurrentBoxStatus.Status == BoxLayoutStatus.Complete ||
          layout.CurrentBoxStatus.Status == BoxLayoutStatus.None)
        return;
      var accessibleCanvas = gr.Canvas as IAccessibleCanvas;
      // 13128-9301 accessibility tags have to start after the check
      accessibleCanvas?.StartElement(new AccessibleListItem());
      // StartElement checks the current tag and decides to push or replace it with a new one,
      // In case we are here to cover the page break with the continuation element (Complete or None),
      // we assume that we have already started the tag on the first page part already,
      // we can not rely proper tag handling when we encounter ps, h1, h2, etc. from the list item content
      // so the work is done here.
      // See 13481-35584
      base.Draw(gr, layout);

      // The outside marker is drawn once, on the part where the item's layout is exhausted. Inside
      // markers are drawn as line content instead.
      if ((layout.CurrentBoxStatus.EndIndex != -1 || layout.CurrentBoxStatus.Status == BoxLayoutStatus.All) // I_Block isn't in the list
          && SortedChildren.Count > 0 // OR the first element of the list is empty
          && BorderPainter.IsLayoutExhausted(this, layout.CurrentBoxStatus) // OR this is the first drawn line element
          && !isInside  // OR Item position == "inside"
          && marker != null) // OR Marker element isn't created
      {
        DrawMarker(gr, layout, accessibleCanvas);
      }

      accessibleCanvas?.EndElement();

    }

    void DrawMarker(GraphicsRenderContext gr, IBoxStatusHolder layout, IAccessibleCanvas accessibleCanvas)
    {
      // The marker location is relative to the item, so the canvas is translated to the item
      // origin. PushState/PopState restore the transform afterwards.
      var rect = new RectangleF(Location, Size);
      gr.Canvas.PushState();
      gr.Canvas.Transform =
        MatrixEx.Translate(
          gr.Canvas.Transform, rect.Location.X, rect.Location.Y, MatrixOrderEx.Prepend);
      // List item label in IE. See 13328-2784

      accessibleCanvas?.StartElement(new AccessibleListItemLabel());
      marker.Draw(gr, layout);
      accessibleCanvas?.EndElement();
      gr.Canvas.PopState();
    }

    internal static int GetMarkerIndex(ILayoutBox b, ListItemBox d)
    {
      // Positions are 1-based, and only ListItemBox siblings are counted. If d is not among the
      // children, the result is the item count plus 1.
      int retVal = 1;
      foreach (LayoutBox2 child in b.Children)
      {
        if (child is ListItemBox)
        {
          if (child == d)
            break;
          retVal++;
        }
      }
      return retVal;
    }

    internal static int CountListItems(ILayoutBox container)
    {
      // HtmlBox containers supply their own precomputed count. The loop below runs only for other
      // container types.
      if (container is HtmlBox htmlBox)
      {
        return htmlBox.ListLineCount;
      }

      int retVal = 0;
      foreach (LayoutBox2 child in container.Children)
      {
        if (child is ListItemBox)
        {
          retVal++;
        }
      }
      return retVal;
    }

    internal static float GetMarkerWidth(ILayoutBox container)
    {
      if (container is HtmlBox htmlBox)
      {
        return htmlBox.MaxListMarkerWidth;
      }
      // Zero means no shared width, so the marker keeps its own measured width.
      return 0;
    }
  }

  /// <summary>
  /// The marker which can be put only at the end of list item pseudo container.
  /// </summary>
  internal sealed class ListMarkerBox : LayoutBox2
  {
    private const float TwipsPerPx = 15f;

    ListStyleType markerType;
    SizeF measuredSize = SizeF.Empty;
    SizeF labelSize = SizeF.Empty;

    /// <summary>
    /// Constructs a new list marker box.
    /// </summary>
    public ListMarkerBox(ILayoutBox container, ListStyleType markerType, int liIndex, int liCount, XmlNode element, RenderContext options) : base(
      CreateMarkerContent(markerType, liIndex, liCount, element), container, BoxType.Inline, options)
    {
      this.markerType = markerType;
    }

    protected override SizeF MeasureContent(SizeF availableWidth)
    {
      // The size is cached after the first measure. An empty size, such as a marker with no text,
      // is measured again on every call.
      if (measuredSize.IsEmpty)
      {
        var fi = RenderContext.Resources.GetFontForStyle(ComputedStyle(), Content.Element, PseudoSelectors.None, RenderContext.MetricsProvider as IFontNameResolver, RenderContext.DefaultFont);
        float maxWidth = 0;
        
        // A positive shared width from the list container overrides the text width, so that all
        // markers of a list line up.
        maxWidth = ListItemBox.GetMarkerWidth(Container.Parent);

        var textContent = Content as TextContentRange;
        var sz = SizeF.Empty;
        if (textContent != null)
        {
          sz = BackgroundParser.CalcStringSize(RenderContext.MetricsProvider, textContent.Text, fi).ToSize();
          Baseline = RenderContext.MetricsProvider.GetFontMetrics(fi).BaseLine;
        }

        if (maxWidth > 0)
        {
          sz.Width = maxWidth;
        }

        measuredSize = sz;
      }

      return measuredSize;
    }

    /// <summary>
    /// Draws a box.
    /// </summary>
    /// <param name="gr">GraphicsContext to use for drawing.</param>
    /// <param name="layout">Layout engine status info.</param>
    public override void Draw(GraphicsRenderContext gr, IBoxStatusHolder layout)
    {
      var textColor = Color.Black;
      string direction = string.Empty;
      var cs = ComputedStyle();
      if (cs != null)
      {
        var cv = cs.GetPropertyCssValue("color");
        if (cv != null)
        {
          textColor = HtmlBox.GetColor(cv);
          // Any color with the same alpha as Transparent (alpha 0) falls back to black, so a
          // marker is never drawn invisible.
          if (textColor.A == Color.Transparent.A)
          {
            textColor = Color.Black;
          }
        }
        direction = cs.GetPropertyValue("direction");
      }

      var fi = RenderContext.Resources.GetFontForStyle(ComputedStyle(), Content.Element, PseudoSelectors.None, RenderContext.MetricsProvider as IFontNameResolver, RenderContext.DefaultFont);

      // Font lookup and style reads happen before this return, even though a None marker draws
      // nothing.
      if (markerType == ListStyleType.None)
        return;

      var ict = Content as TextContentRange;
      if (ict == null)
      {
        // The box content must be text, because this is visual rendering.
        return;
      }

      // Ensure that line height is not less than list marker height
      float offsetY = 0;
      float lineHeight = LineBox.DetermineLineHeight(cs, Content.Element, PseudoContext);
      if (lineHeight > Size.Height)
      {
        // The marker is centered vertically in the line. For example, a line height of 300 and a
        // marker height of 200 give offsetY = 50.
        offsetY = (lineHeight - Size.Height) / 2;
      }

      RectangleF rect = new RectangleF(Location.X, Location.Y + offsetY, Size.Width, Size.Height);

      var parent = (Container as HtmlBox)?.ComputedStyle();
      if (parent != null) 
      {
        // The container's margins are in px and are converted to twips at 15 per px before being
        // added to the rect.
        rect.Y += (float)((ICssPrimitiveValue)parent.GetPropertyCssValue("margin-top")).GetFloatValue(CssPrimitiveType.Px) * TwipsPerPx;
      }
      if (IsVisible)
      {
        if (parent != null)
        {
          rect.X += (float)((ICssPrimitiveValue)parent.GetPropertyCssValue("margin-left")).GetFloatValue(CssPrimitiveType.Px) * TwipsPerPx;
        }
        // In left-to-right text the label is drawn to the left of its location by its own label
        // width.
        rect.X -= GetLabelSize().Width;
      }

      var text = ict.Text;

      if (RenderContext.MetricsProvider != null && !String.IsNullOrEmpty(text))
      {
        StringFormatEx format = StringFormatEx.GetGenericTypographic;
        // Right-to-left is matched case-insensitively against the marker's own direction property.
        format.IsRightToLeft = direction.Equals("RTL", StringComparison.InvariantCultureIgnoreCase);
        using (BrushEx b = gr.Canvas.CreateSolidBrush(textColor))
        {
          gr.Canvas.DrawString(text, fi, b, rect, format);
        }
      }
    }

    internal SizeF GetLabelSize()
    {
      if (labelSize.IsEmpty)
      {
        var fi = RenderContext.Resources.GetFontForStyle(ComputedStyle(), Content.Element, PseudoSelectors.None, RenderContext.MetricsProvider as IFontNameResolver, RenderContext.DefaultFont);

        var textContent = Content as TextContentRange;
        if (textContent != null)
        {
          labelSize = BackgroundParser.CalcStringSize(RenderContext.MetricsProvider, textContent.Text, fi);
        }
      }

      return labelSize;
    }

    /// <summary>
    /// Returns a textual content based on marker type.
    /// </summary>
    /// <param name="styleType">Marker type.</param>
    /// <param name="liIndex">List item index.</param>
    /// <param name="liCount">List item count (used only for leading zeros).</param>
    /// <param name="element">The origin element of the list item.</param>
    /// <returns>Character set for corresponging marker type or empty string.</returns>
    static IBoxContent CreateMarkerContent(ListStyleType styleType, int liIndex, int liCount, XmlNode element)
    {
      switch (styleType)
      {
        case ListStyleType.Armenian:
          // Letter markers are clamped to the last letter of their range, so items past that all
          // repeat it. Each marker is the base code point plus index - 1, so index 1 is the first
          // letter.
          if (liIndex > 25)
          {
            liIndex = 25;
          }
          char armenianc = (char)(0x0561 + (char)(liIndex - 1));
          var armenianText = armenianc + ".";
          return new UnboundTextContentRange(armenianText, 0, armenianText.Length, element);
        case ListStyleType.Georgian:
          if (liIndex > 26)
          {
            liIndex = 26;
          }
          char ch = (char)(0x10D0 + (char)(liIndex - 1));
          var georgianText = ch + ".";
          return new UnboundTextContentRange(georgianText, 0, georgianText.Length, element);
        case ListStyleType.Decimal:
          var decimalText = liIndex + ".";
          return new UnboundTextContentRange(decimalText, 0, decimalText.Length, element);
        case ListStyleType.DecimalLeadingZero:
          // The padding width is the number of digits in the item count. For example, with 12
          // items, item 3 becomes "03.".
          var indexDigitCount = liCount.ToString().Length;
          var decimalLeadingZeroText = liIndex.ToString("D" + indexDigitCount) + ".";
          return new UnboundTextContentRange(decimalLeadingZeroText, 0, decimalLeadingZeroText.Length, element);
        case ListStyleType.LowerRoman:
          // ToRoman returns an empty string for 0 or less, which leaves only ".".
          var lowerRomanText = RomanNumerals.ToRoman(liIndex).ToLower() + ".";
          return new UnboundTextContentRange(lowerRomanText, 0, lowerRomanText.Length, element);
        case ListStyleType.UpperRoman:
          var upperRomanText = RomanNumerals.ToRoman(liIndex).ToUpper() + ".";
          return new UnboundTextContentRange(upperRomanText, 0, upperRomanText.Length, element);
        case ListStyleType.LowerGreek:
          if (liIndex > 25)
          {
            liIndex = 25;
          }
          char greekc = (char)(0x03B1 + (char)(liIndex - 1));
          var greekText = greekc + ".";
          return new UnboundTextContentRange(greekText, 0, greekText.Length, element);
        case ListStyleType.LowerLatin:
          if (liIndex > 26)
          {
            liIndex = 26;
          }

          char lowerLatinc = (char)(0x61 + (char)(liIndex - 1));
          var lowerLatinText = lowerLatinc + ".";
          return new UnboundTextContentRange(lowerLatinText, 0, lowerLatinText.Length, element);
        case ListStyleType.UpperLatin:
          if (liIndex > 26)
          {
            liIndex = 26;
          }

          char upperLatinc = (char)(0x41 + (char)(liIndex - 1));
          var upperLatinText = upperLatinc + ".";
          return new UnboundTextContentRange(upperLatinText, 0, upperLatinText.Length, element);
        case ListStyleType.Circle:
          char circlec = '◦';
          var circleText = circlec.ToString();
          return new UnboundTextContentRange(circleText, 0, circleText.Length, element);
        case ListStyleType.Square:
          char squarec = '▪';
          var squareText = squarec.ToString();
          return new UnboundTextContentRange(squareText, 0, squareText.Length, element);
        case ListStyleType.None:
          // A None marker has plain content, not a text range, so Draw and MeasureContent skip the
          // text steps for it.
          return new IBoxContent(element);
        case ListStyleType.Disc:
        default:
          char discc = '•';
          var discText = discc.ToString();
          return new UnboundTextContentRange(discText, 0, discText.Length, element);
      }
    }

    /// <summary>
    /// Parses list-style-type value and returns its enum equivalent.
    /// </summary>
    /// <param name="value">List style type in string.</param>
    /// <returns>List style type enum value.</returns>
    internal static ListStyleType ParseListStyleType(string value)
    {
      switch (value)
      {
        case "disc":
          return ListStyleType.Disc;
        case "circle":
          return ListStyleType.Circle;
        case "square":
          return ListStyleType.Square;
        case "decimal":
          return ListStyleType.Decimal;
        case "decimal-leading-zero":
          return ListStyleType.DecimalLeadingZero;
        case "lower-roman":
          return ListStyleType.LowerRoman;
        case "upper-roman":
          return ListStyleType.UpperRoman;
        case "lower-greek":
          return ListStyleType.LowerGreek;
        // "lower-alpha" and "upper-alpha" map to the same Latin types as their "-latin" forms.
        case "lower-latin": // In some custom css scenarios list-style-type can be value "lower-alpha for Latin a..z chars
        case "lower-alpha":
          return ListStyleType.LowerLatin;
        case "upper-latin": // In some custom css scenarios list-style-type can be value "upper-alpha for Latin A..Z chars
        case "upper-alpha":
          return ListStyleType.UpperLatin;
        case "armenian":
          return ListStyleType.Armenian;
        case "georgian":
          return ListStyleType.Georgian;
        case "none":
          return ListStyleType.None;
        // Unknown, null, or differently cased values fall back to a disc bullet.
        default:
          return ListStyleType.Disc;
      }
    }

    internal class RomanNumerals
    {
      internal static string ToRoman(int value)
      {
        var sb = new StringBuilder();

        int i = 0;
        // This is greedy subtraction over the table, which must stay sorted from largest to
        // smallest. For example, 14 becomes X then IV, giving "XIV".
        while (value > 0)
        {
          int key = numbers[i].Value;
          if (key <= value)
          {
            value -= key;
            sb.Append(numbers[i].Rep);
          }
          else
          {
            i++;
          }
        }
        return sb.ToString();
      }

      static RomanNumeral[] numbers = new RomanNumeral[] {
      new RomanNumeral(1000,"M"),
      new RomanNumeral(900,"CM"),
      new RomanNumeral(500,"D"),
      new RomanNumeral(400,"CD"),
      new RomanNumeral(100,"C"),
      new RomanNumeral(90,"XC"),
      new RomanNumeral(50,"L"),
      new RomanNumeral(40,"XL"),
      new RomanNumeral(10,"X"),
      new RomanNumeral(9,"IX"),
      new RomanNumeral(5,"V"),
      new RomanNumeral(4,"IV"),
      new RomanNumeral(1,"I")};

      internal struct RomanNumeral
      {
        int value;
        string representation;
        internal RomanNumeral(int v, string r)
        {
          value = v;
          representation = r;
        }

        public int Value
        {
          get { return value; }
        }

        public string Rep
        {
          get { return representation; }
        }

      }
    }


  }
}
