/*
 * A designer page whose content is swapped by key. Select clears the current children and fills
 * the page with the controls the factory returns for that key, each docked to the top. AutoSize
 * lets the page grow or shrink to fit each set.
 */
using GrapeCity.ActiveReports.Design.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using GrapeCity.ActiveReports.Design.Resources;
using System;
using System.Windows.Forms;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DataSource.SmartPanel.XmlDataProvider
{
  internal class ControlsSwitcher<TKey> : DesignerActionPage
  {
    private readonly Func<TKey, Control[]> _factory;
    private LabelEx _stub;

    public ControlsSwitcher(IServiceProvider serviceProvider, Func<TKey, Control[]> factory) : base(
      serviceProvider, "")
    {
      AutoSize = true;
      _factory = factory;
      AccessibleName = "switcher";
    }

    public void Select(TKey key)
    {
      // Layout is suspended while the whole set of controls is replaced.
      using var transaction = new SuspendLayoutTransaction(this, true);
      // Clear detaches the old controls without disposing them; the factory decides whether to
      // reuse them or build new ones.
      Controls.Clear();
      foreach (var c in _factory(key))
      {
        c.Dock = DockStyle.Top;
        Controls.Add(c);
      }
    }
  }
}
