/*
 * Designer for report labels built on TextEditDesigner. It gives BackColor a transparent-capable
 * color editor and ForeColor a plain one, and it sets converters for ClassName and Padding. Its
 * wizard is the text-edit wizard.
 */
using System;
using System.Collections;
using System.ComponentModel;

using GrapeCity.ActiveReports.Design.ArDesigner.SmartDialog;
using GrapeCity.ActiveReports.Design.DdrDesigner.Editors.ColorEditor;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI;
using GrapeCity.ActiveReports.AR.TypeConverters;

namespace GrapeCity.ActiveReports.Design.ArDesigner.Designers
{
    /// <summary>
    /// Represents a report label designer.
    /// </summary>
    [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
    [CLSCompliant(false)]
    public sealed class ReportLabelDesigner : TextEditDesigner
    {
        protected override void PreFilterProperties(IDictionary properties)
        {
            base.PreFilterProperties(properties);

            #region Visual mode editors/converters
            SetUiEditorAndTypeConverter(properties, "BackColor", new ColorTypeEditorWithTransparent(),
                new ColorWithTransparentTypeConverter());

            SetUiEditorAndTypeConverter(properties, "ForeColor", new ColorTypeEditor(), new ColorTypeConverter());

            SetTypeConverter(properties, "ClassName", new ReportClassNameConverter());
            // Padding is converted by the converter nested in PaddingEx.
            SetTypeConverter(properties, "Padding", new PaddingEx.PaddingExConverter());
            #endregion
        }

        /// <summary>
        /// Unlike the report-info designer, no type check is made here, so every label opens
        /// TextEditWizard.
        /// </summary>
        internal override IWizardNavigator CreateWizardCore() => TextEditWizard.CreateWizard(this);
    }
}
