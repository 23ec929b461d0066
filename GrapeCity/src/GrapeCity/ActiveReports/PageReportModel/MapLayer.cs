using System.Collections.Generic;
using GrapeCity.ActiveReports.Rdl;
using GrapeCity.Enterprise.Data.Expressions;

namespace GrapeCity.ActiveReports.PageReportModel
{
    /// <summary>
    /// A subclass of this class can be used to define a layer to the map.
    /// </summary>
    public abstract class MapLayer
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="MapLayer"/> class.
        /// </summary>
        protected MapLayer()
        {
        // The zoom limits and transparency are parsed as float expressions, and these strings
        // match the constants in Defaults and the DefaultValue attributes. If one changes, the
        // others must change too, or serialization may treat a value as not being the default.
        MinimumZoom = ExpressionInfo.Parse("50", ExpressionResultType.Float);
        MaximumZoom = ExpressionInfo.Parse("200", ExpressionResultType.Float);
        // "Visible" is stored as plain text and is expected to match a MapVisibilityMode name.
        VisibilityMode = ExpressionInfo.FromString("Visible");
        Transparency = ExpressionInfo.Parse("0", ExpressionResultType.Float);
        }

        /// <summary>
        /// Gets or sets the name of the map layer.
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// Gets or sets a <see cref="ExpressionInfo"/> object referring to an
        /// expression that evaluates to the visibility mode of the map layer.
        /// </summary>
        [ExpressionBaseType(typeof(MapVisibilityMode))]
        [System.ComponentModel.DefaultValue(typeof(ExpressionInfo), "Visible")]
        public ExpressionInfo VisibilityMode { get; set; }

        /// <summary>
        /// Gets or sets a <see cref="ExpressionInfo"/> object referring to an
        /// expression that evaluates to the minimum zoom level at which the map layer is visible.
        /// </summary>
        [ExpressionBaseType(typeof(double))]
        [System.ComponentModel.DefaultValue(typeof(ExpressionInfo), "50")]
        public ExpressionInfo MinimumZoom { get; set; }

        /// <summary>
        /// Gets or sets a <see cref="ExpressionInfo"/> object referring to an
        /// expression that evaluates to the maximum zoom level at which the map layer is visible.
        /// </summary>
        [ExpressionBaseType(typeof(double))]
        [System.ComponentModel.DefaultValue(typeof(ExpressionInfo), "200")]
        public ExpressionInfo MaximumZoom { get; set; }

        /// <summary>
        /// Gets or sets a <see cref="ExpressionInfo"/> object referring to an
        /// expression that evaluates to the transparency level for the map layer.
        /// </summary>
        [ExpressionBaseType(typeof(double))]
        [System.ComponentModel.DefaultValue(typeof(ExpressionInfo), "0")]
        public ExpressionInfo Transparency { get; set; }

        /// <summary>
        /// Subclasses override this and may add their own expressions. The four base expressions
        /// are yielded even when null.
        /// </summary>
        internal virtual IEnumerable<ExpressionInfo> GetExpressions()
        {
            yield return VisibilityMode;
            yield return MinimumZoom;
            yield return MaximumZoom;
            yield return Transparency;
        }

        /// <summary>
        /// Class with default values of the <see cref="MapLayer"/> object's properties.
        /// </summary>
        public static class Defaults
        {
            /// <summary>
            /// Defines the maximum zoom level at which the map layer is visible.
            /// </summary>
            public const string MaximumZoom = "200";

            /// <summary>
            /// Defines the minimum zoom level at which the map layer is visible.
            /// </summary>
            public const string MinimumZoom = "50";

            /// <summary>
            /// Defines the visibility mode: always visible or visible at specific zoom levels.
            /// </summary>
            public const string Visibility = "Visible";

            /// <summary>
            /// Defines the transparency level for the map.
            /// </summary>
            public const string Transparency = "0";
        }
    }
}
