/*
 * Holds the query designer's version string as a compile-time constant.
 */
namespace GrapeCity.ActiveReports.QueryDesigner.Expressions
{
    using System;

    internal static class QueryDesignerVersion
    {
        public const string Version = "1.0.2.0";
    }
}
