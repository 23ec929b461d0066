/*
 * Designer for report-info controls that builds on ReportControlDesignerWithFont's DesignFont
 * handling. It exposes Style and ClassName as designer properties that read and write the
 * underlying SectionReportModel.ReportInfo. PreFilterProperties assigns color editors and type
 * converters, and outside CodeDOM mode it swaps in this designer's own Style and ClassName
 * descriptors.
 */
using GrapeCity.ActiveReports.AR.TypeConverters;
using GrapeCity.ActiveReports.Design.ArDesigner.SmartDialog;
using GrapeCity.ActiveReports.Design.DdrDesigner.Editors.ColorEditor;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI;
using GrapeCity.ActiveReports.Design.Win.Internal;

using System;
using System.Collections;
using System.ComponentModel;

namespace GrapeCity.ActiveReports.Design.ArDesigner.Designers
{
    /// <summary>
    /// Represents a report information designer.
    /// </summary>
    [CLSCompliant(false)]
    public sealed class ReportInfoDesigner : ReportControlDesignerWithFont
    {
        [ResourceDescription("PropertyStyleDescription")]
        [Category("Appearance")]
        [RefreshProperties(RefreshProperties.Repaint)]
        [NotifyParentProperty(true)]
        [DefaultValue("")]
        [Localizable(true)]
        public string Style
        {
            // Control must be a SectionReportModel.ReportInfo here, otherwise the cast throws
            // InvalidCastException.
            get => ((SectionReportModel.ReportInfo)Control).Style;
            set => ((SectionReportModel.ReportInfo)Control).Style = value;
        }

        /// <summary>
        /// DefaultValue "Normal" lets the property grid mark other class names as changed and reset
        /// them to Normal.
        /// </summary>
        [Category(nameof(CategoryAttribute.Appearance))]
        [NotifyParentProperty(true)]
        [ResourceDescription("PropertyDescriptionClassName")]
        [TypeConverter(typeof(ReportClassNameConverter))]
        [DefaultValue("Normal")]
        [Localizable(true)]
        public string ClassName
        {
            get => ((SectionReportModel.ReportInfo)Control).ClassName;
            set => ((SectionReportModel.ReportInfo)Control).ClassName = value;
        }

        protected override void PreFilterProperties(IDictionary properties)
        {
            // The base call runs first, so the Font to DesignFont swap is already in the
            // dictionary before these entries are adjusted.
            base.PreFilterProperties(properties);

            #region Visual mode editors/converters

            SetUiEditorAndTypeConverter(properties, "BackColor", new ColorTypeEditorWithTransparent(),
                new ColorWithTransparentTypeConverter());

            SetUiEditorAndTypeConverter(properties, "ForeColor", new ColorTypeEditor(), new ColorTypeConverter());

            SetTypeConverter(properties, "FormatString", new ReportFormatStringConverter());
            SetTypeConverter(properties, "SummaryGroup", new SummaryGroupConverter());

            // Outside CodeDOM mode this entry is replaced below, but the replacement property
            // declares the same ReportClassNameConverter.
            SetTypeConverter(properties, "ClassName", new ReportClassNameConverter());
            SetTypeConverter(properties, "Calendar", new CalendarConverter());
            SetTypeConverter(properties, "Culture", new CultureStringConverter());
            #endregion

            #region Code mode properties processing
            // IsCodeDOM is set in Initialize: it is true only when the host offers an
            // ICodeDomPackageService that is not also an IPackageService.
            if (!IsCodeDOM)
            {
                // These descriptors come from the designer instance, so the grid edits Style and
                // ClassName through the casting properties above.
                var codeProps = System.ComponentModel.TypeDescriptor.GetProperties(this);
                properties["Style"] = codeProps["Style"];
                properties["ClassName"] = codeProps["ClassName"];
            }
            #endregion
        }

        /// <summary>
        /// The type test guards ReportInfoWizard, and any other control falls back to the base
        /// wizard.
        /// </summary>
        internal override IWizardNavigator CreateWizardCore() => Control is SectionReportModel.ReportInfo ? ReportInfoWizard.CreateWizard(this) : base.CreateWizardCore();
    }
}
