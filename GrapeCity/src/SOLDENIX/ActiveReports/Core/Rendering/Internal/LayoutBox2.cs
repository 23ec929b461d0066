/*
 * Defines the abstract base for the boxes of the formatted-text layout tree, plus the factory that
 * picks a concrete box for each piece of content. Create checks the content kind first, then the
 * computed CSS display value, then the element name, and hands each new box its container and the
 * shared RenderContext. A box gets its size from Measure, which runs the subclass's MeasureContent
 * and then the OnMeasured hook. Location, Baseline, Layer and the flag properties are set from
 * outside by layout code. The computed style is cached per pseudo context, and boxes sort
 * top-to-bottom, then left-to-right, through CompareTo.
 */
namespace GrapeCity.ActiveReports.Core.Rendering.Internal {
  internal abstract class LayoutBox2 : System.IComparable {
    protected const int NotSet = -1;
    private float _baseline;
    private IBoxContent _content;
    private ILayoutBox _container;
    private GrapeCity.ActiveReports.FormattedText.Layout.Clearance _clearance;
    private GrapeCity.ActiveReports.FormattedText.SharpVectors.Dom.Css.PseudoSelectors _pseudoContext;
    private bool _isFlagOne;
    private bool _isFlagTwo;
    private string _backgroundImageUrl;
    private RenderContext _renderContext;
    private bool _isFlagThree;
    private bool _isFlagFour;
    private ICssStyleDeclaration _computedStyle;
    private int _layer;
    private GrapeCity.ActiveReports.Rendering.Bidi.DirectionalOverrideStatus _directionalOverride;
    private System.Drawing.SizeF _size = System.Drawing.SizeF.Empty;
    private System.Drawing.PointF _location = System.Drawing.PointF.Empty;
    private GrapeCity.ActiveReports.FormattedText.Layout.Boxes.BoxType _boxType = GrapeCity.ActiveReports.FormattedText.Layout.Boxes.BoxType.Inline;
    private GrapeCity.ActiveReports.FormattedText.Layout.FloatLocation _floatLocation = GrapeCity.ActiveReports.FormattedText.Layout.FloatLocation.None;
    private string _localName = string.Empty;
    private string _id = string.Empty;
    private string _class = string.Empty;
    private bool _isVisible = true;

    /// <summary>
    /// Subclasses return their content size here; callers go through Measure, which stores the
    /// result before OnMeasured runs.
    /// </summary>
    protected abstract System.Drawing.SizeF MeasureContent(System.Drawing.SizeF parentAvailable);
    public abstract void Draw(GrapeCity.ActiveReports.Drawing.GraphicsRenderContext context, IBoxStatusHolder page);
    
    protected RenderContext RenderContext {
      get { return _renderContext; }
      private set { _renderContext = value; }
    }
    
