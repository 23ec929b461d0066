using System.ComponentModel;
using LinePosition = GrapeCity.DataVisualization.Options.LinePosition;
using OverlappingLabels = GrapeCity.DataVisualization.Options.OverlappingLabels;
using TextPosition = GrapeCity.DataVisualization.Options.TextPosition;

namespace GrapeCity.ActiveReports.PageReportModel.DV
{
    /// <summary>
    /// Specifies the text options of the chart.
    /// </summary>
    public class TextConfig
    {
        /// <summary>
        /// Specifies the style of connecting lines between lables and the slice.
        /// </summary>
        public Style ConnectingLine { get; set; } = new Style();

        /// <summary>
        /// Specifies the format of text.
        /// </summary>
        public string Template { get; set; } = string.Empty;

        /// <summary>
        /// Specifies the coordinates of style.
        /// </summary>
        public Style Style { get; set; } = new Style();

        /// <summary>
        /// Specifies how the line position of label is positioned.
        /// </summary>
        public LinePosition LinePosition { get; set; }

        /// <summary>
        /// Specifies the offset of the chart text from the mark's anchor point. A positive value moves the text down, a negative one moves the text up.
        /// </summary>
        [DefaultValue(0d)]
        public double Offset { get; set; } = 0;

        /// <summary>
        /// Specifies how overlapping labels will be displayed.
        /// </summary>
        public OverlappingLabels OverlappingLabels { get; set; }


        /// <summary>
        /// Specifies how the position of label is positioned relative to the end of charting object
        /// </summary>
        public TextPosition TextPosition { get; set; }

        /// <summary>
        /// Sets the label and connecting-line styles to the chart default font size; returns this
        /// for chaining.
        /// </summary>
        public TextConfig SetDefault()
        {
            Style.FontSize = Chart.DefaultFontSize;
            ConnectingLine.FontSize = Chart.DefaultFontSize;
            return this;
        }
    }
}
