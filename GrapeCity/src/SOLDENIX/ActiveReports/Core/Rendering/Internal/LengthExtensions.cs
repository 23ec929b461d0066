/*
 * Converts report Length values to whole twips, falling back to a default when a length is
 * undefined or, in ReplaceZeroWith, not above zero.
 */
using System;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
    internal static class LengthExtensions
    {
        public static GrapeCity.ActiveReports.PageReportModel.Length MakeValid(this GrapeCity.ActiveReports.PageReportModel.Length length, GrapeCity.ActiveReports.PageReportModel.Length defaultValue)
        {
            if (!length.IsUndefined)
                return length;
            return defaultValue;
        }

        /// <summary>
        /// Ceiling rounds up, so 10.2 twips gives 11 and -10.7 gives -10.
        /// </summary>
        public static int ToTwipsInt(this GrapeCity.ActiveReports.PageReportModel.Length value)
        {
            return (int)Math.Ceiling(value.ToTwips());
        }

        public static int ToTwipsInt(this GrapeCity.ActiveReports.PageReportModel.Length value, int defaultValue)
        {
            if (!value.IsUndefined)
                return value.ToTwipsInt();
            return defaultValue;
        }

        public static int ToTwipsInt(this GrapeCity.ActiveReports.PageReportModel.Length value, GrapeCity.ActiveReports.PageReportModel.Length defaultValue)
        {
            if (!value.IsUndefined)
                return value.ToTwipsInt();
            return defaultValue.ToTwipsInt();
        }

        /// <summary>
        /// Only a valid length above zero is kept. Zero, negative or invalid values all yield the
        /// replacement's twips, and the replacement itself is converted without any check.
        /// </summary>
        public static int ReplaceZeroWith(this GrapeCity.ActiveReports.PageReportModel.Length value, GrapeCity.ActiveReports.PageReportModel.Length replacement)
        {
            if(value.IsValid && value > GrapeCity.ActiveReports.PageReportModel.Length.Zero)
                return value.ToTwipsInt();
            return replacement.ToTwipsInt();
        }
    }
}
