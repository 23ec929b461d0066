/*
 * Adds a tooltip to the embedded data editor that explains why its data text box is disabled. Each
 * mouse move over the panel checks whether the pointer is on _tbData. If that box is disabled, the
 * message is shown once, and _tooltipIsShown stops later moves from showing it again. Leaving the
 * panel hides the tooltip and clears the flag, and Dispose unhooks both handlers.
 */
using GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI.Controls;
using GrapeCity.ActiveReports.Design.Resources;
using System;
using System.Windows.Forms;
using ComponentResourceManager = System.ComponentModel.ComponentResourceManager;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DataSource.SmartPanel.XmlAndJsonDataProvider
{
  internal class JsonSchemaEmbeddedEditor : EmbeddedEditor
  {
    private readonly ToolTip _tooltip;
    /// <summary>
    /// True from the first Show until the next MouseLeave, so repeated mouse moves don't call Show
    /// again.
    /// </summary>
    private bool _tooltipIsShown;

    public JsonSchemaEmbeddedEditor(IServiceProvider serviceProvider, XmlAndJsonConnectionBuilder connectionBuilder,
      string dataPropertyName, string filePropertyName) : base(serviceProvider, connectionBuilder, dataPropertyName,
      filePropertyName)
    {
      _tooltip = new ToolTip();

      MouseMove += OnEmbeddedEditorMouseMove;
      MouseLeave += OnEmbeddedEditorMouseLeave;
    }

    private void OnEmbeddedEditorMouseMove(object sender, MouseEventArgs e)
    {
      var childAtPoint = GetChildAtPoint(e.Location);
      var textBoxEx = _tbData;
      // Only the data text box triggers the tooltip; other children and empty panel areas are
      // ignored.
      if (!ReferenceEquals(childAtPoint, textBoxEx))
        return;
      if (!_tbData.Enabled)
      {
        if (_tooltipIsShown)
          return;
        // The offsets 50, 100 are relative to _tbData's top-left corner.
        _tooltip.Show(DataSourceSmartPanel.ConnectionString_EditDisabledMessage, _tbData, 50, 100);
        _tooltipIsShown = true;
      }
    }

    private void OnEmbeddedEditorMouseLeave(object sender, EventArgs e)
    {
      _tooltip.Hide(_tbData);
      _tooltipIsShown = false;
    }

    protected override void Dispose(bool disposing)
    {
      MouseMove -= OnEmbeddedEditorMouseMove;
      MouseLeave -= OnEmbeddedEditorMouseLeave;

      base.Dispose(disposing);
    }
  }
}
