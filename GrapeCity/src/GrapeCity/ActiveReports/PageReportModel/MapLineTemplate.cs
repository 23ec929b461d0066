using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using GrapeCity.ActiveReports.Rdl;
using GrapeCity.Enterprise.Data.Expressions;

namespace GrapeCity.ActiveReports.PageReportModel
{
    /// <summary>
    /// Line template with a width and a label placement, both formulas.
    /// </summary>
    public sealed class MapLineTemplate : MapSpatialElementTemplate
    {
        ///<summary>Initializes MapLineTemplate with set default values.</summary>
        public MapLineTemplate()
        {
            // Width takes the string "3.75pt" and placement takes "Above", matching the
            // DefaultValue attributes.
            Width = MapLineTemplate.Defaults.Width;
            LabelPlacement = MapLineTemplate.Defaults.LabelPlacement.ToString();
        }

        /// <summary>
        /// Width of the map line.
        /// </summary>
        [ExpressionBaseType(typeof(Length))]
        [DefaultValue(Defaults.Width)]
        public ExpressionInfo Width { get; set; }

        /// <summary>
        /// Placement of the label relative to the map line.
        /// </summary>
        [ExpressionBaseType(typeof(LineLabelPlacement))]
        [DefaultValue(Defaults.LabelPlacement)]
        public ExpressionInfo LabelPlacement { get; set; }

        /// <summary>
        /// The new object shares the same Width and LabelPlacement formulas as this one; only these
        /// two values are carried over.
        /// </summary>
        public override object Clone()
        {
            var others = this;
            return new MapLineTemplate
            {
                Width = others.Width,
                LabelPlacement = others.LabelPlacement
            };
        }

        internal override IEnumerable<ExpressionInfo> GetExpressions()
        {
            // Base values come first, then width and placement.
            return base.GetExpressions().Concat(new[] { Width, LabelPlacement });
        }

        /// <summary>
        /// Constants used both in the constructor and in the DefaultValue attributes; change them
        /// together.
        /// </summary>
        public static class Defaults
        {
            public const string Width = "3.75pt";

            public const LineLabelPlacement LabelPlacement = LineLabelPlacement.Above;
        }

        ///<summary>Specifies the label placement of the map line in its space.</summary>
        public enum LineLabelPlacement
        {
            ///<summary>Places the map line label directly above the map line text in its space.</summary>
            Above,

            ///<summary>Places the map line label over the map line text in its space.</summary>
            Center,
            ///<summary>Places the map line label directly below the map line text in its space.</summary>
            Below,
        }
    }
}
