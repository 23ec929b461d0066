/*
 * Adds an editor for the XSLT file to the embedded data editor and docks it at the bottom. That
 * editor refreshes its value when the builder reports a change to the XSLT property.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using DesignResources = GrapeCity.ActiveReports.Design.Resources;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DataSource.SmartPanel.XmlAndJsonDataProvider
{
    internal sealed class XmlEmbeddedEditor : EmbeddedEditor
    {
        public XmlEmbeddedEditor(IServiceProvider serviceProvider, XmlAndJsonConnectionBuilder connectionBuilder, string xmlDataPropertyName,
            string xmlFilePropertyName, string xsltFilePropertyName) : base(serviceProvider, connectionBuilder, xmlDataPropertyName, xmlFilePropertyName)
        {
            var xsltEditor = CreateEditor(DesignResources.DataSourceSmartPanel.ConnectionEditor_SelectXsltFileOrUrl, connectionBuilder, xsltFilePropertyName);
            xsltEditor.Dock = DockStyle.Bottom;

            // If the builder does not implement INotifyPropertyChanged, no handler is attached.
            // The XSLT editor then shows only the value it read when it was created.
            if (connectionBuilder is INotifyPropertyChanged builder)
                builder.PropertyChanged += (o, args) =>
                {
                    if (args.PropertyName == xsltFilePropertyName)
                        xsltEditor.UpdateValue();
                };

            Controls.Add(xsltEditor);
        }
    }
}
