using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using GrapeCity.ActiveReports.Rdl;
using GrapeCity.Enterprise.Data.Expressions;
using GrapeCity.ActiveReports.Core.Rdl.Serialization;

namespace GrapeCity.ActiveReports.PageReportModel
{
    /// <summary>
    /// Grid lines drawn over a map, with their style, visibility, spacing and axis labels, each
    /// kept as an expression.
    /// </summary>
    public sealed class MapGridLines
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="MapGridLines"/> class.
        /// </summary>
        public MapGridLines()
        {
            // A new Style is created here so the default border color, label color and font size
            // below have an object to land on.
            Style = new Style();
            Style.BorderColor.Default = Defaults.BorderColor;
            Style.Color = Defaults.LabelColor;
            Style.FontSize = Defaults.FontSize;
            // The defaults are written through bool.ToString, so the stored text is "False", not a
            // lowercase literal.
            Hidden = ExpressionInfo.FromString(false.ToString());
            ShowLabels = ExpressionInfo.FromString(false.ToString());
            LabelPosition = ExpressionInfo.FromString(LabelPositionType.Near.ToString());
            // NaN is formatted with the invariant culture so the text parses as a float on any
            // machine culture; NaN stands for an automatic interval, as the Defaults comment says.
            Interval = ExpressionInfo.Parse(double.NaN.ToString(CultureInfo.InvariantCulture), ExpressionResultType.Float);
        }

        /// <summary>
        /// The setter accepts null, and GetExpressions skips the style's expressions when it is
        /// null.
        /// </summary>
        public Style Style { get; set; }

        /// <summary>
        /// Gets or sets a <see cref="ExpressionInfo"/> object referring to an
        /// expression that determines whether gridlines are visible. True
        /// hides gridlines; false shows gridlines.
        /// </summary>
        [ExpressionBaseType(typeof(bool))]
        [System.ComponentModel.DefaultValue(false)]
        public ExpressionInfo Hidden { get; set; }

        /// <summary>
        /// Gets or sets a <see cref="ExpressionInfo"/> object referring to an
        /// expression that evaluates to a float value, is the distance between
        /// each gridline.
        /// </summary>
        [ExpressionBaseType(typeof(double))]
        [System.ComponentModel.DefaultValue(double.NaN)]
        public ExpressionInfo Interval { get; set; }

        /// <summary>
        /// Gets or sets a <see cref="ExpressionInfo"/> object referring to an
        /// expression that evaluates to a boolean value. If true, axis labels
        /// are visible.
        /// </summary>
        [ExpressionBaseType(typeof(bool))]
        [System.ComponentModel.DefaultValue(false)]
        public ExpressionInfo ShowLabels { get; set; }

        /// <summary>
        /// Gets or sets a <see cref="ExpressionInfo"/> object referring to an
        /// expression that determines where the labels are positioned.
        /// </summary>
        [ExpressionBaseType(typeof(LabelPositionType))]
        [System.ComponentModel.DefaultValue(LabelPositionType.Near)]
        public ExpressionInfo LabelPosition { get; set; }

        /// <summary>
        /// Gets expressions in this item.
        /// </summary>
        /// <returns>
        /// A sequence of <see cref="ExpressionInfo"/> objects representing expressions in this item.
        /// </returns>
        internal IEnumerable<ExpressionInfo> GetExpressions()
        {
            // The four grid line expressions come first and the style's follow. They are yielded
            // even when null.
            yield return LabelPosition;
            yield return ShowLabels;
            yield return Interval;
            yield return Hidden;
            // The style may have been set to null after construction, so it is checked before its
            // expressions are read.
            if (Style != null)
                foreach (var expression in ((IExpressionSource)Style).GetExpressions())
                {
                    yield return expression;
                }
        }

        /// <summary>
        /// Class with default values of the <see cref="MapGridLines"/> properties.
        /// </summary>
        public static class Defaults
        {
            /// <summary>
            /// Position where the axis labels should appear.
            /// </summary>
            public const LabelPositionType LabelPosition = LabelPositionType.Near;

            /// <summary>
            /// Distance between each gridline. Double.Nan means Auto.
            /// </summary>
            public const double Interval = double.NaN;

            /// <summary>
            /// Gridlines are hidden. True will hide gridlines, and false will show gridlines.
            /// </summary>
            public const bool Hidden = false;

            /// <summary>
            /// Axis labels are visible.
            /// </summary>
            public const bool ShowLabels = false;

            /// <summary>
            /// Default border color of the gridlines.
            /// </summary>
            public static readonly string BorderColor = "#c08080ff";

            /// <summary>
            /// Default label color of the gridlines.
            /// </summary>
            public static readonly string LabelColor = "#c08080ff";

            /// <summary>
            /// Default font size of the gridlines.
            /// </summary>
            public static readonly string FontSize = "8pt";
        }

        /// <summary>
        /// Enumerates the label position of the gridlines.
        /// </summary>
        public enum LabelPositionType
        {
            /// <summary>
            /// Near causes the labels a little way in from min or very near max.
            /// </summary>
            Near,

            /// <summary>
            /// OneQuarter causes the labels at 25% into the range.
            /// </summary>
            OneQuarter,

            /// <summary>
            /// Center causes the labels at the center of the range.
            /// </summary>
            Center,

            /// <summary>
            /// ThreeQuarters causes the labels at 75% into the range.
            /// </summary>
            ThreeQuarters,

            /// <summary>
            /// Far causes the labels near to min and a little way in from max.
            /// </summary>
            Far
        }
    }
}
