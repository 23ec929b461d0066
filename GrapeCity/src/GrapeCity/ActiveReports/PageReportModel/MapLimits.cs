using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing.Design;
using GrapeCity.ActiveReports.Rdl;
using GrapeCity.Enterprise.Data.Expressions;

namespace GrapeCity.ActiveReports.PageReportModel
{
    /// <summary>
    /// Holds the four bounds of the map view; each bound is a formula evaluated as a floating-point
    /// number.
    /// </summary>
    public sealed class MapLimits
    {
        /// <summary>
        /// NaN marks a bound as not set, so zero stays usable as a real bound.
        /// </summary>
        public const double LimitDefaultValue = double.NaN;

        ///<summary>Initializes MapLimits with set default values.</summary>
        public MapLimits()
        {
            // The invariant culture makes NaN format as "NaN" under every thread culture, so the
            // parsed formula matches the DefaultValue attributes below.
            MinimumX = ExpressionInfo.Parse(LimitDefaultValue.ToString(System.Globalization.CultureInfo.InvariantCulture), ExpressionResultType.Float);
            MinimumY = ExpressionInfo.Parse(LimitDefaultValue.ToString(System.Globalization.CultureInfo.InvariantCulture), ExpressionResultType.Float);
            MaximumX = ExpressionInfo.Parse(LimitDefaultValue.ToString(System.Globalization.CultureInfo.InvariantCulture), ExpressionResultType.Float);
            MaximumY = ExpressionInfo.Parse(LimitDefaultValue.ToString(System.Globalization.CultureInfo.InvariantCulture), ExpressionResultType.Float);
        }

        /// <summary>
        /// The lower bound of the map on the x-axis.
        /// </summary>
        [ExpressionBaseType(typeof(double))]
        [DefaultValue(double.NaN)]
        public ExpressionInfo MinimumX { get; set; }

        /// <summary>
        /// The lower bound of the map on the y-axis.
        /// </summary>
        [ExpressionBaseType(typeof(double))]
        [DefaultValue(double.NaN)]
        public ExpressionInfo MinimumY { get; set; }

        /// <summary>
        /// The upper bound of the map on the x-axis.
        /// </summary>
        [ExpressionBaseType(typeof(double))]
        [DefaultValue(double.NaN)]
        public ExpressionInfo MaximumX { get; set; }

        /// <summary>
        /// The upper bound of the map on the y-axis.
        /// </summary>
        [ExpressionBaseType(typeof(double))]
        [DefaultValue(double.NaN)]
        public ExpressionInfo MaximumY { get; set; }

        /// <summary>
        /// Yields the four bounds in fixed order, with no null check, so a bound set to null is
        /// passed on as null.
        /// </summary>
        internal IEnumerable<ExpressionInfo> GetExpressions()
        {
            yield return MinimumX;
            yield return MinimumY;
            yield return MaximumX;
            yield return MaximumY;
        }
    }
}
