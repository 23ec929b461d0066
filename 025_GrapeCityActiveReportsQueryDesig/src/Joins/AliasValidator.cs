/*
 * Throws ArgumentException with a formatted message when an alias contains '[', ']' or '"'; any
 * other alias, including null or empty, passes.
 */
using System;
using GrapeCity.ActiveReports.QueryDesigner.Resources;

namespace GrapeCity.ActiveReports.QueryDesigner.Joins
{
    internal static class AliasValidator
    {
        private const string InvalidChars = @"[]""";

        public static void Validate(string alias)
        {
            // Null or empty aliases count as no alias.
            if (string.IsNullOrEmpty(alias))
            {
                return;
            }
            if (alias.IndexOfAny(InvalidChars.ToCharArray()) >= 0)
            {
                throw new ArgumentException(string.Format(VQDResources.AliasIsInvalid, alias));
            }
        }
    }
}
