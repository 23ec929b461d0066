/*
 * Extension that adds the properties every report item shares, in a fixed order, before any
 * type-specific properties chained after it.
 */
using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Core.Rdl.Serialization
{
    internal static class ReportItemCoders
    {
        public static ObjectCoderBuilder<T> ReportItem<T>(this ObjectCoderBuilder<T> coder, string typeName) where T : ReportItem, new()
        {
            // "Type" always encodes the typeName argument, and its setter discards the decoded
            // value. Position and size encode a zero as Undefined, LayerName is passed to
            // Coders.Default with "default", and Visibility is wrapped with Coders.Optional.
            return coder.Prop("Type", Coders.String, item => typeName, (item, value) =>
            {
            }).Prop(x => x.Name, Coders.String).Prop(x => x.Left, CommonCoders.LengthDefZero).Prop(x => x.Top, CommonCoders.LengthDefZero).Prop(x => x.Width, CommonCoders.LengthDefZero).Prop(x => x.Height, CommonCoders.LengthDefZero).Prop(x => x.ZIndex, Coders.IntDefZero).Prop(x => x.DataElementName, Coders.StringDefEmpty).Prop(x => x.LayerName, Coders.Default(Coders.String, "default")).Prop(x => x.Bookmark, CommonCoders.ExpressionDefEmpty).Prop(x => x.ToolTip, CommonCoders.ExpressionDefEmpty).Prop(x => x.Label, CommonCoders.ExpressionDefEmpty).Prop(x => x.Visibility, Coders.Optional(VisibilityCoder));
        }
        /// <summary>
        /// Hidden is passed to Coders.Default with the expression "false", and ToggleItem uses the
        /// empty-string default.
        /// </summary>
        private static readonly Coder2<Visibility> VisibilityCoder = new ObjectCoderBuilder<Visibility>().Prop(x => x.Hidden, Coders.Default(CommonCoders.Expression, (GrapeCity.Enterprise.Data.Expressions.ExpressionInfo)"false")).Prop(x => x.ToggleItem, Coders.StringDefEmpty).End();
    }
}
