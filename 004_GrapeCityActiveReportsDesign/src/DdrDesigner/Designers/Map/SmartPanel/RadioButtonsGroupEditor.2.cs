/*
 * Edits one property through a group of radio buttons, each holding its option value in Tag.
 * Checking a button writes that value to the owner through the property. A button starts checked
 * when its value equals the property's current value.
 */
using GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using System;
using System.Windows.Forms;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Map.SmartPanel
{
    internal partial class RadioButtonsGroupEditor : DesignerActionContainer
    {
        public RadioButtonsGroupEditor(IServiceProvider serviceProvider, object propertyOwner, ShadowProperty property)
            : base(serviceProvider)
        {
            _propertyOwner = propertyOwner;
            _property = property;
        }

        public void AddOption(string text, object value)
        {
            var radioButton = new RadioButtonEx(ServiceProvider) { Text = text, Tag = value };
            Controls.Add(radioButton);
            radioButton.CheckedChanged += (sender, e) =>
            {
                var radio = (RadioButtonEx)sender;
                // Unchecking the previously selected button also raises CheckedChanged, so this
                // guard ensures only the newly checked button writes its value.
                if (!radio.Checked)
                    return;

                _property.SetValue(_propertyOwner, radio.Tag);
            };

            // The handler is attached before this line, so an initial match writes the current
            // value back through SetValue. The static object.Equals treats two null values as
            // equal.
            radioButton.Checked = Equals(radioButton.Tag, _property.GetValue(_propertyOwner));
        }
    }
}
