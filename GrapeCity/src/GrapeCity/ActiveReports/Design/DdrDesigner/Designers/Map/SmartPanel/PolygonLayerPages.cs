/*
 * Builds the general smart-panel page for a map polygon template. It adds editors for show-label,
 * label text and label placement in the order added. Two-column rows hold the label offsets and
 * the center-point offsets, and a scale factor editor comes last. Every editor is bound directly
 * to the template designer, with no change tracking.
 */
using GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using GrapeCity.ActiveReports.Design.Resources;
using System;
using System.Windows.Forms;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Map.SmartPanel
{
  internal static class PolygonLayerPages
  {
    public class GeneralPage : ItemBasePage<PolygonTemplateDesigner>
    {
      public GeneralPage(IServiceProvider a)
        : base(a, "General_Panel")
      {
      }

      protected override void InitializeControls(
        Control.ControlCollection a,
        PolygonTemplateDesigner b)
      {
        // Editors go straight into the collection passed in, not through AddEditor, so their order
        // here is the order on the page.
        a.Add((Control) this.CreateEditor(MapSmartPanel.ShowLabel, (object) b, b.ShowLabelProperty.Name));
        a.Add((Control) this.CreateEditor(MapSmartPanel.LabelTextLabel, (object) b, b.LabelProperty.Name));
        a.Add((Control) this.CreateEditor(MapSmartPanel.LabelPlacementLabel, (object) b, b.LabelPlacementProperty.Name));
        // X and Y label offsets sit side by side in one row.
        a.Add((Control) TableLayoutContainer.Create(this.ServiceProvider, new TypedValueEditor[1, 2]
        {
          {
            this.CreateEditor(MapSmartPanel.OffsetX, (object) b, b.OffsetXProperty.Name),
            this.CreateEditor(MapSmartPanel.OffsetY, (object) b, b.OffsetYProperty.Name)
          }
        }));
        // The center-point offsets get their own paired row, separate from the label offsets.
        a.Add((Control) TableLayoutContainer.Create(this.ServiceProvider, new TypedValueEditor[1, 2]
        {
          {
            this.CreateEditor(MapSmartPanel.CenterPointOffsetX, (object) b, b.CenterPointOffsetXProperty.Name),
            this.CreateEditor(MapSmartPanel.CenterPointOffsetY, (object) b, b.CenterPointOffsetYProperty.Name)
          }
        }));
        a.Add((Control) this.CreateEditor(MapSmartPanel.ScaleFactor, (object) b, b.ScaleFactorProperty.Name));
      }
    }
  }
}
