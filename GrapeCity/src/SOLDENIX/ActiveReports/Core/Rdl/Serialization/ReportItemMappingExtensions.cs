/*
 * Registers the element mappings shared by every report item type on an ElementMapBuilder. Name is
 * mapped as an XML attribute. Position, size, visibility, layer and the text expressions are
 * mapped as properties, each paired with its own coder or empty value.
 */
using System;
using System.Linq.Expressions;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.Enterprise.Data.Expressions;

namespace GrapeCity.ActiveReports.Core.Rdl.Serialization
{
	internal static class ReportItemMappingExtensions
	{
		/// <summary>
		/// Chains every call fluently and returns the final builder, so callers can append
		/// type-specific mappings afterward. T must derive from ReportItem and have a parameterless
		/// constructor.
		/// </summary>
		public static ElementMapBuilder<T> ReportItem<T>(this ElementMapBuilder<T> builder, RdlSerializationContext manager) where T : ReportItem, new()
		{
			return builder.Attr("Name", (Expression<Func<T, string>>)((T x) => x.Name)).Prop((Expression<Func<T, Length>>)((T x) => x.Left), PropertyCoders.LengthEmptyOrZero)
				.Prop((Expression<Func<T, Length>>)((T x) => x.Top), PropertyCoders.LengthEmptyOrZero)
				.Prop((Expression<Func<T, Length>>)((T x) => x.Width), PropertyCoders.LengthEmptyOrZero)
				.Prop((Expression<Func<T, Length>>)((T x) => x.Height), PropertyCoders.LengthEmptyOrZero)
				.Prop("Visibility", (Expression<Func<T, Visibility>>)((T x) => x.Visibility), PropertyCoders.Surrogate<Visibility>(manager, "Visibility"))
				.Prop((Expression<Func<T, string>>)((T x) => x.LayerName), PropertyCoders.String("default"))
				.Prop((Expression<Func<T, ExpressionInfo>>)((T x) => x.Bookmark), ExpressionInfo.EmptyString)
				.Prop((Expression<Func<T, ExpressionInfo>>)((T x) => x.Label), ExpressionInfo.EmptyString)
				.Prop((Expression<Func<T, ExpressionInfo>>)((T x) => x.ToolTip), ExpressionInfo.EmptyString);
		}
	}
}
