using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing.Design;
using GrapeCity.ActiveReports.AR.TypeConverters;
using GrapeCity.ActiveReports.Design.DdrDesigner.Editors.ColorEditor;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI;
using GrapeCity.ActiveReports.SectionReportModel;
using GrapeCity.ActiveReports.Design.Win.Internal;

namespace GrapeCity.ActiveReports.Design.ArDesigner.Designers
{
    using DesignerDescriptionAttribute = GrapeCity.ActiveReports.Design.Win.Internal.ResourceDescriptionAttribute;
    using DesignerActionUI = GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI;
    /// <summary>
    /// Provides type descriptor info for the serialization.
    /// </summary>
    [CLSCompliant(false)]
    public sealed class ReportInfoDesigner : ReportControlDesignerWithFont
    {
        /// <summary>
        /// Gets or sets the name of the style.
        /// </summary>
        /// <value>The name of the style.</value>
        [DesignerDescription("PropertyStyleDescription")]
        [Category("Appearance")]
        [Localizable(true) , DefaultValue ("")]
        [RefreshProperties(RefreshProperties.Repaint)]
        [NotifyParentProperty(true)]
        public string Style { get { return ((ReportInfo)Control).Style; } set { ((ReportInfo)Control).Style = value; } }
        /// <summary>
        /// Gets or sets the name of the class.
        /// </summary>
        /// <value>The name of the class.</value>
        [DesignerDescription("PropertyDescriptionClassName")]
        [Category("Appearance")]
        [TypeConverter(typeof(ReportClassNameConverter))]
        [Localizable(true)]
        [NotifyParentProperty(true),DefaultValue("Normal")]
        public string ClassName { get { return ((ReportInfo)Control).ClassName; } set { ((ReportInfo)Control).ClassName = value; } }
        /// <summary>
        /// Adjusts the set of properties the component will expose through a TypeDescriptor.
        /// </summary>
        /// <param name="properties">An IDictionary containing the properties for the class of the component.</param>
        protected override void PreFilterProperties(IDictionary properties)
        {
            // The base call runs first, so Font is already replaced by DesignFont before the
            // editors and converters below are attached.
            base.PreFilterProperties (properties);
            // BackColor uses the editor and converter that allow Transparent, while ForeColor uses
            // the plain colour pair.
            SetUiEditorAndTypeConverter (properties, "BackColor", new ColorTypeEditorWithTransparent (), new ColorWithTransparentTypeConverter ());
            SetUiEditorAndTypeConverter (properties, "ForeColor", new ColorTypeEditor (), new ColorTypeConverter ());
            SetTypeConverter(properties, "FormatString", new ReportFormatStringConverter());
            SetTypeConverter(properties, "SummaryGroup", new SummaryGroupConverter());
            SetTypeConverter(properties, nameof(ClassName), new ReportClassNameConverter());
            SetTypeConverter(properties, "Calendar", new CalendarConverter());
            SetTypeConverter(properties, "Culture", new CultureStringConverter());
            // Outside CodeDOM mode, the Style and ClassName entries are swapped for this
            // designer's forwarding properties, which carry their own attributes. In CodeDOM mode
            // the control's descriptors stay as set above.
            if (!IsCodeDOM)
            {
                var codedomProperties = TypeDescriptor.GetProperties(this);
                properties[nameof(Style)] = codedomProperties[nameof(Style)];
                properties[nameof(ClassName)] = codedomProperties[nameof(ClassName)];
            }
        }

        internal override DesignerActionUI.IWizardNavigator CreateWizardCore()
        {
            // Only ReportInfo controls get this wizard; anything else falls back to the base
            // wizard.
            if (Control is ReportInfo)
                return ArDesigner.SmartDialog.ReportInfoWizard.CreateWizard(this);
            return base.CreateWizardCore();
        }
    }
}
