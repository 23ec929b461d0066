using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.Enterprise.Data.Expressions;
using System;
using System.Collections.Generic;

namespace GrapeCity.ActiveReports.Rendering
{
    /// <summary>
    /// Provides extension methods that handles the custom properties of CustomReportItem.
    /// </summary>
    public static class CustomReportItemExtension
    {
        /// <summary>
        /// Gets the value of the <see cref="CustomReportItem"/>'s definite <see cref="CustomProperties"/>.
        /// </summary>
        /// <param name="reportItem"><see cref="CustomReportItem"/> that has the property with the specified propertyName.</param>
        /// <param name="propertyName">Name of the custom property that stores the value.</param>
        /// <returns>String value of the value; if the definition of the propertyName is not found string.empty.</returns>
        public static string GetCustomPropertyAsString(this CustomReportItem reportItem, string propertyName)
        {
            // The indexer yields null when no property has this name, so a missing property reads
            // as an empty string rather than throwing.
            var cpd = reportItem.CustomProperties[propertyName];
            if (cpd != null)
                return cpd.Value.ToString();
            return string.Empty;
        }

        /// <summary>
        /// Gets the value of the <see cref="CustomProperties"/> of <see cref="CustomReportItem"/>.
        /// </summary>
        /// <typeparam name="T">Enum type</typeparam>
        /// <param name="reportItem"><see cref="CustomReportItem"/> that hav the property with the spcefied propertyName.</param>
        /// <param name="propertyName">Name of the custom property that specifies the value.</param>
        /// <param name="defaultValue">Value can not cast to T</param>
        /// <returns>If T is enum type, return value converted from string to T; otherwise, defaultValue.</returns>

        public static T GetCustomPropertyAsEnum<T>(this CustomReportItem reportItem, string propertyName, T defaultValue)
        {
            // An absent property and one whose text is empty both fall through to defaultValue
            // without calling Enum.Parse.
            var value = GetCustomPropertyAsString(reportItem, propertyName);
            if (!string.IsNullOrEmpty(value))
            {
                try
                {
                    // Parsing ignores case, so "left" and "Left" give the same member; numeric
                    // text also parses even if it matches no named member.
                    return (T)Enum.Parse(typeof(T), value, true);
                }
                catch (ArgumentException)
                {
                    //nop;
                }
            }
            // Reached when the property is missing, empty, or names no member of T; only
            // ArgumentException is caught, so other failures from Enum.Parse still propagate.
            return defaultValue;
        }

        /// <summary>
        /// Gets the value of the <see cref="CustomReportItem"/>'s definite <see cref="CustomProperties"/>.
        /// </summary>
        /// <param name="reportItem"><see cref="CustomReportItem"/> that has the property with the specified propertyName.</param>
        /// <param name="propertyName">Name of the custom property that stores the value.</param>
        /// <param name="defaultValue">Otherwise, if the conversion fails or CustomProperties[propertyName] not found, this parameter is returned.</param>
        /// <returns>
        /// If the <see cref="ExpressionInfo"/> type value of the <see cref="CustomReportItem"/>'s definite <see cref="CustomProperties"/> exists, it is returned.
        /// </returns>
        public static ExpressionInfo GetCustomPropertyAsExpression(
            this CustomReportItem reportItem,
            string propertyName,
            ExpressionInfo defaultValue)
        {
            // The stored expression is returned as is, without conversion, so defaultValue is used
            // only when the property is absent.
            var cpd = reportItem.CustomProperties[propertyName];
            if (cpd != null)
            {
                return cpd.Value;
            }
            return defaultValue;
        }

