/*
 * Extends the section-report component designer by giving DisplayFormat a date-format UI editor.
 * The editor is set after the base filtering, so it is applied to the already filtered property
 * collection.
 */
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;

namespace GrapeCity.ActiveReports.Design.ArDesigner.Designers
{
    [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
    public sealed class ParameterDesigner : SectionReportComponentDesigner
    {
        protected override void PreFilterProperties(System.Collections.IDictionary properties)
        {
            base.PreFilterProperties(properties);

            SetUiEditor(properties, "DisplayFormat", new DateFormatUITypeEditor());
        }
    }
}
