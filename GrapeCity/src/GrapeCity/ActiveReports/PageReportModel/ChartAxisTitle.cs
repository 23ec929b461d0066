using System;

namespace GrapeCity.ActiveReports.PageReportModel
{
    /// <summary>
    /// Defines a title for a chart axis.
    /// </summary>
    [Serializable]
    public sealed class ChartAxisTitle : Title
    {
        /// <summary>
        /// Specifies the text orientation for the chart axis title.
        /// </summary>
        public AxisTextOrientation TextOrientation
        {
            get; set;
        }
    }
}
