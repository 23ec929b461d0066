/*
 * Supplies snap points; the moving points depend on the hit points caught, and the fixed points
 * take no input.
 */
using System;
using System.Collections.Generic;
using GrapeCity.ActiveReports.SectionReportModel;

namespace GrapeCity.ActiveReports.Design.ArDesigner.SnapLines
{

  internal interface ISnapPointProvider
  {
    IEnumerable<SnapPoint> GetMovingPoints(HitTestPoints caught);
    IEnumerable<SnapPoint> GetFixedPoints();
  }
}