    /// <summary>
    /// Returns null for content it cannot map, and for a br inside a table or row box, so callers
    /// must handle a null child.
    /// </summary>
    public static LayoutBox2 Create(IBoxContent content, ILayoutBox container, RenderContext environment) {
      if (content is UnboundTextContentRange text) {
        return new InlineText(text, container, environment);
      } else if (content.Element is StyledElement element) {
        var computedDisplay = element.GetComputedStringValue("display", GrapeCity.ActiveReports.FormattedText.SharpVectors.Dom.Css.PseudoSelectors.None);
        string elementName = content.Element.LocalName;

        // Display values are tested before element names, so a body, a or img whose computed
        // display is one of these table values gets the table-related box instead.
        if(IsTagNamed(computedDisplay, "list-item"))
          return new ListItemBox(element, container, environment);
        else if(IsTagNamed(computedDisplay, "table"))
          return new TableBox(element, container, GrapeCity.ActiveReports.FormattedText.Layout.Boxes.BoxType.Block, environment);
        else if(IsTagNamed(computedDisplay, "inline-table"))
          return new TableBox(element, container, GrapeCity.ActiveReports.FormattedText.Layout.Boxes.BoxType.Inline, environment);
        else if(IsTagNamed(computedDisplay, "table-row")) 
          return new BlockContainerBox(element, container, environment);
        else if(IsTagNamed(computedDisplay, "table-row-group")) 
          return new BlockBox(element, container, environment);
		else if(IsTagNamed(computedDisplay, "table-header-group"))  
          return new InlineElementBox(element, container, environment);
		else if(IsTagNamed(computedDisplay, "table-footer-group"))  
          return new InlineBlockBox(element, container, environment);
		else if(IsTagNamed(computedDisplay, "table-cell"))  
          return new TableCell2(element, container, environment);
		else if(IsTagNamed(computedDisplay, "table-column"))  
          return new InlineBox2(element, container, environment);
    else if(IsTagNamed(computedDisplay, "table-column-group"))
          return new InlineContentBox(element, container, environment);
    else if(IsTagNamed(computedDisplay, "table-caption"))
          return new InlineBlockLayout(element, container, environment);
        else if(IsTagNamed(elementName, "body"))
          return new HtmlBox(element, container, environment);
	    else if(IsTagNamed(elementName, "a"))
          return new LinkBox(element, container, IsTagNamed(computedDisplay, "block") ? GrapeCity.ActiveReports.FormattedText.Layout.Boxes.BoxType.Block : GrapeCity.ActiveReports.FormattedText.Layout.Boxes.BoxType.Inline, environment);

        else if(element.ChildNodes.Count > 0)
          return new HtmlBox(element, container, environment);

        //simple elements
        else if(IsTagNamed(elementName, "img")) {
          // Reached only for an img with no child nodes, since any other element with children
          // already became an HtmlBox; an img whose content is not an image range falls back to
          // InlineBox.
          if (content is ImageContentRange image) 
            return new ImageBox(image, container, string.Equals(computedDisplay, "block", System.StringComparison.InvariantCultureIgnoreCase) ? GrapeCity.ActiveReports.FormattedText.Layout.Boxes.BoxType.Block : GrapeCity.ActiveReports.FormattedText.Layout.Boxes.BoxType.Inline, environment);
          else return new InlineBox(content, container, environment);
        }
        else if(IsTagNamed(elementName, "br")) {
          // Inside a TableBox or BlockContainerBox a br yields no box at all rather than a
          // BreakBox.
          if (container is TableBox || container is BlockContainerBox) return null;
          // The empty hr, p and div branches below give an explicit Block type; for example an
          // empty p reaches its branch here, while a p holding text has a child node and was
          // already made an HtmlBox through the other constructor.
          return new BreakBox(content, container, environment);
        }
        else if(IsTagNamed(elementName, "hr"))
          return new HtmlBox(content.Element, container, GrapeCity.ActiveReports.FormattedText.Layout.Boxes.BoxType.Block, environment);
        else if(IsTagNamed(elementName, "p"))
          return new HtmlBox(content.Element, container, GrapeCity.ActiveReports.FormattedText.Layout.Boxes.BoxType.Block, environment);
        else if(IsTagNamed(elementName, "div"))
          return new HtmlBox(content.Element, container, GrapeCity.ActiveReports.FormattedText.Layout.Boxes.BoxType.Block, environment);

        //fallback
        else return new InlineBox(content, container, environment);
      }
      else if (content is TextContentRange whiteSpace) {
        // Text ranges that are not unbound ranges are checked only after the element cases, so
        // this branch catches what the earlier tests did not match.
        return new InlineText(whiteSpace, container, environment);
      }
      else if (content.Element is System.Xml.XmlEntityReference reference) {
        // Content whose element is neither styled nor an entity reference reaches the final null.
        return new EntityReferenceBox(reference, container, environment);
      }

      else return null;
    }

    private static readonly System.Text.RegularExpressions.Regex URIRegex = new System.Text.RegularExpressions.Regex(CssPatterns.URIPattern, System.Text.RegularExpressions.RegexOptions.Compiled);

    /// <summary>
    /// Leaves the stored URL unchanged when the property is missing, is "none", or does not match
    /// with group 2 equal to "url"; otherwise group 3 of the match becomes BackgroundImageUrl.
    /// </summary>
    protected void ExtractBackgroundUrl(ICssStyleDeclaration computedStyle) {
      var value = computedStyle.GetPropertyCssValue("background-image");
      if(value == null || value.CssText == "none")
        return;
      var URIMatch = URIRegex.Match(value.CssText);
      if(URIMatch.Success && URIMatch.Groups[2].Value == "url") {
        _backgroundImageUrl = URIMatch.Groups[3].Value;
      }
    }

    /// <summary>
    /// Local name, class and id are read only when the content element is an XmlElement; for text,
    /// entity references or null content they stay empty strings.
    /// </summary>
    protected LayoutBox2(IBoxContent content, ILayoutBox container, GrapeCity.ActiveReports.FormattedText.Layout.Boxes.BoxType type, RenderContext environment) {
      RenderContext = environment;
      _content = content;
      _container = container;
      if (content != null && content.Element != null) {
        if (content.Element is System.Xml.XmlElement xmlElement) {
          _localName = xmlElement.LocalName;
          if (xmlElement.HasAttribute("class"))
            _class = xmlElement.GetAttribute("class");
          if (xmlElement.HasAttribute("id"))
            _id = xmlElement.GetAttribute("id");
        }
      }
      _boxType = type;
    }

