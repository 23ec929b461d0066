/*
 * Holds the four corner radii as a mutable value type. Every assignment or property read yields an
 * independent copy, so changes made through a copy must be handed back to be kept. Lookups compare
 * a `CornerType` for exact equality with each corner.
 */
namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers
{
  internal struct RectangleRoundings
  {
    private int _topLeft;
    private int _topRight;
    private int _bottomLeft;
    private int _bottomRight;

    public RectangleRoundings(int topLeft, int topRight, int bottomLeft, int bottomRight)
    {
      _topLeft = topLeft;
      _topRight = topRight;
      _bottomLeft = bottomLeft;
      _bottomRight = bottomRight;
    }

    /// <summary>
    /// `All` or any combined flag value matches no single corner and returns 0.
    /// </summary>
    public int GetRounding(CornerType type)
    {
      if(type == CornerType.TopLeft)
        return _topLeft;
      if(type == CornerType.TopRight)
        return _topRight;
      if(type==CornerType.BottomLeft)
        return _bottomLeft;
      if(type==CornerType.BottomRight)
        return _bottomRight;

      return 0;
    }

    /// <summary>
    /// `All` writes the same radius to all four corners. Any other unmatched value changes nothing.
    /// </summary>
    public void SetRounding(int radius, CornerType type)
    {
      if(type == CornerType.TopLeft)
        _topLeft = radius;

      if(type == CornerType.TopRight)
        _topRight = radius;

      if(type == CornerType.BottomLeft)
        _bottomLeft = radius;

      if(type==CornerType.BottomRight)
        _bottomRight = radius;

      if(type==CornerType.All)
        _topLeft = _topRight = _bottomLeft = _bottomRight = radius;
    }
  }
}