        /// <summary>
        /// Gets the specified item of the <see cref="CustomReportItem"/>'s <see cref="CustomProperties"/>.
        /// </summary>
        /// <param name="reportItem"><see cref="CustomReportItem"/> that has the property with the specified propertyName.</param>
        /// <param name="propertyName">Name of the custom property that stores the value.</param>
        /// <param name="defaultValue">Otherwise, if the conversion fails or CustomProperties[propertyName] not found, this parameter is returned.</param>
        /// <returns>
        /// If the <see cref="CustomReportItem"/>'s specified <see cref="CustomProperties"/> can be converted to <see cref="Boolean"/>, it is returned as a <see cref="Boolean"/> value.
        /// </returns>
        public static bool GetCustomPropertyAsBoolean(this CustomReportItem reportItem, string propertyName, bool defaultValue)
        {
            var cpd = reportItem.CustomProperties[propertyName];
            if (cpd != null)
            {
                try
                {
                    // Convert.ToBoolean on a string accepts only "True" or "False" in any case,
                    // with surrounding spaces; "1" or "yes" raise FormatException and give
                    // defaultValue.
                    return Convert.ToBoolean(cpd.Value.ToString());
                }
                catch (FormatException)
                {
                    //nop;
                }
                catch (InvalidCastException)
                {
                    //nop;
                }
            }
            return defaultValue;
        }

        /// <summary>
        /// Gets the specified item of the <see cref="CustomReportItem"/>'s <see cref="CustomProperties"/>.
        /// </summary>
        /// <param name="reportItem"><see cref="CustomReportItem"/> that has the property with the specified propertyName.</param>
        /// <param name="propertyName">Name of the custom property that stores the value.</param>
        /// <param name="defaultValue">Otherwise, if the conversion fails or CustomProperties[propertyName] not found, this parameter is returned.</param>
        /// <returns>
        /// If the <see cref="CustomReportItem"/>'s specified <see cref="CustomProperties"/> can be converted to <see cref="Int32"/>, it is returned as a <see cref="Int32"/> value.
        /// </returns>
        public static int GetCustomPropertyAsInteger(this CustomReportItem reportItem, string propertyName, int defaultValue)
        {
            var cpd = reportItem.CustomProperties[propertyName];
            if (cpd != null)
            {
                try
                {
                    // Text out of the Int32 range raises OverflowException, which is not caught
                    // here and reaches the caller.
                    return Convert.ToInt32(cpd.Value.ToString());
                }
                catch (FormatException)
                {
                    //nop;
                }
                catch (InvalidCastException)
                {
                    //nop;
                }
            }
            return defaultValue;
        }

        /// <summary>
        /// Sets the <see cref="CustomProperties"/> of <see cref="CustomReportItem"/>.
        /// </summary>
        /// <param name="reportItem"><see cref="CustomReportItem"/> that sets the values of its <see cref="CustomProperties"/>.</param>
        /// <param name="name">Name of the <see cref="CustomProperties"/> of <see cref="CustomReportItem"/></param>
        /// <param name="value"><see cref="CustomProperties"/> value.</param>
        public static void SetCustomProperty(this CustomReportItem reportItem, string name, ExpressionInfo value)
        {
            // Any existing definition with this name is removed first, so setting a name twice
            // leaves at most one entry.
            var cpd = reportItem.CustomProperties[name];
            if (cpd != null)
            {
                var expression = cpd.Value;
                reportItem.CustomProperties.Remove(cpd);
            }
            // An empty value removes the property instead of storing an empty definition, so reads
            // then fall back to their defaults.
            if (!IsEmptyExpression(value))
            {
                reportItem.CustomProperties.Add(new CustomPropertyDefinition(name, value));
            }
        }

        /// <summary>
        /// Sets the <see cref="CustomProperties"/> of <see cref="CustomReportItem"/>.
        /// </summary>
        /// <param name="reportItem"><see cref="CustomReportItem"/> that sets the values of its <see cref="CustomProperties"/>.</param>
        /// <param name="name">Name of the property.</param>
        /// <param name="value"><see cref="CustomProperties"/> value.</param>
        public static void SetCustomProperty(this CustomReportItem reportItem, string name, string value)
        {
            ExpressionInfo expression = null;
            if (!string.IsNullOrEmpty(value))
            {
                // Null or empty text stays null, which the overload treats as a request to remove
                // the property.
                expression = ExpressionInfo.FromString(value);
            }
            SetCustomProperty(reportItem, name, expression);
        }

        private static bool IsEmptyExpression(ExpressionInfo expression)
        {
            // Null, an empty expression and a quoted empty string literal all count as empty.
            return expression == null || expression == ExpressionInfo.FromString("") || expression == ExpressionInfo.FromString("\"\"");
        }
    }
}
