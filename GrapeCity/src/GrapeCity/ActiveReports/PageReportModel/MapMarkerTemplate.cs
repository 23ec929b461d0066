/*
 * A point template that also carries a marker; the constructor leaves MapMarker null, so the
 * marker is optional.
 */
using System.Collections.Generic;
using System.Drawing.Design;
using System.Linq;
using GrapeCity.Enterprise.Data.Expressions;

namespace GrapeCity.ActiveReports.PageReportModel
{
    public sealed class MapMarkerTemplate : MapPointTemplate
    {
        public MapMarkerTemplate()
        {
        }

        public MapMarker MapMarker { get; set; }

        public override object Clone()
        {
            var others = this;
            // Size and LabelPlacement are copied from this instance, while the marker is cloned so
            // the copy owns its own MapMarker.
            return new MapMarkerTemplate
            {
                Size = others.Size,
                LabelPlacement = others.LabelPlacement,
                MapMarker = others.MapMarker == null ? null : (MapMarker) others.MapMarker.Clone()
            };
        }

        internal override IEnumerable<ExpressionInfo> GetExpressions()
        {
            var expressions = base.GetExpressions();
            // Without a marker, only the base template's expressions are returned.
            if (MapMarker != null)
                expressions = expressions.Concat(MapMarker.GetExpressions());

            return expressions;
        }
    }
}
