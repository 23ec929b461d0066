/*
 * Produces value-cell expressions that show an aggregate as a share of a wider scope. The cell's
 * own aggregate is divided by a CrossAggregate call over a chosen row scope and column scope.
 * GetArgumentsForCrossAggregationExpression picks those two scope names from a
 * CrossAggregationArguments snapshot, depending on the display type. Create then builds the text,
 * using AggregationExpressionBuilder2 for both the function name and the field reference.
 * Undefined display or aggregate values give empty strings at both steps.
 */
using System;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	internal static class CrossAggregationExpressionBuilder
	{
		internal static string Create(
			GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels.Grouping.TablixValues.TypeMappers.DisplayType displayType,
			GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels.Grouping.TablixValues.TypeMappers.AggregateType aggregateType,
			string fieldName,
			string rowParentName,
			string columnParentName)
		{
			return CreateCrossAggregationExpression(displayType, aggregateType, fieldName, rowParentName, columnParentName);
		}

		/// <summary>
		/// The aggregate function is passed as a quoted name, not called. Example: ("Amount",
		/// "Sum", "Region", "Year") gives CrossAggregate(Fields!Amount.Value, "Sum", "Region",
		/// "Year").
		/// </summary>
		private static string CreateCrossAggregationExpression(string expression, string methodName, string rowParentName, string columnParentName)
		{
			return "CrossAggregate(" + AggregationExpressionBuilder2.CreateDefaultExpression(expression, false) + ", \"" + methodName + "\", \"" + rowParentName + "\", \"" + columnParentName + "\")";
		}

		/// <summary>
		/// This method is responsible for generating static cross aggregation for different
		/// display types
		/// </summary>
		/// <param name="displayType">DisplayType</param>
		/// <param name="aggregateType">AggregateType</param>
		/// <param name="fieldName">the field name</param>
		/// <param name="rowParentName">scope name for row dimension</param>
		/// <param name="columnParentName">scope name for column dimension</param>
		/// <returns>a string representing the cross aggregation</returns>
		private static string CreateCrossAggregationExpression(
			GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels.Grouping.TablixValues.TypeMappers.DisplayType displayType,
			GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels.Grouping.TablixValues.TypeMappers.AggregateType aggregateType,
			string fieldName,
			string rowParentName,
			string columnParentName)
		{
			// Enum.IsDefined rejects integers cast to either enum that match no declared member.
			if (!Enum.IsDefined(typeof(GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels.Grouping.TablixValues.TypeMappers.DisplayType), displayType) ||
				!Enum.IsDefined(typeof(GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels.Grouping.TablixValues.TypeMappers.AggregateType), aggregateType))
			{
				return string.Empty;
			}

			// An aggregate type with no mapping gives an empty name here, and then the wrapped
			// call below is empty as well.
			string functionName = AggregationExpressionBuilder2.GetAggregationMethodName(aggregateType);
			string functionNameWithFields = AggregationExpressionBuilder2.CreateAggregationExpression(functionName, fieldName);

			switch (displayType)
			{
				case GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels.Grouping.TablixValues.TypeMappers.DisplayType.None:
					return "=" + functionNameWithFields;
				case GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels.Grouping.TablixValues.TypeMappers.DisplayType.RowTotal:
				case GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels.Grouping.TablixValues.TypeMappers.DisplayType.ColumnTotal:
				case GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels.Grouping.TablixValues.TypeMappers.DisplayType.ParentColumnTotal:
				case GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels.Grouping.TablixValues.TypeMappers.DisplayType.ParentRowTotal:
					// All four total kinds share this form and differ only in the scope names the
					// caller passes. Example: Sum of "Amount" with row "Region" and column
					// "Tablix1" gives =Sum(Fields!Amount.Value) /
					// CrossAggregate(Fields!Amount.Value, "Sum", "Region", "Tablix1").
					string crossAggregateExpression = CreateCrossAggregationExpression(fieldName, functionName, rowParentName, columnParentName);
					return "=" + functionNameWithFields + " / " + crossAggregateExpression;
				default:
					return string.Empty;
			}
		}

		/// <summary>
		/// Each total kind widens one dimension. RowTotal spans the whole tablix for columns and
		/// keeps the current row. ColumnTotal does the reverse. The Parent kinds keep one dimension
		/// and move the other to its parent group, taking the total-parent name when IsTotal is
		/// set. Example: RowTotal with tablix scope "T1" and row "Region" returns ("T1", "Region").
		/// </summary>
		internal static (string columnName, string rowName) GetArgumentsForCrossAggregationExpression(CrossAggregationArguments arguments)
		{
			switch (arguments.DisplayType)
			{
				case GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels.Grouping.TablixValues.TypeMappers.DisplayType.RowTotal:
					return (columnName: arguments.TablixScopeName, rowName: arguments.RowName);

				case GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels.Grouping.TablixValues.TypeMappers.DisplayType.ColumnTotal:
					return (columnName: arguments.ColumnName, rowName: arguments.TablixScopeName);

				case GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels.Grouping.TablixValues.TypeMappers.DisplayType.ParentColumnTotal:
					return (columnName: arguments.IsTotal ? arguments.TotalParentColumnName : arguments.ParentColumnName, rowName: arguments.RowName);

				case GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels.Grouping.TablixValues.TypeMappers.DisplayType.ParentRowTotal:
					return (columnName: arguments.ColumnName, rowName: arguments.IsTotal ? arguments.TotalParentRowName : arguments.ParentRowName);

				default:
					return (columnName: string.Empty, rowName: string.Empty);
			}
		}
	}

	/// <summary>
	/// An immutable snapshot of the scope names around a value cell, read by
	/// GetArgumentsForCrossAggregationExpression to choose the cross-aggregate scopes.
	/// </summary>
	internal readonly struct CrossAggregationArguments
	{
		public CrossAggregationArguments(
			GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels.Grouping.TablixValues.TypeMappers.DisplayType displayType,
			string parentColumnName,
			string parentRowName,
			string rowName,
			string columnName,
			string tablixScopeName,
			bool isTotal,
			string totalParentColumnName,
			string totalParentRowName)
		{
			DisplayType = displayType;
			ParentColumnName = parentColumnName;
			ParentRowName = parentRowName;
			RowName = rowName;
			ColumnName = columnName;
			TablixScopeName = tablixScopeName;
			IsTotal = isTotal;
			TotalParentColumnName = totalParentColumnName;
			TotalParentRowName = totalParentRowName;
		}

		internal GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels.Grouping.TablixValues.TypeMappers.DisplayType DisplayType { get; }
		internal string ParentColumnName { get; }
		internal string ParentRowName { get; }
		internal string RowName { get; }
		internal string ColumnName { get; }
		internal string TablixScopeName { get; }
		internal bool IsTotal { get; }
		internal string TotalParentColumnName { get; }
		internal string TotalParentRowName { get; }
	}
}
