/*
 * Turns section report parameters into values the viewer can use. GetDefaultValue wraps a
 * parameter's string default in an array after ConvertValue types it, and ConvertParameters
 * projects the report's parameters into descriptor objects. ConvertValue returns a DateTime or
 * bool for Date and Boolean parameters and otherwise returns the invariant-culture text.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using GrapeCity.ActiveReports.SectionReportModel;

namespace GrapeCity.ActiveReports.Web.Viewer.Internal
{
    internal static class ParameterConverter2
    {
        public static object[] GetDefaultValue(Parameter parameter)
        {
            // A null or empty default gives an empty array instead of an array holding null, so
            // callers see that there is no default.
            if (!string.IsNullOrEmpty(parameter.DefaultValue))
            {
                object key = ConvertValue(parameter.Type, parameter.DefaultValue);
                return new object[1]
                {
                    key
                };
            }

            return new object[0];
        }

        private static object ConvertValue(Parameter.DataType dataType, object value)
        {
            if (value == null)
            {
                // Null maps to false for Boolean parameters and to null for all other types.
                if (dataType == Parameter.DataType.Boolean)
                {
                    return false;
                }

                return null;
            }

            // Any non-null value is first turned into text with the invariant culture, so the
            // parsing below does not depend on the server's locale.
            string text = string.Format(CultureInfo.InvariantCulture, "{0}", value);
            try
            {
                switch (dataType)
                {
                    case Parameter.DataType.Date:
                        return Convert.ToDateTime(text, CultureInfo.InvariantCulture);
                    case Parameter.DataType.Boolean:
                        {
                            if (string.IsNullOrEmpty(text))
                            {
                                return false;
                            }

                            // Integer text is read as a number, so "0" gives false and "2" or "-1"
                            // gives true. Other text must read as True or False in any letter
                            // case, or ToBoolean throws FormatException.
                            if (int.TryParse(text, out var result))
                            {
                                return Convert.ToBoolean(result, CultureInfo.InvariantCulture);
                            }

                            return Convert.ToBoolean(text, CultureInfo.InvariantCulture);
                        }
                }
            }
            catch (FormatException)
            {
            }

            // This is reached for every type other than Date and Boolean. It is also reached when
            // Date or Boolean parsing throws FormatException, so the caller gets the unconverted
            // text.
            return text;
        }

        public static IEnumerable<object> ConvertParameters(SectionReport report)
        {
            // Keys that begin with "param:" after trimming are skipped. The type maps Date to
            // "DateTime", Boolean to "Boolean" and anything else to "String". Prompt falls back to
            // the key, and the raw default string goes in as one entry, even when it is null. The
            // query is lazy and is re-evaluated on each enumeration.
            return from e in report.Parameters.Cast<Parameter>().Where((Parameter e) => e.Key.Trim().IndexOf("param:") != 0)
                   select new
                   {
                       Name = e.Key,
                       Prompt = string.IsNullOrEmpty(e.Prompt) ? e.Key : e.Prompt,
                       DataType = e.Type == Parameter.DataType.Date ? "DateTime" : ((e.Type == Parameter.DataType.Boolean) ? "Boolean" : "String"),
                       Hidden = !e.PromptUser,
                       e.QueryCreated,
                       ValidValues = new object[0],
                       State = new { },
                       isMultipleValueAllowed = true,
                       DefaultValue = new { Values = new string[] { e.DefaultValue } },
                       Enabled = true,
                       e.DisplayFormat
                   };
        }
    }
}
