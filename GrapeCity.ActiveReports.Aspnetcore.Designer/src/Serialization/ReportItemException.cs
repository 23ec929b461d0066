/*
 * Defines the exception raised for report content that cannot be mapped. The factory methods build
 * it with the offending type name appended and return it typed as Exception for callers to throw.
 */
using System;

namespace GrapeCity.ActiveReports.Aspnetcore.Designer.Serialization {
    internal class ReportItemException : Exception
    {
        public ReportItemException(string msg)
            : base(msg)
        {
        }

        public static Exception UnknownReportItem(string type)
        {
            return new ReportItemException("Unknown report item type: " + type);
        }

        public static Exception UnknownChartAxisType(string type)
        {
            return new ReportItemException("Unknown chart axis type: " + type);
        }
    }
}
