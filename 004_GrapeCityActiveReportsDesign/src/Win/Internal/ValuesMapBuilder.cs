/*
 * Builds a grid of cell values with one row per row descriptor and one column per column
 * descriptor. Column descriptors come from the column hierarchy when there is one, else from
 * DescriptorFactory over the tablix values. Row descriptors come from the row hierarchy, else a
 * single scope-level row is used. Each cell merges a column descriptor with the row fields of a
 * row descriptor and gets an expression built by CrossExpressionHelper. Build is the public entry
 * and computes the whole grid on each call.
 */
using GroupsHierarchy = GrapeCity.ActiveReports.Design.DataBindingWizard.Services.Generators.TablixGenerator.Groups.GroupValue;
using System.Collections.Generic;
using System.Linq;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	/// <summary>
	/// Класс возвращает табличку со значениями для ячеек.
	/// </summary>
	internal class ValuesMapBuilder : IBuilder<TablixValue[,]>
	{
		/// <summary>
		/// Set once by the constructor and only read while the map is built.
		/// </summary>
		IEnumerable<TablixValue> _tablixValues;
		string _tablixScopeName;
		GroupsHierarchy _rowGroupsHierarchy;
		GroupsHierarchy _columnGroupsHierarchy;
		GrapeCity.ActiveReports.Design.DataBindingWizard.Services.Generators.TablixGenerator.Groups.TypeOrderGroup _typeOrderGroup;

		public ValuesMapBuilder(
			IEnumerable<TablixValue> tablixValues,
			string tablixScopeName,
			GroupsHierarchy rowGroupsHierarchy,
			GroupsHierarchy columnGroupsHierarchy,
			GrapeCity.ActiveReports.Design.DataBindingWizard.Services.Generators.TablixGenerator.Groups.TypeOrderGroup typeOrderGroup)
		{
			_tablixValues = tablixValues;
			_tablixScopeName = tablixScopeName;
			_rowGroupsHierarchy = rowGroupsHierarchy;
			_columnGroupsHierarchy = columnGroupsHierarchy;
			_typeOrderGroup = typeOrderGroup;
		}

		TablixValue[,] BuildValuesMap()
		{
			IEnumerable<TablixValueKey> columnsDescriptors;
			if (_columnGroupsHierarchy != null)
			{
				columnsDescriptors = new ColumnDescriptorsBuilder(_columnGroupsHierarchy, _tablixValues, _tablixScopeName).Build();
			}
			else
			{
				columnsDescriptors = DescriptorFactory.Build(_tablixValues, _tablixScopeName);
			}

			IEnumerable<TablixValueKey> rowsDescriptors;
			if (_rowGroupsHierarchy != null)
			{
				rowsDescriptors = new RowDescriptorsBuilder(_rowGroupsHierarchy, _tablixScopeName, _typeOrderGroup).Build();
			}
			else
			{
				rowsDescriptors = CreateEmptyRowDescriptors();
			}

			return CreateValuesMap(rowsDescriptors, columnsDescriptors);
		}

		IEnumerable<TablixValueKey> CreateEmptyRowDescriptors()
		{
			// Without a row hierarchy, one row names the tablix scope as both its row and parent
			// row, so the map has exactly one row.
			return new List<TablixValueKey> { new TablixValueKey { RowName = _tablixScopeName, ParentRowName = _tablixScopeName } };
		}

		TablixValue[,] CreateValuesMap(IEnumerable<TablixValueKey> rowsDescriptors, IEnumerable<TablixValueKey> columnsDescriptors)
		{
			// The size comes from the two descriptor counts, so 3 rows and 4 columns give a 3x4
			// map filled row by row.
			var valuesMap = new TablixValue[rowsDescriptors.Count(), columnsDescriptors.Count()];
			for (int row = 0; row < rowsDescriptors.Count(); row++)
			{
				var rowDescriptor = rowsDescriptors.ElementAt(row);
				for (int column = 0; column < columnsDescriptors.Count(); column++)
				{
					var columnDescriptor = columnsDescriptors.ElementAt(column);
					valuesMap[row, column] = CreateTablixValue(columnDescriptor, rowDescriptor);
				}
			}

			return valuesMap;
		}

		TablixValue CreateTablixValue(TablixValueKey sourceColumnValueDescriptor, TablixValueKey sourceRowValueDescriptor)
		{
			// The row fields are written to a clone, so the shared column descriptor keeps its own
			// values for the next row.
			var valueDescriptor = sourceColumnValueDescriptor.Clone() as TablixValueKey;
			valueDescriptor.RowName = sourceRowValueDescriptor.RowName;
			valueDescriptor.ParentRowName = sourceRowValueDescriptor.ParentRowName;
			valueDescriptor.TotalParentRowName = sourceRowValueDescriptor.TotalParentRowName;
			valueDescriptor.IsTotal = sourceRowValueDescriptor.IsTotal;
			valueDescriptor.Value.ExpressionValue = CreateExpression(valueDescriptor);
			return valueDescriptor.Value;
		}

		string CreateExpression(TablixValueKey valueDescriptor)
		{
			// The two arguments are used to pick the display type and then to build the
			// expression.
			var arguments = CrossExpressionHelper.GetCrossExpressionArguments(valueDescriptor, _tablixScopeName);

			//если у группы выбран тип отображения сумма или детальная строка шаблон аргументов не менялся.
			if ((arguments.Item1 == arguments.Item2 && arguments.Item1 == _tablixScopeName)
				|| ((valueDescriptor.Value.DisplayType != 0)
				&& !CrossExpressionHelper.DisplayTypeValidator.Validate(arguments.Item1, arguments.Item2, valueDescriptor.Value.DisplayType)))
			{
				// This runs when both arguments equal the tablix scope, or when a nonzero display
				// type fails validation for them. The expression below then uses GrandTotal.
				valueDescriptor.Value.DisplayType = GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels.Grouping.TablixValues.TypeMappers.DisplayType.GrandTotal;
			}

			var expression = CrossExpressionHelper.Build(arguments.Item1, arguments.Item2, valueDescriptor.Value, _tablixScopeName);
			return expression;
		}

		/// <summary>
		/// No result is cached, so each call builds new descriptors and a new map.
		/// </summary>
		public TablixValue[,] Build()
		{
			return BuildValuesMap();
		}
	}
}
