/*
 * Lays out one file-or-URL editor bound to the named builder property. When the builder raises
 * PropertyChanged for that same property, it refreshes the editor and stores the editor's value as
 * text in CurrentValue.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.ControlLayouts;
using GrapeCity.ActiveReports.Design.Resources;
using static GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DataSource.SmartPanel.XmlAndJsonDataProvider.XmlAndJsonConnectionBuilder;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DataSource.SmartPanel.XmlAndJsonDataProvider
{
	internal partial class ExternalEditor : ItemBasePage
	{
		public ExternalEditor(IServiceProvider serviceProvider, XmlAndJsonConnectionBuilder connectionBuilder, string propertyName) 
			: base(serviceProvider, "")
		{
			AutoSize = true;
			var editor = AddEditor(DataSourceSmartPanel.ConnectionEditor_SelectFileOrUrl, connectionBuilder, propertyName);
			editor.Dock = DockStyle.Fill;
			// For a builder without change notification, the editor is still shown but
			// CurrentValue is never set here.
			var notifier = connectionBuilder as INotifyPropertyChanged;
			if (notifier != null)
			{
				notifier.PropertyChanged += (s, e) =>
				{
					if (e.PropertyName == propertyName)
					{
						editor.UpdateValue();
						// Null when the editor has no value; ConnectionEditor reads this through
						// GetJsonFileFieldValue.
						CurrentValue = editor.Value?.ToString();
					}
				};
			}
		}
	}
}
