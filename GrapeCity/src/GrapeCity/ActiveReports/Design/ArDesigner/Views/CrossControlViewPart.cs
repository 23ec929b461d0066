/*
 * Names which part of a cross control view is addressed: top, middle or bottom, with None when no
 * part applies.
 */
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.ArDesigner.DecorationLayer;
using GrapeCity.ActiveReports.Design.ArDesigner.DesignerSurface;
using GrapeCity.ActiveReports.Design.ArDesigner.SmartDialog;
using GrapeCity.ActiveReports.Design.ArDesigner.Views;
using GrapeCity.ActiveReports.SectionReportModel;

namespace GrapeCity.ActiveReports.Design.ArDesigner.Views
{
  internal enum CrossControlViewPart
  {
    None,
    Top,
    Middle,
    Bottom
  }
}
