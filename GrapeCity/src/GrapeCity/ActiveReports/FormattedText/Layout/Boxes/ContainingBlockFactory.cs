using GrapeCity.ActiveReports.Core.Rendering.Internal;

namespace GrapeCity.ActiveReports.FormattedText.Layout.Boxes {
  ///<summary>Represents factory of <see cref="IContainingBlock"/> instances</summary>
  [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
  public static class ContainingBlockFactory {
    /// <summary>
    /// Root container for the body box. It reads the size delegate on every access, so size changes
    /// made after creation are picked up.
    /// </summary>
    private sealed class InitialContainingBlock : ILayoutBox {
      private readonly System.Func<System.Drawing.SizeF> _size;
      public InitialContainingBlock(System.Func<System.Drawing.SizeF> size) {
          _size = size;
      }
      public System.Drawing.SizeF ChildSize { get { return new System.Drawing.SizeF(_size().Width, _size().Height); } }
      public System.Drawing.SizeF MaxSize { get { return new System.Drawing.SizeF(_size().Width, _size().Height); } }
      public ILayoutBox Parent { get { return null; } }
      public System.Collections.Generic.IList<LayoutBox2> Children { get { return null; } }
      public System.Drawing.PointF CurrentOffset { get { return System.Drawing.PointF.Empty; } }
    }

    ///<summary>Creates a new instance of the <see cref="IContainingBlock"/>.</summary>
    ///<param name="html">The HTML contents from which to create the containing block.</param>
    ///<param name="resourceLocator">The locator of resources e.g. images.</param>
    ///<param name="metricsProvider">The provider of text metrics.</param>
	///<param name="imageLocator">The service to sets location of image.</param>
	///<param name="size">The size of the containing block.</param>
	///<returns>The root containing block.</returns>
	public static IContainingBlock Create(string html, ResourceLocator resourceLocator, GrapeCity.ActiveReports.Drawing.ITextMetricsProvider metricsProvider, GrapeCity.ActiveReports.Extensibility.Rendering.IImageLocatorService imageLocator, System.Func<System.Drawing.SizeF> size) {
      // Returns null when the markup has no body element. An entity error is rethrown wrapped as
      // FormattedTextException.
      try {
        var doc = HtmlParser.FromString(html);
        doc.ResourceLocator = resourceLocator;
        // The body is matched by local name, so it is found whether or not the markup uses a
        // namespace.
        var body = doc.SelectSingleNode("//*[local-name()='body']") as StyledElement;
        if(body == null) return null;

        var initialContainingBlock = new InitialContainingBlock(size);
		  FontResolver2 environment = new FontResolver2();
		  RenderContext idEnv = new RenderContext ( environment, metricsProvider, imageLocator);
        return new HtmlBox(body, initialContainingBlock, idEnv);
      }
      catch(XmlEntityException ex) {
        throw new FormattedTextException(ex);
      }
    }
  }
}
