/*
 * Extends the shared map appearance page for sub-items with one extra row holding a shadow offset
 * editor.
 */
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using GrapeCity.ActiveReports.Design.Resources;
using System;
using System.Windows.Forms;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Map.SmartPanel
{
  internal static class SubitemPages
  {
    public class AppearancePage : MapPages.AppearancePage<SubItemDesigner>
    {
      public AppearancePage(IServiceProvider a)
        : base(a)
      {
      }

      protected override void InitializeControls(Control.ControlCollection a, SubItemDesigner b)
      {
        // The base appearance editors are added first, so the shadow offset row comes after them.
        base.InitializeControls(a, b);
        // The second cell is null, so the row holds only the shadow offset editor.
        TypedValueEditor[,] table = new TypedValueEditor[1, 2]
        {
          {
            this.CreateEditor(MapSmartPanel.ShadowOffsetLabel, (object) b, Styles.ShadowOffset),
            null
          }
        };
        this.AddTable(table);
      }
    }
  }
}
