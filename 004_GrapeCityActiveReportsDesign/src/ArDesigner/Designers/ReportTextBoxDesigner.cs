/*
 * Sets up the designer for text boxes that show text on a report. After the base text-edit
 * filtering, it attaches color editors and an output-format editor. It also sets converters for
 * padding, summary grouping, data field and class names, calendar, and the two culture settings.
 * The last two share one culture-string converter type. Its smart-dialog wizard is the general
 * text-edit wizard, not one specific to text boxes.
 */
using System;
using System.Collections;
using GrapeCity.ActiveReports.Design.ArDesigner.TypeEditors;
using System.Diagnostics.CodeAnalysis;
using System.Collections.Generic;
using System.ComponentModel.Design;
using System.ComponentModel;
using System.Windows.Forms;

using GrapeCity.ActiveReports.Design.DdrDesigner;

using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI;
using GrapeCity.ActiveReports.AR.TypeConverters;

namespace GrapeCity.ActiveReports.Design.ArDesigner.Designers
{
    /// <summary>
    /// Класс дизайнер для TextBox.
    /// Позволяет отображать текст на отчете.
    /// </summary>
    [EditorBrowsable( EditorBrowsableState.Never )]
    [CLSCompliant( false )]
    public sealed class ReportTextBoxDesigner : TextEditDesigner
    {
        protected override void PreFilterProperties( IDictionary properties )
        {
            base.PreFilterProperties( properties );
            // BackColor can be transparent, while ForeColor uses the plain color editor and
            // converter.
            SetUiEditorAndTypeConverter( properties, "BackColor", new DdrDesigner.Editors.ColorEditor.ColorTypeEditorWithTransparent(), new GrapeCity.ActiveReports.AR.TypeConverters.ColorWithTransparentTypeConverter() );
            SetUiEditorAndTypeConverter( properties, "ForeColor", new DdrDesigner.Editors.ColorEditor.ColorTypeEditor(), new GrapeCity.ActiveReports.AR.TypeConverters.ColorTypeConverter() );
            SetUiEditor( properties, "OutputFormat", new OutputFormatTypeEditor() );
            // Padding uses the converter nested in PaddingEx.
            SetTypeConverter( properties, "Padding", new PaddingEx.PaddingExConverter() );
            SetTypeConverter( properties, "SummaryGroup", new GrapeCity.ActiveReports.AR.TypeConverters.SummaryGroupConverter() );

            // DataField offers report field names, like the section designer, and ClassName uses
            // the report class-name converter.
            SetTypeConverter( properties, "DataField", new GrapeCity.ActiveReports.AR.TypeConverters.ReportFieldNameConverter() );
            SetTypeConverter( properties, "ClassName", new GrapeCity.ActiveReports.AR.TypeConverters.ReportClassNameConverter() );
            SetTypeConverter( properties, "Calendar", new GrapeCity.ActiveReports.AR.TypeConverters.CalendarConverter() );
            // Culture and CurrencyCulture each get their own instance of the same culture-string
            // converter.
            SetTypeConverter( properties, "CurrencyCulture", new GrapeCity.ActiveReports.AR.TypeConverters.CultureStringConverter() );
            SetTypeConverter( properties, "Culture", new GrapeCity.ActiveReports.AR.TypeConverters.CultureStringConverter() );
        }

        internal override GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.IWizardNavigator CreateWizardCore()
        {
            // Returns the shared text-edit wizard.
            return SmartDialog.TextEditWizard.CreateWizard( this );
        }
    }
}
