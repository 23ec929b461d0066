using System;
using System.Collections.Generic;
using System.Linq;
using GrapeCity.ActiveReports.Core.Rdl.Serializers;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Rdl.Json.Common;
using GrapeCity.Enterprise.Data.Expressions;
using Action = GrapeCity.ActiveReports.PageReportModel.Action;

namespace GrapeCity.ActiveReports.Core.Rdl.Persistence.Json
{
	/// <summary>
	/// Contains implementors of <see cref="JsonCoder{T}"/> for most report classes and all report collections.
	/// </summary>
	/// <remarks>
	/// Report object models contain a lot of C# objects. So quite a number of coders are required to translate
	/// these into Json.
	/// </remarks>
	public static class JsonReportCoders
	{
		/// <summary>
		/// The coder for the <see cref="Length"/> class.
		/// </summary>
		public static readonly JsonCoder<Length>
			Length = new JsonCoder<Length>(info => JsonCoders.String.Encode(info.ToString()), variant => (Length)JsonCoders.String.Decode(variant));

		/// <summary>
		/// The coder for the <see cref="Length"/> class which will leave out a zero or invalid length.
		/// </summary>
		public static readonly JsonCoder<Length>
			LengthDefZero = new JsonCoder<Length>(
				x => x.IsValid && !x.IsZero ? JsonCoders.String.Encode(x.ToString()) : (IJsonVariant)JsonLiteral.Undefined,
				x => x is JsonNullVariant ? GrapeCity.ActiveReports.PageReportModel.Length.Zero : (Length)JsonCoders.String.Decode(x)
			);

		/// <summary>
		/// The coder for <see cref="ExpressionInfo"/> which will leave out a missing, empty or inherited expression,
		/// and read a null value as the empty expression.
		/// </summary>
		public static readonly JsonCoder<ExpressionInfo>
			ExpressionDefEmpty = new JsonCoder<ExpressionInfo>(
				x => x != null && !x.IsEmptyString && !x.IsInheritedValue() ? JsonCoders.String.Encode(x.ToString()) : (IJsonVariant)JsonLiteral.Undefined,
				x => x is JsonNullVariant ? ExpressionInfo.EmptyString : (ExpressionInfo)JsonCoders.String.Decode(x)
			);

		/// <summary>
		/// The coder for the <see cref="ExpressionInfo"/> class.
		/// </summary>
		public static readonly JsonCoder<ExpressionInfo>
			Expression = new JsonCoder<ExpressionInfo>(info => JsonCoders.String.Encode(info.ToString()), variant => (ExpressionInfo)JsonCoders.String.Decode(variant));

		/// <summary>
		/// The coder for a collection of <see cref="ExpressionInfo"/>.
		/// </summary>
		public static readonly JsonCoder<IList<ExpressionInfo>> Expressions =
			new JsonCoder<IList<ExpressionInfo>>(
				collection => new JsonArray(collection.ToArray().Select(info => Expression.Encode(info)).ToArray()),
				variant =>
				{
					// A JSON null means an absent list, so it decodes to an empty list rather than
					// null; callers can always add to the result.
					if (variant is JsonNullVariant)
					{
						return new List<ExpressionInfo>();
					}
					// Each item goes through the plain Expression coder, so array order is kept
					// and an empty array also gives an empty list.
					if (variant is JsonArray array)
					{
						// A fresh List is returned instead of the decoded sequence so the caller
						// gets a mutable list that no longer depends on the JSON array.
						var list = new List<ExpressionInfo>();
						// Every item is decoded here, so a non-string element fails inside
						// Expression.Decode rather than being skipped.
						list.AddRange(array.Items.Select(info => Expression.Decode(info)));
						return list;
					}
					// Any other variant, such as a single string or an object, is rejected instead
					// of being wrapped as a one-item list; the message names the variant type it
					// received.
					throw new FormatException("Array value expected, but was " + variant.GetType().Name);
				});

		/// <summary>
		/// The coder for a <see cref="Filter"/>.
		/// </summary>
		public static readonly JsonCoder<Filter>
			FilterCoder = new JsonObjectCoderBuilder<Filter>()
				.Prop(x => x.FilterExpression, ExpressionDefEmpty)
				.Prop(x => x.FilterValues, Expressions)
				.Prop(x => x.Operator, JsonCoders.Enum<FilterOperator>())
				.End();

		/// <summary>
		/// The coder for a <see cref="InteractiveFilter"/>.
		/// </summary>
		public static readonly JsonCoder<InteractiveFilter> InteractiveFilterCoder =
			new JsonObjectCoderBuilder<InteractiveFilter>()
				.Prop(x => x.Expression, ExpressionDefEmpty)
				.Prop(x => x.DisplayName, JsonCoders.StringDefEmpty)
				.Prop(x => x.Controls, JsonCoders.Default(JsonCoders.Enum<FilterControls>(), FilterControls.Auto))
				.End();

