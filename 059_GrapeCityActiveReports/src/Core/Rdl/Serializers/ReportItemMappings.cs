/*
 * Registers the members shared by every report item on a serializer TypeBuilder and returns that
 * same builder so type-specific mappings can keep chaining. Name is mapped through Attr; position,
 * size, visibility, layer and the three expression members are mapped through Prop, each with a
 * coder or, for visibility, the import manager.
 */
using System;
using System.Linq.Expressions;
using System.Text.Json;
using GrapeCity.ActiveReports.Core.Rdl.Persistence.Xml;
using GrapeCity.ActiveReports.Core.Rdl.Seralization.Common;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.Enterprise.Data.Expressions;

namespace GrapeCity.ActiveReports.Core.Rdl.Serializers
{
	internal static class ReportItemMappings
	{
		public static SerializerBuilder.TypeBuilder<T> ReportItem<T>(
			this SerializerBuilder.TypeBuilder<T> builder, ImportManager manager) where T : ReportItem, new()
		{
			return builder
				.Attr("Name", (Expression<Func<T, string>>)(x => x.Name))
				.Prop((Expression<Func<T, Length>>)(x => x.Left), LengthCoder.Length.Default.EmptyOrZero)
				.Prop((Expression<Func<T, Length>>)(x => x.Top), LengthCoder.Length.Default.EmptyOrZero)
				.Prop((Expression<Func<T, Length>>)(x => x.Width), LengthCoder.Length.Default.EmptyOrZero)
				.Prop((Expression<Func<T, Length>>)(x => x.Height), LengthCoder.Length.Default.EmptyOrZero)
				.Prop("Visibility", (Expression<Func<T, Visibility>>)(x => x.Visibility), manager, null)
				.Prop((Expression<Func<T, string>>)(x => x.LayerName), Coders.String("default"))
				.Prop((Expression<Func<T, ExpressionInfo>>)(x => x.Bookmark),
					ExpressionCoder.Expression.Default.EmptyString)
				.Prop((Expression<Func<T, ExpressionInfo>>)(x => x.Label),
					ExpressionCoder.Expression.Default.EmptyString)
				.Prop((Expression<Func<T, ExpressionInfo>>)(x => x.ToolTip),
					ExpressionCoder.Expression.Default.EmptyString);
		}
	}
}
