/*
 * Surface item for a whole section report, typed to SectionReport. It lists its section items,
 * exposes a print width and accepts width updates through UpdateWidth.
 */
using System.Collections.Generic;
using GrapeCity.ActiveReports.Design.ArDesigner.Behaviors;
using GrapeCity.ActiveReports.Design.ArDesigner.CommandProcessors;
using GrapeCity.ActiveReports.Design.ArDesigner.SnapLines;
using GrapeCity.ActiveReports.SectionReportModel;
using GrapeCity.ActiveReports.Design.ArDesigner.DesignerSurface;

namespace GrapeCity.ActiveReports.Design.ArDesigner.SurfaceItems
{
  internal interface IActiveReportItem : IReportItem<SectionReport>
  {
    IList<ISectionItem> Sections { get; }
    float PrintWidth { get; }
    void UpdateWidth(float width);
  }
}
