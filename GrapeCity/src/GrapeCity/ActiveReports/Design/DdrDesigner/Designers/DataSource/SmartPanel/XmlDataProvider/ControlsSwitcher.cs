#nullable disable
using System;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI;
using GrapeCity.ActiveReports.Design.Controls;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DataSource.SmartPanel.XmlDataProvider
{
  /// <summary>
  /// Switch controls by key.
  /// </summary>
  /// <typeparam name="TKey">Type of key for getting concrete controls.</typeparam>
  internal class ControlsSwitcher<TKey> : DesignerActionPage
  {
    private LabelEx _stub;

    private readonly Func<TKey, Control[]> _factory;

    public ControlsSwitcher(IServiceProvider serviceProvider, Func<TKey, Control[]> factory)
      : base(serviceProvider, "")
    {
      AutoSize = true;
      _factory = factory;
      AccessibleName = "switcher";
    }

    /// <summary>
    /// Select concrete state for controls.
    /// </summary>
    /// <param name="key">Selection key for control state.</param>
    public void Select(TKey key)
    {
      // Replaces all child controls with the ones the factory returns for the key. Layout is
      // suspended so the swap is laid out only once. The removed controls are not disposed here.
      using (new SuspendLayoutTransaction(this, true))
      {
        Controls.Clear();
        foreach (Control control in _factory(key))
        {
          control.Dock = DockStyle.Top;
          Controls.Add(control);
        }
      }
    }
  }
}
