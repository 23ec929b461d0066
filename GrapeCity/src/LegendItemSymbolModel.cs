/*
 * Models a legend item's symbol as a view. It reports its element type, its parent, and a single
 * rectangle shape built from the owning legend item's symbol rectangle. It also answers hit tests
 * and interface queries for that symbol. A hit test matches only at this view's own z-level.
 * Points outside the symbol rectangle fall through to the bordered-rectangle base test.
 */
using GrapeCity.DataVisualization.Chart;
using GrapeCity.DataVisualization.TypeScript;
using System.Collections.Generic;
using ElementType = GrapeCity.DataVisualization.Options.ElementType;

internal class LegendItemSymbolModel : _BorderedRectangleView<_LegendItemView>, ILegendItemSymbolModel, IShapeModel, IViewModel
{
  public LegendItemSymbolModel(_LegendItemView _legendItemView) : base(_legendItemView)
  {
  }
  public ElementType ElementKind
  {
    get
    {
      return ElementType.LegendItemSymbol;
    }

  }
  public IViewModel parent
  {
    get
    {
      return this.GetOwnerView();
    }

  }
  public System.Collections.Generic.List<IShape> shapes
  {
    get
    {
      // Builds a new list and shape on every read, from the owner's current symbol rectangle.
      return new List<IShape>() { this.CreateSymbolShape() };
    }

  }
  public ILegendItemView GetOwnerView()
  {
    return _ownerView;
  }
  public IShape CreateSymbolShape()
  {
    IRectangle symbolRectangle = this.GetOwnerView()._symbolRectangle();
    // Passes the rectangle's center point rather than its corner, with its width and height.
    return new _RectangleShape(symbolRectangle.center.x, symbolRectangle.center.y, symbolRectangle.width, symbolRectangle.height, 0);
  }
  public override HitTestResult _hitTest(IPoint point, int zLevel, IPrediction<HitTestResult> predicate)
  {
    if (_zLevel != zLevel)
    {
      return null;
    }
    HitTestResult result = null;
    IRectangle symbolRectangle = this.GetOwnerView()._symbolRectangle();
    if (symbolRectangle == null || !symbolRectangle.contains(point))
    {
      return base._hitTest(point, zLevel, predicate);
    }
    // This view is both the hit view and the model. If a predicate rejects the hit, the result is
    // null and the base test is not tried.
    result = new HitTestResult(point, this, this, ElementType.LegendItemSymbol, null);
    if (predicate == null || predicate.predicate(result))
    {
      return result;
    }
    return null;
  }
  public override IQueryInterface queryInterface(string interfaceName)
  {
    if (interfaceName == "IShapeModel")
    {
      return this;
    }
    if (interfaceName == "ILegendItemSymbolModel")
    {
      return this;
    }
    return base.queryInterface(interfaceName);
  }
}
