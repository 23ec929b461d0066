/*
 * Design-time designer for ReportInfo controls. It shadows the control's Style and ClassName
 * properties so that property-grid edits pass through this designer, which then rebuilds its font
 * wrapper from the control's resulting Font. PreFilterProperties swaps in the shadow descriptors,
 * and CreateWizardCore picks the ReportInfo wizard.
 */
using System.ComponentModel;
using System.Collections;
using System.Collections.Generic;
using GrapeCity.ActiveReports.AR.TypeConverters;
using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI;
using GrapeCity.ActiveReports.Design.ArDesigner.ReportDesigner;
using GrapeCity.ActiveReports.Design.ArDesigner.SurfaceItems;
using GrapeCity.ActiveReports.Design.ArDesigner.SmartDialog;
using GrapeCity.ActiveReports.SectionReportModel;

namespace GrapeCity.ActiveReports.Design.ArDesigner.Designers
{
	public sealed class ReportInfoDesigner : ReportControlDesignerWithFont
	{
		protected override bool RequiredFontInternalStyle
		{
			get { return false; }
		}
        
		[DescriptionResource("PropertyStyleDescription")]
		[Category("Appearance")]
		[RefreshProperties(RefreshProperties.Repaint)]
		[NotifyParentProperty(true)]
		[Localizable(true)]
		[DefaultValue("")]
		public string Style
		{
            get { return ((ReportInfo)Control).Style; }
			// Writing Style can change the control's effective font, so the designer's Font is
			// rebuilt from the control after the assignment; reversing the two steps would wrap
			// the old font.
			set
			{
				((ReportInfo)Control).Style = value;
                Font = new FontWrapper(((ReportInfo)Control).Font);
			}
		}

		[DefaultValue("Normal")]
		[TypeConverter(typeof(ReportClassNameConverter))]
		[DescriptionResource("PropertyDescriptionClassName")]
		[Category("Appearance")]
		[Localizable(true)]
		[NotifyParentProperty(true)]
		public string ClassName
		{
			get { return ((ReportInfo)Control).ClassName; }
			// ClassName is handled the same way: assign first, then rewrap the control's Font it
			// now reports.
			set
			{
				((ReportInfo)Control).ClassName = value;
				Font = new FontWrapper(((ReportInfo)Control).Font);
			}
		}

		protected override void PreFilterProperties(IDictionary properties)
		{
			base.PreFilterProperties(properties);
			// When IsCodeDOM is false, the base descriptors are replaced with this designer's own,
			// so grid edits reach the setters above.
			if (!IsCodeDOM)
			{
                PropertyDescriptorCollection all = TypeDescriptor.GetProperties(this);
				properties["Style"] = all["Style"];
				properties["ClassName"] = all["ClassName"];
			}
		}

        internal override IWizardNavigator CreateWizardCore()
        {
            // Falls back to the base wizard when the control is not a ReportInfo.
            if (Control is ReportInfo)
            {
                return ReportInfoWizard.CreateWizard(this);
            }
            else
            {
                return base.CreateWizardCore();
            }
        }
    }
}
