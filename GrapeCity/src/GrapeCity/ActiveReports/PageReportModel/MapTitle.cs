using System.Collections.Generic;
using System.Linq;
using GrapeCity.ActiveReports.Rdl;
using GrapeCity.Enterprise.Data.Expressions;

namespace GrapeCity.ActiveReports.PageReportModel
{
    /// <summary>
    /// A title of a map: a named dockable subitem showing a text at an angle (written from its
    /// callers: Map.MapTitles, MapReportSerializer, MapTitleItem and ReportBuilder).
    /// </summary>
    public sealed class MapTitle : MapDockableSubItem
    {
        /// <summary>
        /// Gets or sets the name of the title.
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// Specifies the text of the title.
        /// </summary>
        [ExpressionBaseType(typeof(string))]
        public ExpressionInfo Text { get; set; }

        /// <summary>
        /// Specifies the angle of the title's text, in degrees.
        /// </summary>
        [ExpressionBaseType(typeof(double))]
        public ExpressionInfo Angle { get; set; }

        /// <summary>
        /// Specifies the offset of the text's shadow.
        /// </summary>
        [ExpressionBaseType(typeof(Length))]
        public ExpressionInfo TextShadowOffset { get; set; }

        /// <inheritdoc/>
        internal override IEnumerable<ExpressionInfo> GetExpressions() => base.GetExpressions().Concat(new[] { Text, Angle, TextShadowOffset });
    }
}
