using System;
using System.Collections.Generic;
using System.ComponentModel;
using GrapeCity.ActiveReports.Rdl;
using GrapeCity.Enterprise.Data.Expressions;

namespace GrapeCity.ActiveReports.PageReportModel
{
    /// <summary>
    /// Represents the size of elements on the map (in terms of width and height).
    /// </summary>
    [Serializable]
    public sealed class MapSize
    {
        /// <summary>
        /// Width and height default to "20" and the unit to "Percentage". These same constants feed
        /// the DefaultValue attributes, so the defaults and attributes stay in step.
        /// </summary>
        internal const string DefaultWidth = "20";
        internal const string DefaultHeight = "20";
        internal const string DefaultUnit = "Percentage";

        /// <summary>
        /// Initializes a new instance of the <see cref="MapSize"/> class.
        /// </summary>
        public MapSize()
        {
            // Width and height are parsed as Float expressions. The unit below is built from plain
            // text and evaluated against MapUnit.
            Width = ExpressionInfo.Parse(DefaultWidth, ExpressionResultType.Float);
            Height = ExpressionInfo.Parse(DefaultHeight, ExpressionResultType.Float);
            // "Percentage" must stay a valid MapUnit name, since Unit's expression base type is
            // MapUnit.
            Unit = ExpressionInfo.FromString(DefaultUnit);
        }

        /// <summary>
        /// Gets or sets the width size of the map element.
        /// </summary>
        [ExpressionBaseType(typeof(double))]
        [DefaultValue(typeof(ExpressionInfo), MapSize.DefaultWidth)]
        public ExpressionInfo Width { get; set; }

        /// <summary>
        /// Gets or sets the height size of the map element.
        /// </summary>
        [ExpressionBaseType(typeof(double))]
        [DefaultValue(typeof(ExpressionInfo), MapSize.DefaultHeight)]
        public ExpressionInfo Height { get; set; }

        /// <summary>
        /// Gets or sets the size unit of the map element.
        /// </summary>
        [ExpressionBaseType(typeof(MapUnit))]
        [DefaultValue(typeof(ExpressionInfo), MapSize.DefaultUnit)]
        public ExpressionInfo Unit { get; set; }

        /// <summary>
        /// The three values always come out as width, height, unit, in that order.
        /// </summary>
        internal IEnumerable<ExpressionInfo> GetExpressions()
        {
            yield return Width;
            yield return Height;
            yield return Unit;
        }
    }
}