    public ILayoutBox Container => _container;

    protected string BackgroundImageUrl => _backgroundImageUrl;

    public IBoxContent Content => _content;

    internal GrapeCity.ActiveReports.FormattedText.Layout.Boxes.BoxType BoxType {
      get { return _boxType; }
      set { _boxType = value; }
    }

    internal bool IsFlagOne {
      get { return _isFlagOne; }
      set { _isFlagOne = value; }
    }

    internal bool IsFlagTwo {
      get { return _isFlagTwo; }
      set { _isFlagTwo = value; }
    }

    internal GrapeCity.ActiveReports.FormattedText.SharpVectors.Dom.Css.PseudoSelectors PseudoContext {
      get { return _pseudoContext; }
      set { _pseudoContext = value; }
    }

    internal GrapeCity.ActiveReports.FormattedText.Layout.FloatLocation FloatLocation {
      get { return _floatLocation; }
      set { _floatLocation = value; }
    }

    internal GrapeCity.ActiveReports.FormattedText.Layout.Clearance Clearance {
      get { return _clearance; }
      set { _clearance = value; }
    }

    internal bool IsFlagThree {
      get { return _isFlagThree; }
      set { _isFlagThree = value; }
    }

    internal bool IsFlagFour {
      get { return _isFlagFour; }
      set { _isFlagFour = value; }
    }

    /// <summary>
    /// The cached style is reused only while its pseudo context matches the box's current one;
    /// changing PseudoContext, for example to a before or after selector, makes the next call
    /// resolve the style again.
    /// </summary>
    public virtual ICssStyleDeclaration ComputedStyle() {
      if (_computedStyle == null || _pseudoContext != _computedStyle.PseudoContext)
        _computedStyle = StyleResolver.ResolveStyle(Content.Element, _pseudoContext, true);
      return _computedStyle;
    }

    public virtual System.Drawing.PointF Location {
      get { return _location; }
      set { _location = value; }
    }

    public string LocalName => _localName;

    public string Class => _class;

    public string Id => _id;

    /// <summary>
    /// The base box never splits: it returns itself, with isSplit false and no remainder, whatever
    /// width is available.
    /// </summary>
    public virtual LayoutBox2 Split(float availableWidth, GrapeCity.ActiveReports.Drawing.FontInfo font, bool isFirstInLine, out bool isSplit, out LayoutBox2 remainder) {
      isSplit = false;
      remainder = null;
      return this;
    }

    public virtual System.Drawing.SizeF Size => _size;

    /// <summary>
    /// Until Measure runs, the size is empty, so this minimum width is 0.
    /// </summary>
    public virtual float MinimumWidth => _size.Width;

    public virtual float MinimumContentWidth => MinimumWidth;

    /// <summary>
    /// The base reports no maximum content width; boxes that need one override it.
    /// </summary>
    public virtual float MaximumContentWidth => 0f;

    public virtual bool HasChildren => false;

    /// <summary>
    /// A new empty array is built on each call, so adding to it changes nothing in the box.
    /// </summary>
    public virtual System.Collections.Generic.IList<LayoutBox2> Children => new LayoutBox2[0];

    public virtual void PrepareToLayout() { }

    protected void SetSize(System.Drawing.SizeF size) {
      _size = size;
    }

    /// <summary>
    /// The size must be stored before OnMeasured runs, since overrides of that hook may read Size.
    /// </summary>
    public System.Drawing.SizeF Measure(System.Drawing.SizeF parentAvailable) {
      _size = MeasureContent(parentAvailable);
      OnMeasured();
      return _size;
    }

    /// <summary>
    /// Returns the box's bottom relative to the page, or lastBottom when the box runs past the
    /// page; for example offset 10, Y 20 and height 30 give 60, and with pageBottom 50 the call
    /// returns lastBottom.
    /// </summary>
    internal virtual float FindFloatBottom(float pageBottom, float lastBottom, float offset) {
      float bottom = offset + Location.Y + Size.Height;
      if (bottom > pageBottom) return lastBottom;
      return bottom;
    }

    protected virtual void OnMeasured() { }

    public float Baseline {
      get { return _baseline; }
      set { _baseline = value; }
    }

    internal bool IsVisible {
      get { return _isVisible; }
      set { _isVisible = value; }
    }

    internal virtual int Layer {
      get { return _layer; }
      set { _layer = value; }
    }

    internal GrapeCity.ActiveReports.Rendering.Bidi.DirectionalOverrideStatus DirectionalOverride {
      get { return _directionalOverride; }
      set { _directionalOverride = value; }
    }

