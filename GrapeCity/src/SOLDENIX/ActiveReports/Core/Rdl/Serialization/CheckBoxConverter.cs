/*
 * Converts a check box between the page report model and the JSON design model, with one Convert
 * overload for each direction. Each direction first copies the check box's own properties and then
 * hands the properties every report item shares to ReportModelConverter.ConvertReportItem.
 */
using ChartDefaults = GrapeCity.ActiveReports.Core.Rdl.Serializers.ReportDefaults2;

namespace GrapeCity.ActiveReports.Core.Rdl.Serialization
{
    internal static class CheckBoxConverter
    {
        public static GrapeCity.ActiveReports.Rdl.Json.Design.CheckBox Convert(GrapeCity.ActiveReports.PageReportModel.CheckBox checkBox)
        {
            // The non-nullable model values are wrapped as nullable, so the JSON check box always
            // carries an explicit DataElementStyle and CheckAlignment.
            GrapeCity.ActiveReports.Rdl.Json.Design.CheckBox checkBox1 = new GrapeCity.ActiveReports.Rdl.Json.Design.CheckBox()
            {
                DataElementStyle = new System.Nullable<GrapeCity.ActiveReports.PageReportModel.DataElementStyle>(checkBox.DataElementStyle),
                Checked = checkBox.Checked,
                CheckAlignment = new System.Nullable<GrapeCity.ActiveReports.PageReportModel.CheckAlignment>(checkBox.CheckAlignment),
                Text = checkBox.Text
            };
            ReportModelConverter.ConvertReportItem((GrapeCity.ActiveReports.Rdl.Json.Design.ReportItem)checkBox1, (GrapeCity.ActiveReports.PageReportModel.ReportItem)checkBox);
            return checkBox1;
        }

        public static GrapeCity.ActiveReports.PageReportModel.CheckBox Convert(GrapeCity.ActiveReports.Rdl.Json.Design.CheckBox checkBox)
        {
            GrapeCity.ActiveReports.PageReportModel.CheckBox checkBox1 = new GrapeCity.ActiveReports.PageReportModel.CheckBox();
            // Each null from the JSON side falls back to its value in the ChartDefaults alias
            // (ReportDefaults2). A missing Text becomes ExpressionInfo.EmptyString rather than
            // null.
            checkBox1.DataElementStyle = checkBox.DataElementStyle ?? ChartDefaults.DataElementStyle;
            checkBox1.Checked = checkBox.Checked ?? ChartDefaults.Checked;
            checkBox1.CheckAlignment = checkBox.CheckAlignment ?? ChartDefaults.CheckAlignment;
            checkBox1.Text = checkBox.Text ?? GrapeCity.Enterprise.Data.Expressions.ExpressionInfo.EmptyString;
            ReportModelConverter.ConvertReportItem((GrapeCity.ActiveReports.PageReportModel.ReportItem)checkBox1, (GrapeCity.ActiveReports.Rdl.Json.Design.ReportItem)checkBox);
            return checkBox1;
        }
    }
}
