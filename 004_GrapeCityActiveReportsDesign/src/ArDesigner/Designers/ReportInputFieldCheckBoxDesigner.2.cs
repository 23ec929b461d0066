/*
 * Designer for input-field check boxes that derives straight from ReportControlDesigner, so it has
 * no DesignFont handling. It only adjusts how BackColor, ForeColor and BorderColor are edited and
 * converted in the property grid.
 */
using System;
using System.Collections;
using System.ComponentModel;

using GrapeCity.ActiveReports.Design.DdrDesigner.Editors.ColorEditor;
using GrapeCity.ActiveReports.AR.TypeConverters;

namespace GrapeCity.ActiveReports.Design.ArDesigner.Designers
{
    /// <summary>
    /// Represents a input field checkbox designer.
    /// </summary>
    [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
    [CLSCompliant(false)]
    public sealed class ReportInputFieldCheckBoxDesigner : ReportControlDesigner
    {
        protected override void PreFilterProperties(IDictionary properties)
        {
            // The base entries must be in the dictionary before the color entries below are
            // changed.
            base.PreFilterProperties(properties);

            #region Visual mode editors/converters
            // BackColor alone uses the editor and converter that allow Transparent; ForeColor and
            // BorderColor use the plain color pair.
            SetUiEditorAndTypeConverter(properties, "BackColor", new ColorTypeEditorWithTransparent(),
                new ColorWithTransparentTypeConverter());

            SetUiEditorAndTypeConverter(properties, "ForeColor", new ColorTypeEditor(), new ColorTypeConverter());

            SetUiEditorAndTypeConverter(properties, "BorderColor", new ColorTypeEditor(), new ColorTypeConverter());
            #endregion
        }
    }
}