    /// <summary>
    /// The base box never asks to be split regardless of width.
    /// </summary>
    public virtual bool ForceToSplit(float availableWidth) => false;

    public override string ToString() {
      if (Content == null) return GetType().ToString() + " {Element:No Content}";
      return GetType().ToString() + " {Element:" + Content + "}";
    }

    public void Trace() {
      TraceRecursive(this, 0);
    }

    private static void TraceRecursive(LayoutBox2 box, int depth) {
      if (box is HtmlBox htmlBox) {
        foreach (LayoutBox2 child in htmlBox.Children)
          TraceRecursive(child, depth + 1);
      }
    }

    /// <summary>
    /// Adds a hyperlink area only for boxes whose container is a LinkBox and only when the layout
    /// area has an interactivity list; the bounds are shifted by the content range offset and then
    /// by the area's left and top.
    /// </summary>
    protected void AddInteractivityArea(GrapeCity.ActiveReports.Rendering.RenderingTree.Components.FormattedText.IHasActionsMap actionsMap, GrapeCity.ActiveReports.Extensibility.Layout.ILayoutArea area, System.Drawing.RectangleF bounds) {
      if (actionsMap == null) return;
      var link = Container as LinkBox;
      if (link == null || area.InteractivityAreas == null) return;

      string href = link.Href;
      var action = new SimpleHyperLinkAction(href);
      System.Drawing.PointF location = bounds.Location;
      var range = area.ContentRange as FormattedContentRange;
      if (range != null)
        location = new System.Drawing.PointF(location.X + range.Offset.X, location.Y + range.Offset.Y);
      // Boxes belonging to a page other than the area's current page add nothing, so a link is
      // registered only on the page where it appears.
      if (range != null && area.Page != null && range.CurrentPageNumber != area.Page.PageNumber)
        return;

      var areaBounds = new System.Drawing.RectangleF(location + new System.Drawing.SizeF(area.Left, area.Top), bounds.Size);
      // The name is the area name plus the current list count, for example "Text1#2" when two
      // areas already exist, and the same name keys the action map.
      string name = area.Name + "#" + area.InteractivityAreas.Count.ToString();
      var interactiveArea = new GrapeCity.ActiveReports.Rendering.Components.InteractiveArea(name, GrapeCity.ActiveReports.Drawing.RegionEx.CreateRegion(areaBounds), new SimpleHyperLinkAction(href), null);
      // The region is added to the list only when the area has a page, while the action map entry
      // is written in either case.
      if (area.Page != null)
        area.InteractivityAreas.Add(interactiveArea);
      actionsMap.Actions[name] = action;
    }

    public virtual void FillInteractivityMap(GrapeCity.ActiveReports.Rendering.RenderingTree.Components.FormattedText.IHasActionsMap actionsMap, GrapeCity.ActiveReports.Extensibility.Layout.ILayoutArea area, System.Drawing.PointF location) { }

    internal virtual bool ShouldBreakAfter(bool isLast) => false;

    /// <summary>
    /// Returns null when the box has no element, when the width is a percentage or when it is
    /// "auto"; in all other cases the numeric value's absolute value is returned.
    /// </summary>
    public float? GetStyleWidthInTwips() {
      float? width = null;
      if (Content != null && Content.Element != null) {
        ICssValue value = ComputedStyle().GetPropertyCssValue("width");
        var numeric = (CssNumericValue)value;
        if (numeric.PrimitiveType != GrapeCity.ActiveReports.FormattedText.SharpVectors.Dom.Css.CssPrimitiveType.Percentage && !"auto".Equals(value.CssText, System.StringComparison.InvariantCultureIgnoreCase))
          width = numeric.GetAbsoluteValue();
      }
      return width;
    }

    public int CompareTo(object obj) => CompareTo(obj as LayoutBox2);
    /// <summary>
    /// Orders by Y and breaks ties by X; for example boxes at (10, 5) and (3, 5) share Y 5, so
    /// comparing the first to the second compares 10 with 3 and gives 1.
    /// </summary>
    public int CompareTo(LayoutBox2 element) {
      // A null argument, which includes any non-box object passed to the object overload, makes
      // this box sort first.
      if (element == null) return -1;
      int result = Location.Y.CompareTo(element.Location.Y);
      if (result == 0) return Location.X.CompareTo(element.Location.X);
      else return result;
    }

    /// <summary>
    /// Comparison ignores case using invariant culture rules, so "LIST-ITEM" matches "list-item",
    /// while a null value matches no name.
    /// </summary>
    internal static bool IsTagNamed(string value, string name) {
      return string.Equals(value, name, System.StringComparison.InvariantCultureIgnoreCase);
    }
  }
}
