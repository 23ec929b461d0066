using System.Collections;
using GrapeCity.ActiveReports.AR.TypeConverters;
using GrapeCity.ActiveReports.Design.ArDesigner.SmartDialog;
using GrapeCity.ActiveReports.Design.DdrDesigner;
using GrapeCity.ActiveReports.Design.DdrDesigner.Editors.ColorEditor;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI;
using System.ComponentModel;

namespace GrapeCity.ActiveReports.Design.ArDesigner.Designers
{
    /// <summary>
    /// Designer for check boxes. It adds colour and padding editors and its own smart-dialog
    /// wizard.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    [System.CLSCompliant(false)]
    public sealed class ReportCheckBoxDesigner : TextEditDesigner
    {
        /// <summary>
        /// Alows the designer to filter the properties of the component being designed.
        /// </summary>
        /// <param name="properties">The <see cref="IDictionary"/> object containing the properties.</param>
        protected override void PreFilterProperties(IDictionary properties)
        {
            base.PreFilterProperties(properties);

            // BackColor allows Transparent, but ForeColor uses the plain colour editor.
            SetUiEditorAndTypeConverter(properties, "BackColor", new ColorTypeEditorWithTransparent(), new ColorWithTransparentTypeConverter());
            SetUiEditorAndTypeConverter(properties, "ForeColor", new ColorTypeEditor(), new ColorTypeConverter());

            SetTypeConverter(properties, "ClassName", new ReportClassNameConverter());
            SetTypeConverter(properties, "Padding", new PaddingEx.PaddingExConverter());
        }

        /// <summary>
        /// Creates an UI wizard for ReportCheckBox class.
        /// </summary>
        /// <returns>The resulting IWizardNavigator.</returns>
        internal override IWizardNavigator CreateWizardCore()
        {
            return CheckBoxWizard.CreateWizard(this);
        }
    }
}
