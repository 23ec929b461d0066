using System;
using System.ComponentModel;
using GrapeCity.ActiveReports.Web.Internal;
using System.Reflection;

namespace GrapeCity.ActiveReports.Web
{
    /// <summary>
    /// Provides properties to manage exported file options.
    /// </summary>
    public class EnumDefaultExportSetting<T> : DefaultExportSetting where T : struct, Enum
    {
        /// <summary>
        ///The value for the export file option.
        /// </summary>
        [LocalizedDescription(@"Properties_EnumDefaultExportSetting_Value"), DefaultValue(null), NotifyParentProperty(true)]
        public T? Value { get; set; }

        /// <summary>
        /// Exports to a JSON string.
        /// </summary>
        /// <returns>The JSON string.</returns>
        public override string ToJson()
        {
            string ret = "{\"visible\": " + Visible.ToString().ToLower();

            if (Value != null)
            {
               // Unlike the integer setting, the value is written as a quoted string: the member's
               // description, or else its name.
               ret = ret + ",\"value\": \"" + this.GetEnumDescription((Enum)Value) + "\"";
            }

            ret += "}";
            return ret;
        }

        private string GetEnumDescription(Enum value)
        {
            // Value should be a single named member, because the field is looked up by the text
            // ToString returns.
            var attr = (DescriptionAttribute[])value.GetType().GetField(value.ToString()).GetCustomAttributes(typeof(DescriptionAttribute), false);

            // Without a Description attribute the member name is used, and with several only the
            // first is read.
            if (attr.Length == 0)
                return value.ToString();

            else
                return attr[0].Description;
        }
    }
}
