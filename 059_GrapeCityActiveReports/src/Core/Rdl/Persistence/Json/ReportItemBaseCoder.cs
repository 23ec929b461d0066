/*
 * Adds the fields shared by every ReportItem to a JSON object coder for any ReportItem subtype, so
 * each item converter only describes its own extra properties.
 */
using System;
using System.Linq.Expressions;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.Enterprise.Data.Expressions;

namespace GrapeCity.ActiveReports.Core.Rdl.Persistence.Json
{
	public static class ReportItemBaseCoder
	{
		/// <summary>
		/// Visibility is coded as a nested object, with Hidden paired with the expression default
		/// "False" and ToggleItem with an empty-string default.
		/// </summary>
		private static readonly JsonCoder<Visibility> VisibilityCoder = new JsonObjectCoderBuilder<Visibility>()
			.Prop(x => x.Hidden, JsonCoders.Default<ExpressionInfo>(JsonReportCoders.Expression, "False"), null)
			.Prop(x => x.ToggleItem, JsonCoders.StringDefEmpty, null)
			.End();

		public static JsonObjectCoderBuilder<T> ReportItem<T> (this JsonObjectCoderBuilder<T> coder, string typeName) where T:ReportItem, new()
		{
			// Type is output-only: its getter always yields typeName and the setter ignores the
			// value read. The other properties map to ReportItem members, with LayerName paired
			// with the default "default" and Visibility wrapped as optional.
			return coder
				.Prop("Type", JsonCoders.String, _ => typeName, (_, __) => { }, null)
				.Prop(x => x.Name, JsonCoders.String, null)
				.Prop(x => x.Left, JsonReportCoders.LengthDefZero, null)
				.Prop(x => x.Top, JsonReportCoders.LengthDefZero, null)
				.Prop(x => x.Width, JsonReportCoders.LengthDefZero, null)
				.Prop(x => x.Height, JsonReportCoders.LengthDefZero, null)
				.Prop(x => x.ZIndex, JsonCoders.IntDefZero, null)
				.Prop(x => x.DataElementName, JsonCoders.StringDefEmpty, null)
				.Prop(x => x.LayerName, JsonCoders.Default<string>(JsonCoders.String, "default"), null)
				.Prop(x => x.Bookmark, JsonReportCoders.ExpressionDefEmpty, null)
				.Prop(x => x.ToolTip, JsonReportCoders.ExpressionDefEmpty, null)
				.Prop(x => x.Label, JsonReportCoders.ExpressionDefEmpty, null)
				.Prop(x => x.Visibility, JsonCoders.Optional(VisibilityCoder), null);
		}
	}
}
