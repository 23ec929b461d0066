using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using GrapeCity.ActiveReports.Rdl;
using GrapeCity.Enterprise.Data.Expressions;

namespace GrapeCity.ActiveReports.PageReportModel
{
    /// <summary>
    /// Represents a rule for a size range based on a field of the map.
    /// </summary>
    [ToolboxItem(false)]
    public sealed class MapSizeRule : MapAppearanceRule
    {
        /// <summary>
        /// The default value of the StartSize setting.
        /// </summary>
        public const string StartSizeDefaultValue = "5pt";

        /// <summary>
        /// The default value of the EndSize setting.
        /// </summary>
        public const string EndSizeDefaultValue = "30pt";

        /// <summary>
        /// Initializes a new instance of the <see cref="MapSizeRule"/> class.
        /// </summary>
        public MapSizeRule()
        {
            // The start and end sizes are Length text with units, "5pt" and "30pt", built from
            // strings rather than parsed as numbers.
            StartSize = ExpressionInfo.FromString(StartSizeDefaultValue);
            EndSize = ExpressionInfo.FromString(EndSizeDefaultValue);
        }

        /// <summary>
        /// Gets or sets the start size of the size range.
        /// </summary>
        [ExpressionBaseType(typeof(Length))]
        [DefaultValue(StartSizeDefaultValue)]
        public ExpressionInfo StartSize { get; set; }

        /// <summary>
        /// Gets or sets the end size of the size range.
        /// </summary>
        [ExpressionBaseType(typeof(Length))]
        [DefaultValue(EndSizeDefaultValue)]
        public ExpressionInfo EndSize { get; set; }

        /// <summary>
        /// Returns expressions of this rule.
        /// </summary>
        public override IEnumerable<ExpressionInfo> GetExpressions()
        {
            // Base rule expressions come first, then StartSize and EndSize.
            return base.GetExpressions().Concat(new[] {StartSize, EndSize});
        }
    }
}
