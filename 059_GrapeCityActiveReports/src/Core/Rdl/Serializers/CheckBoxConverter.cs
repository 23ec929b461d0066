/*
 * Converts a check box report item both ways between the page report model and its JSON design
 * form. Each direction copies the four check-box-specific properties itself and passes the shared
 * report item properties to ReportItemConverter.ConvertReportItem.
 */
using GrapeCity.Enterprise.Data.Expressions;
using JsonDesign = GrapeCity.ActiveReports.Rdl.Json.Design;

namespace GrapeCity.ActiveReports.Core.Rdl.Serializers
{
    internal static class CheckBoxConverter
    {
        /// <summary>
        /// Converts check box to a serializable one.
        /// </summary>
        public static JsonDesign.CheckBox Convert(PageReportModel.CheckBox checkBox)
        {
            var chkBox = new JsonDesign.CheckBox
            {
                DataElementStyle = checkBox.DataElementStyle,
                Checked = checkBox.Checked,
                CheckAlignment = checkBox.CheckAlignment,
                Text = checkBox.Text,
            };
            // The common report item properties are copied onto the new object after its check box
            // fields are set, using the same helper that the reverse conversion below uses.
            ReportItemConverter.ConvertReportItem(chkBox, checkBox);
            return chkBox;
        }

        /// <summary>
        /// Converts the serializable check box instance to the original one.
        /// </summary>
        /// <param name="checkBox">Check box instance.</param>
        public static PageReportModel.CheckBox Convert(JsonDesign.CheckBox checkBox)
        {
            // A property missing from the JSON gets a value from ReportDefaults2, or
            // ExpressionInfo.EmptyString for Text, instead of null.
            var chkBox = new PageReportModel.CheckBox
            {
                DataElementStyle = checkBox.DataElementStyle ?? ReportDefaults2.DataElementStyle,
                Checked = checkBox.Checked ?? ReportDefaults2.Checked,
                CheckAlignment = checkBox.CheckAlignment ?? ReportDefaults2.CheckAlignment,
                Text = checkBox.Text ?? ExpressionInfo.EmptyString,
            };
            ReportItemConverter.ConvertReportItem(chkBox, checkBox);
            return chkBox;
        }
    }
}
