using GrapeCity.ActiveReports.Web;
using System.ComponentModel;
using GrapeCity.ActiveReports.Web.Internal;

namespace GrapeCity.ActiveReports.Web
{
    /// <summary>
    /// Default export setting that has a int value to control the output.
    /// </summary>
    public class IntDefaultExportSetting : DefaultExportSetting
    {
        /// <summary>
        /// General value of an int default export setting. The output depends on the control.
        /// </summary>
        [LocalizedDescription("Properties_IntDefaultExportSetting_Value")]
        [NotifyParentProperty(true)]
        [DefaultValue((string)null)]
        public int? Value { get; set; }

        /// <inheritdoc/>
        public override string ToJson()
        {
            // bool.ToString() gives "True" or "False", so lowering it yields the JSON literals
            // true and false.
            string r = "{\"visible\": " + Visible.ToString().ToLower();
            // A null Value leaves the "value" key out entirely, so the JSON carries only
            // visibility.
            if (Value != null)
            {
                r += string.Format(",\"value\": {0}", Value);
            }
            r += "}";
            return r;
        }
    }

    /// <summary>
    /// Default export setting that has a enum value to control the output.
    /// </summary>
    public class EnumDefaultExportSetting<T> : DefaultExportSetting where T : struct, System.Enum
    {
        /// <summary>
        /// General value of an enum default export setting. The output depends on the control.
        /// </summary>
        [LocalizedDescription("Properties_EnumDefaultExportSetting_Value")]
        [NotifyParentProperty(true)]
        [DefaultValue((string)null)]
        public T? Value { get; set; }

        /// <inheritdoc/>
        public override string ToJson()
        {
            string r = "{\"visible\": " + Visible.ToString().ToLower();
            if (Value != null)
            {
                // The browser receives the description text, not the numeric value, e.g. "value":
                // "Description".
                r += ",\"value\": \"" + GetEnumDescription(Value.Value) + "\"";
            }
            r += "}";
            return r;
        }

        private string GetEnumDescription(System.Enum value)
        {
            var attributes = (DescriptionAttribute[])value.GetType().
                GetField(value.ToString()).GetCustomAttributes(typeof(DescriptionAttribute), false);

            // A member without a Description attribute falls back to its declared name.
            if (attributes.Length == 0)
            {
                return value.ToString();
            }

            return attributes[0].Description;
        }
    }
}
