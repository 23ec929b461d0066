using System;
using System.ComponentModel;
using System.Collections.Generic;
using System.Drawing.Design;
using GrapeCity.ActiveReports.Rdl;
using GrapeCity.Enterprise.Data.Expressions;

namespace GrapeCity.ActiveReports.PageReportModel
{
    /// <summary>
    /// Position of the map within the viewport; by default the top-left corner, measured in
    /// percent.
    /// </summary>
    [Serializable]
    public sealed class MapLocation
    {
        public MapLocation()
        {
            // "0" matches Defaults.Left and Defaults.Top and the DefaultValue attributes.
            Left = ExpressionInfo.Parse("0", ExpressionResultType.Float);
            Top = ExpressionInfo.Parse("0", ExpressionResultType.Float);
            // Unit is built from the enum's name, so here it holds the text "Percentage".
            Unit = ExpressionInfo.FromString(MapUnit.Percentage.ToString());
        }

        /// <summary>
        /// Horizontal position of the map relative to the viewport.
        /// </summary>
        [ExpressionBaseType(typeof(double))]
        [DefaultValue("0")]
        public ExpressionInfo Left { get; set; }

        /// <summary>
        /// Vertical position of the map relative to the viewport.
        /// </summary>
        [ExpressionBaseType(typeof(double))]
        [DefaultValue("0")]
        public ExpressionInfo Top { get; set; }

        /// <summary>
        /// Unit of the position values.
        /// </summary>
        [ExpressionBaseType(typeof(MapUnit))]
        [DefaultValue(MapUnit.Percentage)]
        public ExpressionInfo Unit { get; set; }

        /// <summary>
        /// Always yields exactly three values, in the order Left, Top, Unit.
        /// </summary>
        internal IEnumerable<ExpressionInfo> GetExpressions()
        {
            yield return Left;
            yield return Top;
            yield return Unit;
        }

        ///<summary>Represents the default values for the MapLocation parameters.</summary>
        public static class Defaults
        {
            ///<summary>Represents the default value for the Left expression.</summary>
            public const string Left = "0";
            ///<summary>Represents the default value for the Top expression.</summary>
            public const string Top = "0";
            ///<summary>Represents the default value for the Unit expression.</summary>
            public const MapUnit Unit = MapUnit.Percentage;
        }
    }
}
