using System;
using System.Collections;
using System.ComponentModel;
using GrapeCity.ActiveReports.AR.TypeConverters;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI;
using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.ActiveReports.Design.ArDesigner.SmartDialog;
using GrapeCity.ActiveReports.SectionReportModel;

namespace GrapeCity.ActiveReports.Design.ArDesigner.Designers
{
	/// <summary>
	/// Provides a designer for <see cref="T:GrapeCity.ActiveReports.SectionReportModel.TextBox"/>, <see cref="T:GrapeCity.ActiveReports.SectionReportModel.CheckBox"/> and <see cref="T:GrapeCity.ActiveReports.SectionReportModel.Label"/> report object.
	/// </summary>
	[CLSCompliant(false)]
	public sealed class TextEditDesignerWithStyle : TextEditDesigner
	{
		/// <summary>
		/// Gets a value indicating that property internal font always need to required.
		/// </summary>
		private bool RequiredFontInternalStyle
		{
			get { return false; }
		}

		/// <summary>
		/// Gets or sets a value that indicates the name of the predefined style to use to style report items.
		/// </summary>
		[LocalizedDescription("PropertyStyleDescription")]
		[Category("Appearance")]
		[RefreshProperties(RefreshProperties.Repaint)]
		[NotifyParentProperty(true)]
		[Localizable(true)]
		[DefaultValue("")]
		public string Style
		{
			get
			{
				if (Control is TextBox textbox)
				{
					return textbox.Style;
				}

				if (Control is Label label)
				{
					return label.Style;
				}

				if (Control is CheckBox checkBox)
				{
					return checkBox.Style;
				}

				// Only text box, label and check box items carry a style, so any other control
				// here is a misuse of this designer.
				throw new InvalidOperationException();
			}
			set
			{
				GrapeCity.ActiveReports.Document.Drawing.Font drawingFont = null;

				if (Control is TextBox textbox)
				{
					textbox.Style = value;
					drawingFont = textbox.Font;
				}
				else if (Control is Label label)
				{
					label.Style = value;
					drawingFont = label.Font;
				}
				else if (Control is CheckBox checkBox)
				{
					checkBox.Style = value;
					drawingFont = checkBox.Font;
				}

				// Re-reads the item's font after the style change and pushes it through the
				// designer's Font property, so the font shown in the grid follows the new style.
				// If the control is none of the three types, the wrapper is built from a null
				// font.
				Font = new FontWrapper(drawingFont);
			}
		}

		/// <summary>
		/// Gets or sets the style class to use to style the report item.
		/// </summary>
		[DefaultValue("Normal")]
		[TypeConverter(typeof(ReportClassNameConverter))]
		[LocalizedDescription("PropertyDescriptionClassName")]
		[Category("Appearance")]
		[Localizable(true)]
		[NotifyParentProperty(true)]
		public string ClassName
		{
			get
			{
				if (Control is TextBox textbox)
				{
					return textbox.ClassName;
				}

				if (Control is Label label)
				{
					return label.ClassName;
				}

				if (Control is CheckBox checkBox)
				{
					return checkBox.ClassName;
				}

				// Same rule as Style: only the three supported item types have a class name.
				throw new InvalidOperationException();
			}
			set
			{
				GrapeCity.ActiveReports.Document.Drawing.Font drawingFont = null;

				if (Control is TextBox textbox)
				{
					textbox.ClassName = value;
					drawingFont = textbox.Font;
				}
				else if (Control is Label label)
				{
					label.ClassName = value;
					drawingFont = label.Font;
				}
				else if (Control is CheckBox checkBox)
				{
					checkBox.ClassName = value;
					drawingFont = checkBox.Font;
				}

				// As with Style, the class change can alter the item's font, so the designer's
				// Font is refreshed from the item afterwards.
				Font = new FontWrapper(drawingFont);
			}
		}

		/// <summary>
		/// Filters the properties.
		/// </summary>
		/// <param name="properties">The properties.</param>
		protected override void PreFilterProperties(IDictionary properties)
		{
			base.PreFilterProperties(properties);
			// Style and ClassName are added to the grid only outside CodeDOM mode. In CodeDOM mode
			// the item's own properties are left as they are.
			if (!IsCodeDOM)
			{
				var propertyDescriptors = TypeDescriptor.GetProperties(this);
				
				// The descriptors come from this designer, so grid edits go through the setters
				// above and the font refresh runs.
				properties["Style"] = propertyDescriptors["Style"];
				properties["ClassName"] = propertyDescriptors["ClassName"];
			}
		}

		internal override IWizardNavigator CreateWizardCore()
		{
			// Label and text box share one wizard. A check box gets its own, and anything else
			// falls back to the base wizard.
			if (Control is Label || Control is TextBox)
			{
				return TextEditWizard.CreateWizard(this);
			}

			if (Control is CheckBox)
			{
				return CheckBoxWizard.CreateWizard(this);
			}

			return base.CreateWizardCore();
		}
	}
}
