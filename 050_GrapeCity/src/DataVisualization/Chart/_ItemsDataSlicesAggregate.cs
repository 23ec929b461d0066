/*
 * Reduces the items of a set of data slices to one value for a data field. With no aggregate, the
 * value comes from the first item, within an optional limit, whose field value is non-null, read
 * according to the field's kind. Bin fields are traced back to the field they wrap. With an
 * aggregate, Sum and Average return null when every value is null and NaN when every value is NaN;
 * everything else goes to the shared aggregate value builder.
 */
namespace GrapeCity.DataVisualization.Chart
{
	using GrapeCity.DataVisualization.Options;
	using GrapeCity.DataVisualization.TypeScript;
	using System.Collections.Generic;

	public class _ItemsDataSlicesAggregate
	{
		/// <summary>
		/// Shared instance; the class holds no fields, so one instance can serve every caller.
		/// </summary>
		public static readonly _ItemsDataSlicesAggregate _defaultAggregate = new _ItemsDataSlicesAggregate();
		public DataValueType _aggregate(_DataSlices dataSlices, IDataField dataField, Aggregate aggregate, int? limit = null)
		{
			// Null slices are treated as an empty list, so the conversion yields null and an
			// aggregate runs over no items.
			List<object> items = dataSlices != null ? dataSlices._items : new List<object>();
			var valueGetter = default(_DataItemBinding);

			// The default Aggregate value means no aggregation is wanted, so a single
			// representative value is returned instead.
			if (aggregate == default(Aggregate))
			{
				// The limit only truncates when it does not exceed the count: limit 3 with 5 items
				// scans items 0 to 2, while limit 7 with 5 items scans all 5.
				if (limit.HasValue && limit.Value <= items.Count)
				{
					return this.ToItem(dataField, items.slice(0, limit.Value));
				}

				return this.ToItem(dataField, items);
			}

			// A bin field is replaced by its underlying field so the getter reads the raw field
			// name.
			dataField = this.GetOriginalField(dataField);
			valueGetter = new _DataItemBinding(dataField._name);

			if (aggregate == Aggregate.Sum || aggregate == Aggregate.Average)
			{
				var allNull = true;
				foreach (var item in items)
				{
					if (valueGetter._getValue(item) != null) { allNull = false; break; }
				}

				if (allNull)
				{
					return null;
				}

				var allNaN = true;
				foreach (var item in items)
				{
					object value = valueGetter._getValue(item);
					// A null, non-number or non-NaN value ends the check, so [NaN, null] is not
					// treated as all NaN.
					if (value == null || Functions.TypeOf(value) != "number" || !Functions.isNaN(value))
					{
						allNaN = false;
						break;
					}
				}

				if (allNaN)
				{
					return (DataValueType)double.NaN;
				}
			}

			return _AggregateValueBuilder._defaultAggregateValueBuilder._build(aggregate, items, valueGetter);
		}
		/// <summary>
		/// Items may be an array or a single object; a field of none of the listed kinds yields
		/// null.
		/// </summary>
		private DataValueType ToItem(IDataField field, object items)
		{
			field = this.GetOriginalField(field);

			if (field is INumberDataField)
			{
				var numberDataField = field as INumberDataField;
				return (DataValueType)_toNumberItem(numberDataField, items);
			}
			if (field is IStringDataField)
			{
				var stringDataField = field as IStringDataField;
				return (DataValueType)_toStringItem(stringDataField, items);
			}
			if (field is IDateDataField)
			{
				var dateDataField = field as IDateDataField;
				return (DataValueType)_toDateItem(dateDataField, items);
			}
			if (field is IBooleanDataField)
			{
				var booleanDataField = field as IBooleanDataField;
				return (DataValueType)_toBooleanItem(booleanDataField, items);
			}
			if (field is INullDataField)
			{
				var nullDataField = field as INullDataField;
				return _toNullItem(nullDataField, items);
			}

			return null as DataValueType;
		}

		/// <summary>
		/// Recurses through nested bin fields until it reaches one that is not a bin.
		/// </summary>
		private IDataField GetOriginalField(IDataField field)
		{
			if (field is IBinDataField)
			{
				var binDataField = field as IBinDataField;
				return this.GetOriginalField(binDataField.originalField());
			}

			return field;
		}

		/// <summary>
		/// Like the other typed readers, an array gives the first non-null value found by scanning
		/// in order, a single object is read directly, and anything else gives null.
		/// </summary>
		public string _toStringItem(IStringDataField dataField, object items)
		{
			if (Array.isArray(items))
			{
				var currentValue = default(string);
				var output = default(string);
				foreach (var item in TypeScript.Extensions.asArray<object>(items))
				{
					currentValue = item._stringValueOrNull(dataField._name);
					if (currentValue != null)
					{
						output = currentValue;
						break;
					}
				}

				return output;
			}
			else if (items != null && Functions.TypeOf(items) == "object")
			{
				return items._stringValueOrNull(dataField._name);
			}

			return null as string;
		}

		public double? _toNumberItem(INumberDataField dataField, object items)
		{
			var result = default(double?);

			if (Array.isArray(items))
			{
				var currentValue = default(double?);
				foreach (var item in TypeScript.Extensions.asArray<object>(items))
				{
					currentValue = item._numberValueOrNull(dataField._name);
					if (currentValue != null)
					{
						result = currentValue;
						break;
					}
				}

				return result;
			}
			else if (items != null && Functions.TypeOf(items) == "object")
			{
				return items._numberValueOrNull(dataField._name);
			}

			return result;
		}
		public bool? _toBooleanItem(IBooleanDataField dataField, object items)
		{
			bool? result = default(bool?);

			if (Array.isArray(items))
			{
				var currentValue = default(bool?);
				foreach (var item in TypeScript.Extensions.asArray<object>(items))
				{
					currentValue = item._boolValueOrNull(dataField._name);
					if (currentValue != null)
					{
						result = currentValue;
						break;
					}
				}

				return result;
			}
			else if (items != null && Functions.TypeOf(items) == "object")
			{
				return items._boolValueOrNull(dataField._name);
			}

			return result;
		}

		public Date _toDateItem(IDateDataField dataField, object items)
		{
			if (Array.isArray(items))
			{
				var currentValue = default(Date);
				Date output = null;

				foreach (var item in TypeScript.Extensions.asArray<object>(items))
				{
					// The date parser is taken from the field on each item read.
					currentValue = item._dateValueOrNull(dataField._name, dataField._dateParser());
					if (currentValue != null)
					{
						output = currentValue; break;
					}
				}

				return output;
			}
			else if (items != null && Functions.TypeOf(items) == "object")
			{
				return items._dateValueOrNull(dataField._name, dataField._dateParser());
			}

			return null as Date;
		}

		/// <summary>
		/// Returns null whatever the field or items are.
		/// </summary>
		public DataValueType _toNullItem(INullDataField dataField, object items)
		{
			return null;
		}
	}
}