		/// <summary>
		/// The coder for a <see cref="Grouping"/>.
		/// </summary>
		public static readonly JsonCoder<Grouping>
			GroupingCoder = new JsonObjectCoderBuilder<Grouping>()
				.Prop(x => x.Name, JsonCoders.StringDefEmpty)
				.Prop(x => x.Filters, JsonCoders.ListDefEmpty(FilterCoder))
				.Prop(x => x.GroupExpressions, Expressions)
				.Prop(x => x.Label, ExpressionDefEmpty)
				.Prop(x => x.DataCollectionName, JsonCoders.StringDefEmpty)
				.Prop(x => x.DataElementName, JsonCoders.StringDefEmpty)
				.Prop(x => x.DataElementOutput, JsonCoders.Default(JsonCoders.Enum<DataElementOutput>(), DataElementOutput.Auto))
				.End();

		/// <summary>
		/// The coder for a <see cref="SortBy"/>.
		/// </summary>
		public static readonly JsonCoder<SortBy>
			SortByCoder = new JsonObjectCoderBuilder<SortBy>()
				.Prop("Direction", x => x.Direction, JsonCoders.Default(JsonCoders.Enum<SortByDirection>(), SortByDirection.Ascending))
				.Prop("Value", x => x.SortExpression, ExpressionDefEmpty)
				.End();

		/// <summary>
		/// The coder for a <see cref="Parameter"/> for a dataset.
		/// </summary>
		public static readonly JsonCoder<Parameter>
			DataSetParameterCoder = new JsonObjectCoderBuilder<Parameter>()
				.Prop(x => x.Name, JsonCoders.StringDefEmpty)
				.Prop(x => x.Value, ExpressionDefEmpty)
				.End();

		/// <summary>
		/// The coder for a <see cref="Parameter"/> for an <see cref="Action"/>.
		/// </summary>
		public static readonly JsonCoder<Parameter>
			ActionParameterCoder = new JsonObjectCoderBuilder<Parameter>()
				.Prop(x => x.Name, JsonCoders.StringDefEmpty)
				.Prop(x => x.Omit, JsonCoders.Default(Expression, ExpressionInfo.FalseConst))
				.Prop(x => x.Value, ExpressionDefEmpty)
				.End();

		/// <summary>
		/// The coder for a <see cref="Parameter"/> for a <see cref="Drillthrough"/>.
		/// </summary>
		public static readonly JsonCoder<Parameter>
			DrillThroughParameterCoder = new JsonObjectCoderBuilder<Parameter>()
				.Prop("ParameterName", x => x.Name, JsonCoders.StringDefEmpty)
				.Prop(x => x.Omit, JsonCoders.Default(Expression, ExpressionInfo.FalseConst))
				.Prop(x => x.Value, ExpressionDefEmpty)
				.End();

		/// <summary>
		/// The coder for a <see cref="Drillthrough"/>.
		/// </summary>
		public static readonly JsonCoder<Drillthrough>
			DrillthroughCoder = new JsonObjectCoderBuilder<Drillthrough>()
				.Prop(x => x.Parameters, JsonCoders.CollectionDefEmpty<Parameter, ParameterCollection>(DrillThroughParameterCoder))
				.Prop(x => x.ReportName, ExpressionDefEmpty)
				.End();

		/// <summary>
		/// The coder for a <see cref="ApplyParameter"/> for a <see cref="ApplyParametersAction"/>.
		/// </summary>
		public static readonly JsonCoder<ApplyParameter>
			ApplyParameterCoder = new JsonObjectCoderBuilder<ApplyParameter>()
				.Prop(x => x.Name, JsonCoders.StringDefEmpty)
				.Prop(x => x.Type, JsonCoders.Default(JsonCoders.Enum<ApplyParameterType>(), ApplyParameterType.Set))
				.Prop(x => x.Value, JsonCoders.Default(Expression, null))
				.End();

		/// <summary>
		/// The coder for a <see cref="ApplyParametersAction"/> in a <see cref="Action"/>.
		/// </summary>
		public static readonly JsonCoder<ApplyParametersAction>
			ApplyParametersActionCoder = new JsonObjectCoderBuilder<ApplyParametersAction>()
				.Prop(x => x.Parameters,
					JsonCoders.CollectionDefEmpty<ApplyParameter, ApplyParametersCollection>(ApplyParameterCoder))
				.Prop(x => x.TargetBookmark, ExpressionDefEmpty)
				.End();

		/// <summary>
		/// The coder for a <see cref="Action"/>.
		/// </summary>
		public static readonly JsonCoder<Action>
			ActionCoder = new JsonObjectCoderBuilder<Action>()
				.Prop(x => x.BookmarkLink, ExpressionDefEmpty)
				.Prop(x => x.Drillthrough, JsonCoders.Optional(DrillthroughCoder))
				.Prop(x => x.Hyperlink, ExpressionDefEmpty)
				.Prop(x => x.ApplyParameters, JsonCoders.Default(ApplyParametersActionCoder, null))
				.End();

		/// <summary>
		/// The coder for a <see cref="CustomPropertyDefinition"/>.
		/// </summary>
		public static readonly JsonCoder<CustomPropertyDefinition>
			CustomPropertyDefinitionCoder = new JsonObjectCoderBuilder<CustomPropertyDefinition>()
				.Prop(x => x.Name, JsonCoders.StringDefEmpty)
				.Prop(x => x.Value, ExpressionDefEmpty)
				.End();
	}
}
