using System;
using System.Drawing;
using System.Numerics;
using GrapeCity.ActiveReports.Chart.Graphics;

namespace GrapeCity.ActiveReports.Chart
{
  /// <summary>
  /// Contains mouse info on chart event.
  /// </summary>
  public sealed class GraphMouseEventArgs : EventArgs
  {
    private readonly ISharpGraph _graph;
    private readonly ShapeArea _shapeArea;
    private readonly Point _sourcePoint;
    private readonly PointF _userPoint;
    private readonly bool _isLeftMouseButton;
    private readonly int _pointIndex;

    /// <param name="sourcePoint">Canvas point (unscaled).</param>
    public GraphMouseEventArgs( ISharpGraph graph, ShapeArea shapeArea, Point sourcePoint, bool isLeftMouseButton, int pointIndex = -1 )
    {
      _graph = graph;
      _shapeArea = shapeArea;
      _sourcePoint = sourcePoint;

      _userPoint = GetUserPoint( shapeArea, sourcePoint );
      _isLeftMouseButton = isLeftMouseButton;
      _pointIndex = pointIndex;
    }

    /// <summary>
    /// Returns PointF.Empty when there is no shape area or no coordinate reverser, so a click at
    /// the user origin cannot be told apart from "no conversion".
    /// </summary>
    private static PointF GetUserPoint( ShapeArea shapeArea, PointF sourcePoint )
    {
      if ( null != shapeArea )
      {
        var matrix = shapeArea.InvertedTransform;
        if ( null != shapeArea.DrawParams?.CoordReverser )
        {
          // The canvas point is first taken back through the inverted transform to device space,
          // then the reverser maps it to user coordinates.
          var tmp = Vector2.Transform( new Vector2( sourcePoint.X, sourcePoint.Y ), shapeArea.InvertedTransform );
          return ( shapeArea.DrawParams.CoordReverser.TransformDeviceToUser( new PointF( tmp.X, tmp.Y ) ) );
        }
      }
      return ( PointF.Empty );
    }

    /// <summary>
    /// Gets chart object.
    /// </summary>
    public ISharpGraph Graph { get { return _graph; } }

    /// <summary>
    /// Gets index of the point by which mouse download/upload.
    /// </summary>
    public int PointIndex { get { return ( _pointIndex ); } }

    /// <summary>
    /// Determines the mouse download.<c>true</c> if it is left.
    /// </summary>
    public bool IsLeftMouseButton { get { return ( _isLeftMouseButton ); } }

    /// <summary>
    /// Position download/upload mouse in user coordinates forms.
    /// </summary>
    public PointF UserPoint { get { return ( _userPoint ); } }

    /// <summary>
    /// Position download/upload mouse in canvas coordinates.
    /// </summary>
    public Point SourcePoint { get { return ( _sourcePoint ); } }

    /// <summary>
    /// ShapeArea for which event occurs.
    /// </summary>
    public ShapeArea ShapeArea { get { return ( _shapeArea ); } }
  }
}
