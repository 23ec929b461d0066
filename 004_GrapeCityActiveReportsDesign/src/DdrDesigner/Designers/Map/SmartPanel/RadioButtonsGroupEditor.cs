/*
 * A container of radio buttons that together edit one shadow property on an owner object, where
 * each button's Tag holds the value that button writes.
 */
using System;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Common.Map;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Common.SmartPanel;
using GrapeCity.ActiveReports.Design.Extensions;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Map.SmartPanel
{
	internal class RadioButtonsGroupEditor : DesignerActionContainer
	{
		private readonly object _propertyOwner;
		private readonly ShadowProperty _property;

		public RadioButtonsGroupEditor(IServiceProvider serviceProvider, object propertyOwner, ShadowProperty property)
			: base(serviceProvider)
		{
			_propertyOwner = propertyOwner;
			_property = property;
		}

		public void AddOption(string text, object value)
		{
			var radio = new RadioButtonEx(ServiceProvider) { Text = text, Tag = value };
			Controls.Add(radio);
			// Only the button becoming checked writes its Tag; the sibling becoming unchecked is
			// ignored, so one selection causes one write.
			radio.CheckedChanged += (sender, args) =>
			{
				var selfRadio = (RadioButtonEx)sender;
				if (!selfRadio.Checked)
				{
					return;
				}

				_property.SetValue(_propertyOwner, selfRadio.Tag);
			};
			// Static Equals lets a null Tag match a null property value; because the handler is
			// already attached, a match raises CheckedChanged and writes the equal value back.
			radio.Checked = Equals(radio.Tag, _property.GetValue(_propertyOwner));
		}
	}
}
