using System.ComponentModel;
using GrapeCity.ActiveReports.Web.Internal;

namespace GrapeCity.ActiveReports.Web
{
    /// <summary>
    /// Provides properties to manage exported file options.
    /// </summary>
    public class IntDefaultExportSetting : DefaultExportSetting
    {
        /// <summary>
        ///The value for the exported file option.
        /// </summary>
        [LocalizedDescription(@"Properties_IntDefaultExportSetting_Value"), DefaultValue(null), NotifyParentProperty(true)]
        public int? Value { get; set; }

        /// <summary>
        /// Exports to a JSON string.
        /// </summary>
        /// <returns>The JSON string.</returns>
        public override string ToJson()
        {
            // bool.ToString gives "True" or "False", so it is lowercased to form the JSON literal
            // true or false.
            string ret = "{\"visible\": " + Visible.ToString().ToLower();

            // When Value is null the "value" key is left out, so the browser sees only visibility.
            if (Value != null)
            {
                ret += string.Format(",\"value\": {0}", Value);
            }

            // For example, Visible true and Value 5 give {"visible": true,"value": 5}.
            ret += "}";
            return ret;
        }
    }
}
