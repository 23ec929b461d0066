using System;
using System.Collections.Generic;
using GrapeCity.ActiveReports.SectionReportModel;

namespace GrapeCity.ActiveReports.Design.ArDesigner.SnapLines
{
  [Flags]
  internal enum SnapDirection
  {
    Horizontal = 1,
    Vertical = 2,
    Both = 3
  }

  internal interface ISnapPointProvider
  {
    IEnumerable<SnapPoint> GetMovingPoints(HitTestPoints caught);
    IEnumerable<SnapPoint> GetFixedPoints();
  }

  internal enum SnapLineType
  {
    BoundLeft,
    BoundRight,
    BoundTop,
    BoundBottom,
    Control,
    SizeBorder,
    Baseline,
    __Section = 0x80,
    SectionLeft = __Section,
    SectionRight,
    SectionTop,
    SectionBottom,
  }
}
