/*
 * Design-time support for the section-report ReportInfo control. Its Style and ClassName
 * properties write straight through to the control, then re-wrap the control's resulting Font so
 * the font handling inherited from the base designer shows the current value. PreFilterProperties
 * swaps these designer-level descriptors into the property list outside CodeDOM mode.
 * CreateWizardCore offers a ReportInfo-specific wizard when the component really is a ReportInfo.
 */
using System.Drawing;
using System.Drawing.Design;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using GrapeCity.ActiveReports.AR.TypeConverters;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Collections.Generic;
using System.Collections;
using System.Drawing.Imaging;
using System.CodeDom;
using GrapeCity.ActiveReports.Design.ArDesigner.SmartDialog;
using GrapeCity.ActiveReports.Design.Win.Internal;

namespace GrapeCity.ActiveReports.Design.ArDesigner.Designers
{
	public sealed class ReportInfoDesigner : ReportControlDesignerWithFont
	{
		protected override bool RequiredFontInternalStyle
		{
			get
			{
				return false;
			}
		}

		[
		LocalizedDescriptionAttribute2("PropertyStyleDescription"),
		Category("Appearance"),
		RefreshProperties(RefreshProperties.Repaint),
		NotifyParentProperty(true),
		Localizable(true)
		]
		public string Style
		{
			get
			{
				return ((GrapeCity.ActiveReports.SectionReportModel.ReportInfo)Control).Style;
			}
			set
			{
				((GrapeCity.ActiveReports.SectionReportModel.ReportInfo)Control).Style = value;
				// Font is read back only after Style is assigned, because the new style can change
				// the control's font; without re-wrapping it, the designer's Font property would
				// keep showing the font from before the change.
				Font = new ReportControlDesignerWithFont.FontWrapper(((GrapeCity.ActiveReports.SectionReportModel.ReportInfo)Control).Font);
			}
		}

		[
		DefaultValue("Normal"),
		TypeConverter(typeof(ReportClassNameConverter)),
		LocalizedDescriptionAttribute2("PropertyDescriptionClassName"),
		Category("Appearance"),
		Localizable(true),
		NotifyParentProperty(true),
		]
		public string ClassName
		{
			get
			{
				return ((GrapeCity.ActiveReports.SectionReportModel.ReportInfo)Control).ClassName;
			}
			set
			{
				((GrapeCity.ActiveReports.SectionReportModel.ReportInfo)Control).ClassName = value;
				// Same step as in Style: the class name can bring a different font, so Font is
				// rebuilt from the control after the assignment.
				Font = new ReportControlDesignerWithFont.FontWrapper(((GrapeCity.ActiveReports.SectionReportModel.ReportInfo)Control).Font);
			}
		}

		protected override void PreFilterProperties(System.Collections.IDictionary properties)
		{
			base.PreFilterProperties(properties);
			// Outside CodeDOM mode, the entries named Style and ClassName are replaced by this
			// designer's own descriptors, taken via TypeDescriptor.GetProperties(this). Grid edits
			// then run through the setters above, so the Font refresh happens on every change.
			if (!IsCodeDOM)
			{
				PropertyDescriptorCollection originalProperties = TypeDescriptor.GetProperties(this);
				properties["Style"] = originalProperties["Style"];
				properties["ClassName"] = originalProperties["ClassName"];
			}
		}

		internal override GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.IWizardNavigator CreateWizardCore()
		{
			// Any other component type falls back to the base class wizard.
			if (Control is GrapeCity.ActiveReports.SectionReportModel.ReportInfo)
				return ReportInfoWizard.CreateWizard(this);
			return base.CreateWizardCore();
		}
	}
}
