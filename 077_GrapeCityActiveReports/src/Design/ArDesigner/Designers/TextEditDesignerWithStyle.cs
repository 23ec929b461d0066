/*
 * Designer for report TextBox, Label and CheckBox controls that shows their Style and ClassName in
 * the property grid and picks a wizard by control type. Both properties dispatch on the concrete
 * type of Control. Each setter writes the control and then reassigns Font from the control's font
 * as it stands after the change. PreFilterProperties places these designer-level descriptors in
 * the grid, and CreateWizardCore chooses a text-edit or check-box wizard.
 */
using System.Collections;
using System.ComponentModel;
using GrapeCity.ActiveReports.AR.TypeConverters;
using GrapeCity.ActiveReports.Design.ArDesigner.SmartDialog;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI;
using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.ActiveReports.Document.Drawing;
using GrapeCity.ActiveReports.SectionReportModel;
using Font = GrapeCity.ActiveReports.Document.Drawing.Font;

namespace GrapeCity.ActiveReports.Design.ArDesigner.Designers
{
	/// <summary>
	/// TextEdit Designer with support style for TextBox, Label, and CheckBox.
	/// </summary>
	public sealed class TextEditDesignerWithStyle : TextEditDesigner
	{
		/// <summary>
		/// Don't set internal styles for TextBox and Label
		/// </summary>
		protected override bool RequiredFontInternalStyle => false;

		/// <summary>
		/// Style name.
		/// </summary>
		[DescriptionResource("PropertyStyleDescription"),
		Category("Appearance"),
		RefreshProperties(RefreshProperties.Repaint),
		NotifyParentProperty(true),
		Localizable(true), DefaultValue("")]
		public string Style
		{
			get
			{
				// The getter handles only the three supported control types; any other control
				// throws InvalidOperationException.
				switch (Control)
				{
					case TextBox tbox:
						return tbox.Style;
					case Label lbl:
						return lbl.Style;
					case CheckBox chbox:
						return chbox.Style;
					default: throw new System.InvalidOperationException();
				}
			}
			set
			{
				// For a control outside the three cases the style is not stored, font stays null,
				// and the wrapper is built over null.
				Font font = null;
				switch (Control)
				{
					case TextBox tbox:
						tbox.Style = value;
						font = tbox.Font;
						break;
					case Label lbl:
						lbl.Style = value;
						font = lbl.Font;
						break;
					case CheckBox chbox:
						chbox.Style = value;
						font = chbox.Font;
						break;
				}
				// The designer's Font is reassigned after the style change, so it wraps the
				// control's font as it now stands.
				Font = new ReportControlDesignerWithFont.FontWrapper(font);
			}
		}

		/// <summary>
		/// CLass name.
		/// </summary>
		[DefaultValue("Normal"),
		TypeConverter(typeof(ReportClassNameConverter)),
		DescriptionResource("PropertyDescriptionClassName"),
		Category("Appearance"),
		Localizable(true), NotifyParentProperty(true)]
		public string ClassName
		{
			get
			{
				switch (Control)
				{
					case TextBox tbox:
						return tbox.ClassName;
					case Label lbl:
						return lbl.ClassName;
					case CheckBox chbox:
						return chbox.ClassName;
					default: throw new System.InvalidOperationException();
				}
			}
			set
			{
				Font font = null;
				switch (Control)
				{
					case TextBox tbox:
						tbox.ClassName = value;
						font = tbox.Font;
						break;
					case Label lbl:
						lbl.ClassName = value;
						font = lbl.Font;
						break;
					case CheckBox chbox:
						chbox.ClassName = value;
						font = chbox.Font;
						break;
				}
				// Refreshes Font in the same way as the Style setter, using the font read after
				// the class name is set.
				Font = new ReportControlDesignerWithFont.FontWrapper(font);
			}
		}

		/// <summary>
		/// Filters the properties for design view. Used to avoid two items with the same name Style.
		/// </summary>
		/// <param name="properties"></param>
		protected override void PreFilterProperties(IDictionary properties)
		{
			base.PreFilterProperties(properties);
			// Outside CodeDOM serialization, the base entries named Style and ClassName are
			// replaced by this designer's descriptors, so grid edits go through the type switches
			// above.
			if (!IsCodeDOM)
			{
				var props = TypeDescriptor.GetProperties(this);
				properties["Style"] = props["Style"];
				properties["ClassName"] = props["ClassName"];
			}
		}

		/// <summary>
		/// Creates the wizard for current TextEdit.
		/// </summary>
		/// <returns>The base wizard for other control.</returns>
		internal override IWizardNavigator CreateWizardCore()
		{
			// Label and TextBox share the text-edit wizard, and CheckBox gets its own; any other
			// control falls back to the base wizard.
			if (Control is Label || Control is TextBox)
				return TextEditWizard.CreateWizard(this);

			if (Control is CheckBox)
				return CheckBoxWizard.CreateWizard(this);

			return base.CreateWizardCore();
		}
	}
}
