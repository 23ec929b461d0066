/*
 * Designer for input-field text controls built on TextEditDesigner. After the base filtering, it
 * sets the color editors and converters and gives OutputFormat its own editor. MaxLength gets a
 * dedicated converter, and CurrencyCulture is converted through the culture-string converter.
 */
using System;
using System.Collections;
using System.ComponentModel;

using GrapeCity.ActiveReports.AR.TypeConverters;
using GrapeCity.ActiveReports.Design.ArDesigner.TypeEditors;
using GrapeCity.ActiveReports.Design.DdrDesigner.Editors.ColorEditor;

namespace GrapeCity.ActiveReports.Design.ArDesigner.Designers
{
    /// <summary>
    /// Represents a report input field text designer.
    /// </summary>
    [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
    [CLSCompliant(false)]
    public sealed class ReportInputFieldTextDesigner : TextEditDesigner
    {
        protected override void PreFilterProperties(IDictionary properties)
        {
            base.PreFilterProperties(properties);

            #region Visual mode editors/converters
            // Only BackColor gets the variant that allows Transparent; the two calls below use the
            // plain color editor and converter.
            SetUiEditorAndTypeConverter(properties, "BackColor", new ColorTypeEditorWithTransparent(),
                new ColorWithTransparentTypeConverter());

            SetUiEditorAndTypeConverter(properties, "ForeColor", new ColorTypeEditor(), new ColorTypeConverter());

            SetUiEditorAndTypeConverter(properties, "BorderColor", new ColorTypeEditor(), new ColorTypeConverter());

            // OutputFormat gets only a UI editor here; its type converter is left as the base
            // filtering supplied it.
            SetUiEditor(properties, "OutputFormat", new InputFieldTextOutputFormatTypeEditor());

            SetTypeConverter(properties, "MaxLength", new MaxLengthConverter());
            // CurrencyCulture uses the same CultureStringConverter that the report-info designer
            // applies to its Culture entry.
            SetTypeConverter(properties, "CurrencyCulture", new CultureStringConverter());
            #endregion
        }
    }
}
