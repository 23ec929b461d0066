/*
 * Shows a file-or-URL editor bound to one property of a JsonConnectionBuilder and mirrors that
 * property's value into CurrentValue.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DataSource.SmartPanel.ConnectionBuilders;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using GrapeCity.ActiveReports.Design.Resources;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DataSource.SmartPanel.XmlAndJsonDataProvider
{
    internal class ExternalEditor : ItemBasePage
    {
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public string CurrentValue { get; private set; }

        /// <summary>
        /// CurrentValue stays null until the builder, if it implements INotifyPropertyChanged,
        /// reports a change to propertyName. The editor then reloads its value, and CurrentValue
        /// takes that value's string form, or null when the value is null.
        /// </summary>
        public ExternalEditor(IServiceProvider serviceProvider, JsonConnectionBuilder currentBuilder, string propertyName) : base(serviceProvider, "")
        {
            AutoSize = true;
            var editor = AddEditor(DataSourceSmartPanel.ConnectionEditor_SelectFileOrUrl, currentBuilder, propertyName);
            editor.Dock = DockStyle.Top;
            if (currentBuilder is INotifyPropertyChanged notifyChanged)
            {
                notifyChanged.PropertyChanged += (s, e) =>
                {
                    if (e.PropertyName == propertyName)
                    {
                        editor.UpdateValue();
                        CurrentValue = editor.Value?.ToString();
                    }
                };
            }
        }
    }
}
