/*
 * Extends the embedded data editor with an XSLT file-or-URL editor docked at the bottom and bound
 * to the builder property named by xsltFilePropertyName. When the builder implements
 * INotifyPropertyChanged, that editor reloads its value whenever the same property changes.
 */
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using GrapeCity.ActiveReports.Design.Resources;
using System;
using System.Windows.Forms;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DataSource.SmartPanel.XmlAndJsonDataProvider
{
	internal sealed class XmlEmbeddedEditor : EmbeddedEditor
	{
		#region Constructors
		public XmlEmbeddedEditor(IServiceProvider sp, XmlAndJsonConnectionBuilder connectionBuilder, string dataPropertyName, string sourcePropertyName, string xsltFilePropertyName) : base(sp, connectionBuilder, dataPropertyName, sourcePropertyName)
		{
			var editor = CreateEditor(DataSourceSmartPanel.ConnectionEditor_SelectXsltFileOrUrl, connectionBuilder, xsltFilePropertyName);
			editor.Dock = DockStyle.Bottom;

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

			Controls.Add(editor);
		}
		#endregion
	}
}
