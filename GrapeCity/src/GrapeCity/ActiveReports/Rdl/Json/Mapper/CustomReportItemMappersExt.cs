/*
 * Extension helpers that move values between a custom property collection and expressions. The
 * three property methods return the collection, so calls can be chained. SetIfNotNullAndRemove and
 * SetAnyway pass a named property's expression to a setter, and AddIfNotNullOrEmpty writes one
 * back. ToBoolean, ToEnum and ToInt32 evaluate a constant expression and fall back to the caller's
 * default when the result cannot be used.
 */
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.Enterprise.Data.Expressions;
using System;
using GrapeCity.Enterprise.Data.Expressions.Evaluation;
using GrapeCity.ActiveReports.Rdl.Json.Design;

namespace GrapeCity.ActiveReports.Rdl.Json.Mapper
{
    public static class CustomReportItemMappersExt
    {
        /// <summary>
        /// Passes the property's expression to the setter and then removes the property, so it no
        /// longer stays in the collection; when the name is not found, the collection is left
        /// unchanged.
        /// </summary>
        public static CustomPropertyDefinitionCollection SetIfNotNullAndRemove(this CustomPropertyDefinitionCollection props, string name, Action<ExpressionInfo> setter)
        {
            CustomPropertyDefinition prop = props[name];
            if (prop != null)
            {
                setter(prop.Value);
                props.Remove(prop);
            }

            return props;
        }

        public static CustomPropertyDefinitionCollection SetAnyway(this CustomPropertyDefinitionCollection props, string name, Action<ExpressionInfo> setter)
        {
            // The setter is called even when the name is not found; in that case it gets an
            // expression parsed from an empty string.
            setter(props[name] != null ? props[name].Value : ExpressionInfo.Parse(""));

            return props;
        }

        public static CustomPropertyDefinitionCollection AddIfNotNullOrEmpty(this CustomPropertyDefinitionCollection props, string name, ExpressionInfo value)
        {
            // Both null and empty-string expressions are skipped, so no property with an empty
            // value is added.
            if (value != null)
                if (!value.IsEmptyString)
                    props.Add(new CustomPropertyDefinition(name, value));

            return props;
        }

        public static void AddIfNotNull(
            this CustomPropertyDefinitionCollection propertiesCollection,
            CustomPropertyDefinition property)
        {
            if(property != null) propertiesCollection.Add(property);
        }
        public static bool ToBoolean(this ExpressionInfo expressionValue, bool defaultValue)
        {
            // Only a bool result is returned; a result of any other type, or no result, yields the
            // default.
            var calculated = expressionValue.EvalConst(false);

            if (calculated is bool value)
                return value;

            return defaultValue;
        }

        public static T ToEnum<T>(this ExpressionInfo expressionValue, T defaultValue) where T : struct, IConvertible
        {
            // The struct and IConvertible constraints still allow non-enum types, so the enum rule
            // is checked at run time.
            if (!typeof(T).IsEnum)
                throw new ArgumentException("T must be enum!");

            var s = expressionValue.EvalConstString();
            if (string.IsNullOrWhiteSpace(s))
                return defaultValue;

            // This Enum.TryParse overload is case-sensitive: "Left" can parse, "left" falls to the
            // default, and a numeric string such as "2" parses even if no member has that value.
            if (Enum.TryParse(s, out T result))
                return result;

            return defaultValue;
        }

        public static int ToInt32(this ExpressionInfo expressionValue, int defaultValue)
        {
            var s = expressionValue.EvalConstString();
            if (string.IsNullOrWhiteSpace(s))
                return defaultValue;

            // Text such as "1.5", or a number above int.MaxValue, fails to parse and returns the
            // default.
            if (int.TryParse(s, out int result))
                return result;

            return defaultValue;
        }


    }

}
