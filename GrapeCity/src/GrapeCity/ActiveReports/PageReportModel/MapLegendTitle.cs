using System;
using System.Collections.Generic;
using System.Drawing;
using GrapeCity.ActiveReports.Rdl;
using GrapeCity.Enterprise.Data.Expressions;

namespace GrapeCity.ActiveReports.PageReportModel
{
    /// <summary>
    /// Defines the title in the map's legend.
    /// </summary>
    [Serializable]
    public sealed class MapLegendTitle
    {
        /// <summary>
        /// New titles get an 8pt bold style, no separator, and a gray separator color, matching the
        /// constants in Defaults.
        /// </summary>
        public MapLegendTitle()
        {
            // FontWeightDefaultValue is the enum name of Bold, so the style stores the text
            // "Bold".
            Style = new Style() {FontSize = Defaults.FontSizeDefaultValue, FontWeight = Defaults.FontWeightDefaultValue};
            // The separator is stored as the enum name "None", which matches the DefaultValue
            // attribute on TitleSeparator.
            TitleSeparator = LegendTitleSeparator.None.ToString();
            TitleSeparatorColor = "Gray";
        }

        /// <summary>
        /// Gets or sets the style of the title.
        /// </summary>
        public Style Style { get; set; }

        /// <summary>
        /// Gets or sets a <see cref="ExpressionInfo"/> object that refers to an expression
        /// that evaluates to a value of type String that defines the caption (text)
        /// to be shown in the title of the <see cref="MapLegend"/>.
        /// </summary>
        [ExpressionBaseType(typeof(string))]
        public ExpressionInfo Caption { get; set; }

        /// <summary>
        /// Gets or sets a <see cref="ExpressionInfo"/> object that refers to an expression
        /// that evaluates to a value of the <see cref="LegendTitleSeparator"/> enum
        /// that defines the line that appears below the title in the <see cref="MapLegend"/>.
        /// </summary>
        [ExpressionBaseType(typeof(LegendTitleSeparator))]
        [System.ComponentModel.DefaultValue(LegendTitleSeparator.None)]
        public ExpressionInfo TitleSeparator { get; set; }

        /// <summary>
        /// Gets or sets a <see cref="ExpressionInfo"/> object that refers to an expression
        /// that evaluates to a value of type <see cref="Color"/> that defines the color of
        /// the separator line, if any.
        /// </summary>
        [ExpressionBaseType(typeof(Color))]
        [System.ComponentModel.DefaultValue("Gray")]
        public ExpressionInfo TitleSeparatorColor { get; set; }

        /// <summary>
        /// Caption is never set by the constructor, so it is yielded as null until a caption is
        /// assigned.
        /// </summary>
        internal IEnumerable<ExpressionInfo> GetExpressions()
        {
            yield return Caption;
            yield return TitleSeparator;
            yield return TitleSeparatorColor;
            // Style has a public setter and may be null, so its expressions are added only when it
            // is present.
            if (Style != null)
                foreach (var expression in Style.GetExpressions())
                    yield return expression;
        }

        /// <summary>
        /// Class with contants that hold the default values of the properties declared in <see cref="MapLegendTitle"/>.
        /// </summary>
        public static class Defaults
        {
            /// <summary>
            /// Sets the default value for the <see cref="MapLegendTitle.TitleSeparator"/> property.
            /// </summary>
            public const LegendTitleSeparator TitleSeparator = LegendTitleSeparator.None;
            /// <summary>
            /// Sets the default value for the <see cref="MapLegendTitle.TitleSeparatorColor"/> property.
            /// </summary>
            public const string TitleSeparatorColor = "Gray";

            /// <summary>
            /// Sets the default font size.
            /// </summary>
            public static readonly string FontSizeDefaultValue = "8pt";

            /// <summary>
            /// Sets the default font weight.
            /// </summary>
            public static readonly string FontWeightDefaultValue = FontWeight.Bold.ToString();
        }

        /// <summary>
        /// Enums that defines whether and how the title in the <see cref="MapLegend"/> is displayed as a separated
        /// line from the map contents.
        /// </summary>
        public enum LegendTitleSeparator
        {
            /// <summary>
            /// The title does not have a separator line.
            /// </summary>
            None,
            /// <summary>
            /// The title has a single line separator.
            /// </summary>
            Line,
            /// <summary>
            /// The title has a single line and larger weight (thicker) separator.
            /// </summary>
            ThickLine,
            /// <summary>
            /// The title has a thinner, double line separator.
            /// </summary>
            DoubleLine,
            /// <summary>
            /// The title has a dashed line separator.
            /// </summary>
            DashLine,
            /// <summary>
            /// The title has a dotted line separator.
            /// </summary>
            DotLine,
            /// <summary>
            /// The title has a vertical gradient line separator.
            /// </summary>
            GradientLine,
            /// <summary>
            /// The title has a thick vertical gradient line separator.
            /// </summary>
            ThickGradientLine
        }

    }
}
