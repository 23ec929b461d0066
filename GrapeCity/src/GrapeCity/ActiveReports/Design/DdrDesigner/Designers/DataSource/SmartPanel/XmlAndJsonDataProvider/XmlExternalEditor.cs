/*
 * Adds an XSLT file-or-URL editor to the external data editor and refreshes it when the builder
 * reports a change to the XSLT property.
 */
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using GrapeCity.ActiveReports.Design.Resources;
using System;
using System.Windows.Forms;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DataSource.SmartPanel.XmlAndJsonDataProvider
{
	internal sealed class XmlExternalEditor : ExternalEditor
	{
		#region Constructors
		public XmlExternalEditor(IServiceProvider sp, XmlAndJsonConnectionBuilder connectionBuilder, string dataPropertyName, string xsltFilePropertyName)
			: base(sp, connectionBuilder, dataPropertyName)
		{
			var editor = AddEditor(DataSourceSmartPanel.ConnectionEditor_SelectXsltFileOrUrl, connectionBuilder, xsltFilePropertyName);

			// WinForms docks controls from the back of the z-order to the front, so bringing this
			// editor to the front makes it the last Top-docked control, placed below the data file
			// editor.
			editor.BringToFront();
			editor.Dock = DockStyle.Top;

			if (connectionBuilder is System.ComponentModel.INotifyPropertyChanged notifyConnectionBuilder)
			{
				notifyConnectionBuilder.PropertyChanged += (s, e) =>
				{
					if (e.PropertyName == xsltFilePropertyName)
					{
						editor.UpdateValue();
					}
				};
			}
		}
		#endregion
	}
}
