using System.Collections;
using GrapeCity.ActiveReports.AR.TypeConverters;
using GrapeCity.ActiveReports.Design.ArDesigner.TypeEditors;
using GrapeCity.ActiveReports.Design.DdrDesigner.Editors.ColorEditor;

namespace GrapeCity.ActiveReports.Design.ArDesigner.Designers
{
    /// <summary>
    /// Provides type descriptor info for the serialization.
    /// </summary>
    [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
    [System.CLSCompliant(false)]
    public sealed class ReportInputFieldTextDesigner : TextEditDesigner
    {
        /// <summary>
        /// Adjusts the set of properties the component will expose through a TypeDescriptor.
        /// </summary>
        /// <param name="properties">An IDictionary containing the properties for the class of the component.</param>
        protected override void PreFilterProperties(IDictionary properties)
        {
            // The base call runs first, then colour editors are attached: BackColor allows
            // Transparent, while ForeColor and BorderColor do not. OutputFormat gets its own
            // editor, and MaxLength and CurrencyCulture get value converters.
            base.PreFilterProperties (properties);
            SetUiEditorAndTypeConverter (properties, "BackColor", new ColorTypeEditorWithTransparent (), new ColorWithTransparentTypeConverter ());
            SetUiEditorAndTypeConverter (properties, "ForeColor", new ColorTypeEditor (), new ColorTypeConverter ());
            SetUiEditorAndTypeConverter (properties, "BorderColor", new ColorTypeEditor (), new ColorTypeConverter ());
            SetUiEditor(properties, "OutputFormat", new InputFieldTextOutputFormatTypeEditor());
            SetTypeConverter(properties, "MaxLength", new GrapeCity.ActiveReports.Design.DdrDesigner.Designers.InputField.MaxLengthConverter());
            SetTypeConverter(properties, "CurrencyCulture", new CultureStringConverter());
        }
    }
}
