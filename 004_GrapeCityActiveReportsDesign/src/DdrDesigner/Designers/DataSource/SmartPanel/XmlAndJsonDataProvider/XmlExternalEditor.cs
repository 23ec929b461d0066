/*
 * Adds a second picker to the external file editor for an XSLT file or URL, docked at the top of
 * the editor. If the connection builder raises property-change notifications, a change to the XSLT
 * property refreshes that picker so it shows the builder's current value.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DataSource.SmartPanel.CustomDataProvider;
using GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.Common;
using GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.EditorUITypes;
using GrapeCity.ActiveReports.Design.Resources;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DataSource.SmartPanel.XmlAndJsonDataProvider
{
  internal sealed class XmlExternalEditor : ExternalEditor
  {
    public XmlExternalEditor(IServiceProvider serviceProvider, XmlAndJsonConnectionBuilder connectionBuilder,
      string filePropertyName, string xsltFilePropertyName) : base(serviceProvider, connectionBuilder, filePropertyName)
    {
      var editor = AddEditor(
        DataSourceSmartPanel.ConnectionEditor_SelectXsltFileOrUrl,
        connectionBuilder, xsltFilePropertyName);
      // Z-order decides where this picker stacks among its top-docked siblings.
      editor.BringToFront();
      editor.Dock = DockStyle.Top;
      // Builders without INotifyPropertyChanged give the picker no refresh when the XSLT value
      // changes elsewhere.
      if (connectionBuilder is INotifyPropertyChanged propertyChanged)
        propertyChanged.PropertyChanged += (sender, args) =>
        {
          if (args.PropertyName == xsltFilePropertyName)
            editor.UpdateValue();
        };
    }
  }
}
