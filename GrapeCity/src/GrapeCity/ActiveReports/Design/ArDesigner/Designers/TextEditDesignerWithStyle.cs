/*
 * Designer for TextBox, Label and CheckBox report controls that adds Style and ClassName to the
 * property grid. Each property switches on the control's concrete type. After a value is set, the
 * setter reads the control's resulting font and pushes it into the designer's Font through a
 * FontWrapper. The smart-tag wizard is also chosen by control type.
 */
using GrapeCity.ActiveReports.Document.Drawing;
using GrapeCity.ActiveReports.SectionReportModel;
using System;
using System.Collections;
using System.ComponentModel;

namespace GrapeCity.ActiveReports.Design.ArDesigner.Designers
{
	public sealed class TextEditDesignerWithStyle : TextEditDesigner
	{
		protected override bool RequiredFontInternalStyle => false;

		[GrapeCity.ActiveReports.Design.Win.Internal.LocalizedDescriptionAttribute2("PropertyStyleDescription")]
		[Category("Appearance")]
		[RefreshProperties(RefreshProperties.Repaint)]
		[NotifyParentProperty(true)]
		[Localizable(true)]
		public string Style
		{
			get
			{
				// Any other control type makes the getter throw InvalidOperationException.
				switch (Control)
				{
					case TextBox textbox: return textbox.Style;
					case Label textbox: return textbox.Style;
					case CheckBox textbox: return textbox.Style;
					default: throw new InvalidOperationException();
				}
			}
			set
			{
				// If the control is none of the three types, nothing is assigned and font stays
				// null before it is wrapped.
				Font font = null;
				switch (Control)
				{
					case TextBox textbox: 
						textbox.Style = value; 
						font = textbox.Font;
						break;
					case Label textbox:
						textbox.Style = value;
						font = textbox.Font;
						break;
					case CheckBox textbox:
						textbox.Style = value;
						font = textbox.Font;
						break;
				}
				// The font is re-read after the assignment so that the designer's Font shows
				// whatever font the control has under the new style.
				Font = new ReportControlDesignerWithFont.FontWrapper(font);
			}
		}

		[DefaultValue("Normal")]
		[TypeConverter(typeof(AR.TypeConverters.ReportClassNameConverter))]
		[GrapeCity.ActiveReports.Design.Win.Internal.LocalizedDescriptionAttribute2("PropertyDescriptionClassName")]
		[Category("Appearance")]
		[Localizable(true)]
		[NotifyParentProperty(true)]
		public string ClassName
		{
			get
			{
				switch (Control)
				{
					case TextBox textbox: return textbox.ClassName;
					case Label textbox: return textbox.ClassName;
					case CheckBox textbox: return textbox.ClassName;
					default: throw new InvalidOperationException();
				}
			}
			set
			{
				Font font = null;
				switch (Control)
				{
					case TextBox textbox:
						textbox.ClassName = value;
						font = textbox.Font;
						break;
					case Label textbox:
						textbox.ClassName = value;
						font = textbox.Font;
						break;
					case CheckBox textbox:
						textbox.ClassName = value;
						font = textbox.Font;
						break;
				}
				// As with Style, the font is re-read so that Font matches the control after the
				// class name changes.
				Font = new ReportControlDesignerWithFont.FontWrapper(font);
			}
		}

		protected override void PreFilterProperties(IDictionary properties)
		{
			base.PreFilterProperties(properties);
			// Style and ClassName are added only when IsCodeDOM is false. Their descriptors come
			// from this designer, so edits in the grid run the setters above.
			if (!IsCodeDOM)
			{
				PropertyDescriptorCollection col = TypeDescriptor.GetProperties(this);
				properties["Style"] = col["Style"];
				properties["ClassName"] = col["ClassName"];
			}
		}

		internal override DdrDesigner.Services.UI.DesignerActionUI.IWizardNavigator CreateWizardCore()
		{
			// Label and TextBox share the text wizard, CheckBox has its own wizard, and every
			// other control uses the base wizard.
			if (Control is Label || Control is TextBox)
				return SmartDialog.TextEditWizard.CreateWizard(this);
			if (Control is CheckBox)
				return SmartDialog.CheckBoxWizard.CreateWizard(this);
			return base.CreateWizardCore();
		}
	}
}
