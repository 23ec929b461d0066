/*
 * Holds a flat set of fill, stroke and text settings as plain settable properties behind IStyle,
 * with no validation or defaults.
 */
using System;
using GrapeCity.DataVisualization.Chart;

namespace GrapeCity.DataVisualization.Chart
{
    public class _Style: IStyle
    {
        /// <summary>
        /// Value-typed settings are Nullable, so each can stay null instead of falling back to 0,
        /// false or an enum's first member.
        /// </summary>
        public global::System.Nullable<double> fillOpacity { get; set; }
        public IColor fill { get; set; }
        public global::System.Nullable<double> strokeOpacity { get; set; }
        public IColor stroke { get; set; }
        public global::System.Nullable<double> strokeWidth { get; set; }
        /// <summary>
        /// Dash, font and text fill settings are stored as raw strings and are not parsed or
        /// checked here.
        /// </summary>
        public string strokeDasharray { get; set; }
        public global::System.Nullable<bool> scalingStroke { get; set; }
        public string fontFamily { get; set; }
        public string fontSize { get; set; }
        public string fontWeight { get; set; }
        public global::System.Nullable<FontStyle> fontStyle { get; set; }
        public global::System.Nullable<double> textOpacity { get; set; }
        public string textFill { get; set; }
        public global::System.Nullable<bool> textOverline { get; set; }
        public global::System.Nullable<bool> textLineThrough { get; set; }
        public global::System.Nullable<bool> textUnderline { get; set; }
        public global::System.Nullable<TextWritingMode> textWritingMode { get; set; }
    }
}
