#nullable disable
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.DdrDesigner.Behavior;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
  /// <summary>
  /// Snap geometry for a movable object; fixed points constrain the delta that moving points may
  /// apply.
  /// </summary>
  internal interface ISnapPointsProvider
  {
    /// <summary>
    /// Returns points that should be moved. 
    /// </summary>
    IEnumerable<SnapPoint2> GetMovingPoints(HitTestPoints pointsToMove);

    /// <summary>
    /// Gets the IEnumerable with points
    /// may influence on the contrained delta.
    /// </summary>
    /// <returns>The collection with points
    /// may influence on the contrained delta.</returns>
    IEnumerable<SnapPoint2> GetFixedPoints();

    /// <summary>
    /// It is used to determine 
    /// how much this object can be moved or resized.
    /// </summary>
    PointF GetMovingPoint(HitTestPoints pointsToMove);
  }

  /// <summary>
  /// Adds the index of the section that holds the object.
  /// </summary>
  internal interface ISectionSnapPointsProvider : ISnapPointsProvider
  {
    int GetSectionIndex();
  }
}
