/*
 * Builds a page holding one editor for a named property of a JSON connection builder. When the
 * builder raises change notifications, the page refreshes that editor and copies its value into
 * CurrentValue as text.
 */
using System;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DataSource.SmartPanel.ConnectionBuilders;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using GrapeCity.ActiveReports.Design.Resources;
using System.Windows.Forms;
using System.ComponentModel;
using GrapeCity.ActiveReports.Design.Serialization.Serializers;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DataSource.SmartPanel.XmlAndJsonDataProvider
{
	internal class ExternalEditor : ItemBasePage
	{
		public ExternalEditor(IServiceProvider serviceProvider, JsonConnectionBuilder viewModel, string propertyName) : base(serviceProvider, string.Empty)
        {
            AutoSize = true;
            var editor = AddEditor(DataSourceSmartPanel.ConnectionEditor_SelectFileOrUrl, viewModel, propertyName);
            editor.Dock = DockStyle.Top;
            // A builder that does not implement INotifyPropertyChanged gets no subscription, so
            // its later changes never reach this page.
            if (viewModel is INotifyPropertyChanged propertyChanged)
            {
                void ViewModelOnPropertyChanged(object sender, PropertyChangedEventArgs e)
                {
                    // Notifications for other properties are ignored. A null editor value makes
                    // CurrentValue null instead of throwing.
                    if (e.PropertyName == propertyName)
                    {
                        editor.UpdateValue();
                        CurrentValue = editor.Value?.ToString();
                    }
                }

                propertyChanged.PropertyChanged += ViewModelOnPropertyChanged;
            }
        }
    }
}
