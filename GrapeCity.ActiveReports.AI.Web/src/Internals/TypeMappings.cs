using System;
using GrapeCity.ActiveReports.AI.Web.Models;

namespace GrapeCity.ActiveReports.AI.Web.Internals
{
    /// <summary>
    /// Maps external input types to definite internal types and return types.
    /// </summary>
    internal static class TypeMappings
    {
        /// <summary>
        /// Maps a type string, in the format of the external API, to the Type. Caution that this method maps limited set of types supported by the API.
        /// </summary>
        internal static Type? GetFieldType(string? namedType)
        {
            // Matching ignores case, so "Int" and "INT" both map to Int32; null or unlisted names
            // return null, which the validator rejects.
            return namedType?.ToLowerInvariant() switch
            {
                "int" => typeof(Int32),
                "long" => typeof(Int64),
                "decimal" => typeof(decimal),
                "double" => typeof(double),
                "string" => typeof(string),
                "bool" => typeof(bool),
                "datetime" => typeof(DateTime),
                _ => null
            };
        }

        /// <summary>
        /// Gets the corresponding Cultureinfo for the specified ControlLanguage.
        /// </summary>
        internal static System.Globalization.CultureInfo? GetCulture(ControlLanguage language)
        {
            // A new CultureInfo is created on each call; a language without a case here returns
            // null and fails validation.
            return language switch
            {
                ControlLanguage.English => new System.Globalization.CultureInfo("en-US"),
                ControlLanguage.Japanese => new System.Globalization.CultureInfo("ja-JP"),
                ControlLanguage.Chinese => new System.Globalization.CultureInfo("zh-CN"),
                ControlLanguage.Korean => new System.Globalization.CultureInfo("ko-KR"),
                _ => null
            };
        }
    }
}
