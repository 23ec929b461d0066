/*
 * Shows one file-or-URL editor bound to the builder property named by propertyName. When the
 * builder implements INotifyPropertyChanged, the editor is refreshed on changes to that same
 * property.
 */
using GrapeCity.ActiveReports.Core.Rendering.Tools;
using GrapeCity.ActiveReports.Design.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.Design.Resources;
using System;
using System.Windows.Forms;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DataSource.SmartPanel.XmlAndJsonDataProvider
{
	internal class ExternalEditor : ItemBasePage
	{
		#region Constructors
		public ExternalEditor(IServiceProvider sp, XmlAndJsonConnectionBuilder connectionBuilder, string propertyName)
			: base(sp, string.Empty)
		{
			AutoSize = true;

			var editor = AddEditor(DataSourceSmartPanel.ConnectionEditor_SelectFileOrUrl, connectionBuilder, propertyName);
			editor.Dock = DockStyle.Top;

			if (connectionBuilder is System.ComponentModel.INotifyPropertyChanged notifyConnectionBuilder)
			{
				notifyConnectionBuilder.PropertyChanged += (s, e) =>
				{
					if (e.PropertyName == propertyName)
					{
						editor.UpdateValue();
						CurrentValue = editor.Value?.ToString();
					}
				};
			}
		}

		/// <summary>
		/// Holds the editor's value as text after the last matching PropertyChanged; it stays null
		/// until one arrives, or for good if the builder raises no such events.
		/// </summary>
		public string CurrentValue { get; private set; }
		#endregion
	}
}
