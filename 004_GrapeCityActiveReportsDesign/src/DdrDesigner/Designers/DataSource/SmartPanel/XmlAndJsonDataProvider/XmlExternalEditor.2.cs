/*
 * Extends the external-source connection editor with a row for choosing an XSLT file or URL, bound
 * to the given property of the connection builder. If the builder sends property-change
 * notifications, the row reloads whenever that property changes.
 */
using System;
using System.ComponentModel;
using System.Drawing.Design;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.DdrDesigner.Globalization;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using GrapeCity.ActiveReports.Design.Resources;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DataSource.SmartPanel.XmlAndJsonDataProvider
{
	internal sealed class XmlExternalEditor : ExternalEditor
	{
		public XmlExternalEditor(
			IServiceProvider serviceProvider,
			XmlAndJsonConnectionBuilder connectionBuilder,
			string connectionStringPropertyName,
			string xsltFilePropertyName)
			: base(serviceProvider, connectionBuilder, connectionStringPropertyName)
		{

			var xsltFileEditor = AddEditor(DataSourceSmartPanel.ConnectionEditor_SelectXsltFileOrUrl, connectionBuilder, xsltFilePropertyName);
			// A top-docked control's place in the z-order sets where it sits among the other
			// top-docked rows, so this moves the XSLT row to the front.
			xsltFileEditor.BringToFront();
			xsltFileEditor.Dock = DockStyle.Top;

			if (connectionBuilder is INotifyPropertyChanged notify)
			{
				notify.PropertyChanged += (sender, args) =>
				{
					if (args.PropertyName == xsltFilePropertyName)
					{
						xsltFileEditor.UpdateValue();
					}
				};
			}
		}
	}
}
