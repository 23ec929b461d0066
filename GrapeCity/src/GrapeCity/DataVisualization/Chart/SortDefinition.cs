/*
 * Turns a sort encoding option into a sort definition and uses that definition to compare groups,
 * data slices and data items. _SortDefinitionBuilder sends an option that names a field or an
 * aggregate to the field builder, and any other option to the simple builder, which keeps only the
 * direction. Either builder yields null when the order is None. The comparers then aggregate the
 * chosen field over each side's data slices with the stored aggregate, or compare group keys, and
 * return 0 when no definition applies. Builders and comparers are reached through shared static
 * instances.
 */
using System.Collections.Generic;
using System.Linq;
using GrapeCity.DataVisualization.Options;
using GrapeCity.DataVisualization.TypeScript;

namespace GrapeCity.DataVisualization.Chart
{
	public class _SortDefinition : ISortDefinition
	{
		public _SortDefinition(bool ascending)
		{
			_isAscending = ascending;
		}
		public bool _isAscending { get; private set; }
		/// <summary>
		/// Only direction is compared here, so any non-null definition with the same direction
		/// matches; subclasses add their own checks on top of this.
		/// </summary>
		public virtual bool equalsWith(ISortDefinition other)
		{
			if (this == other) return true;
			if (other != null && _isAscending == other._isAscending) return true;
			return false;
		}

	}

	public class _FieldSortDefinition : _SortDefinition, IFieldSortDefinition
	{
		public _FieldSortDefinition(IDataField field, bool ascending, Aggregate aggregate) : base(ascending)
		{
			this._dataField = field;
			this._aggregate = aggregate;
		}

		public IDataField _dataField { get; private set; }

		public Aggregate _aggregate { get; private set; }

		public override bool equalsWith(ISortDefinition other)
		{
			var means = other as IFieldSortDefinition;
			// The base call runs first, so a null argument or a different direction fails before
			// the type test and the field lookup below.
			if (!base.equalsWith(other)) return false;
			if (means == null) return false;
			if (this._aggregate != means._aggregate) return false;
			// Two field definitions are equal only when direction, aggregate and field all agree;
			// the field comparison is delegated to the field's own equalsWith.
			return this._dataField.equalsWith(means._dataField);
		}
	}

	public class _SortDefinitionBuilder : ISortDefinitionGenerator
	{
		public static readonly _SortDefinitionBuilder _sortDefinitionBuilder = new _SortDefinitionBuilder();
		/// <summary>
		/// baseField and baseAggregate only fill in whatever the option leaves out, and only on the
		/// field path. An option with neither a field nor an aggregate goes to the simple builder,
		/// which ignores both fallbacks.
		/// </summary>
		public ISortDefinition _buildSortDefinition(ISortEncodingOption sortOption, IDataSchema dataSchema, string baseField, Aggregate? baseAggregate = null)
		{
			ISortDefinition sortDefinition = null;

			if (sortOption == null)
			{
				sortDefinition = null;
			}
			else if (sortOption.field != null || sortOption.aggregate != null)
			{
				sortDefinition = _FieldSortDefinitionBuilder._fieldSortDefinitionBuilder.buildFieldSortDefinition(sortOption, dataSchema, baseField, baseAggregate);
			}
			else
			{
				sortDefinition = _SimpleSortDefinitionBuilder._simpleSortDefinitionBuilder.buildSimpleSortDefinition(sortOption);
			}

			return sortDefinition;
		}

	}

	public class _FieldSortDefinitionBuilder
	{
		public static readonly _FieldSortDefinitionBuilder _fieldSortDefinitionBuilder = new _FieldSortDefinitionBuilder();

		public IFieldSortDefinition buildFieldSortDefinition(ISortEncodingOption option, IDataSchema dataSchema, string baseField = null, Aggregate? baseAggregate = null)
		{
			string field = null;
			Aggregate? aggregate = null;
			IDataField dataField = null;

			if (option == null) return null;
			if (option.order == OrderType.None) return null;

			// Each part falls back separately. For example, an option naming field "Sales" with no
			// aggregate, plus baseAggregate Sum, gives field "Sales" with Sum.
			field = option.field != null ? option.field : baseField;
			aggregate = option.aggregate != null ? option.aggregate : baseAggregate;

			if (field == null && aggregate == null) return null;

			// A field name that is not in the schema drops the sort, returning null rather than
			// throwing.
			dataField = dataSchema._fields.get(field);
			if (dataField == null) return null;

			// A still-missing aggregate becomes Aggregate.List, the default passed for the null
			// case.
			Aggregate _aggregate  = _NativeExtension._toNonNullEnum(aggregate, Aggregate.List);
			return new _FieldSortDefinition(dataField, option.order == OrderType.Ascending, _aggregate);
		}

	}

	public class _SimpleSortDefinition : _SortDefinition
	{
		public _SimpleSortDefinition(bool ascending) : base(ascending) { }
	}

	public class _SimpleSortDefinitionBuilder
	{
		public static readonly _SimpleSortDefinitionBuilder _simpleSortDefinitionBuilder = new _SimpleSortDefinitionBuilder();
		public _SimpleSortDefinition buildSimpleSortDefinition(ISortEncodingOption option)
		{
			// None means no sort. Any order other than Ascending is stored as descending.
			if (option.order == OrderType.None)
			{
				return null;
			}
			else
			{
				return new _SimpleSortDefinition(option.order == OrderType.Ascending);
			}
		}

		/// <summary>
		/// Same mapping as above, taking a bare OrderType instead of a full option.
		/// </summary>
		public _SimpleSortDefinition buildSimpleSortDefinitionByOrderType(OrderType orderType)
		{
			if (orderType == OrderType.None)
			{
				return null;
			}
			else
			{
				return new _SimpleSortDefinition(orderType == OrderType.Ascending);
			}
		}



	}

	public class _SortDefinitionEqualityComparer : _ObjectEqualityComparer<ISortDefinition>
	{
		public static readonly _SortDefinitionEqualityComparer _sortDefinitionEqualityComparer = new _SortDefinitionEqualityComparer();
	}

	public class _SortGroups
	{
		/// <summary>
		/// Returns a signed comparison value, with 0 meaning the two groups keep their relative
		/// place. The definition's direction is not read here, so the sign follows the raw value
		/// comparison.
		/// </summary>
		public static double _compareGroup<TKey, TGrouping>(TGrouping a, TGrouping b, ISortDefinition sortDefinition)
			where TKey : GrapeCity.DataVisualization.Options.DataValueType
			where TGrouping : IGrouping<TKey>
		{
			if (sortDefinition == null)
			{
				return 0;
			}

			// A field definition compares the aggregated field value of each group's slices. Any
			// other definition, such as a simple one, falls through and compares the group keys.
			if (sortDefinition is IFieldSortDefinition)
			{
				var fieldSortDefinition = (IFieldSortDefinition)sortDefinition;
				var valueA = _DataSlicesAggregate._defaultAggregate._aggregate(
					a._dataSlices,
				  fieldSortDefinition._dataField,
				  fieldSortDefinition._aggregate);
				var valueB = _DataSlicesAggregate._defaultAggregate._aggregate(
					b._dataSlices,
				  fieldSortDefinition._dataField,
				  fieldSortDefinition._aggregate);

				return _DataValueTypeComparer._defaultDataValueTypeComparer._compare(valueA, valueB);
			}

			return _DataValueTypeComparer._defaultDataValueTypeComparer._compare(a.key, b.key);
		}

	}

	public class _DataObjectComparer
	{
		public static readonly _DataObjectComparer _defaultComparer = new _DataObjectComparer();
		public double _compare(object a, object b, IDataField dataField)
		{
			// The type checks below act on the field returned by _getDataField, not on the
			// argument as passed.
			dataField = _DataItemExtension._getDataField(dataField);

			// Each branch reads the field's value from both objects as the matching type, where a
			// value may be null, then compares them with the shared value comparer. Dates are read
			// through the field's own parser.
			if (dataField is INumberDataField)
			{
				var numberField = (INumberDataField)dataField;
				return _DataValueTypeComparer._defaultDataValueTypeComparer._compare(
					(GrapeCity.DataVisualization.Options.DataValueType)_DataItemExtension._numberValueOrNull(a, numberField._name),
					(GrapeCity.DataVisualization.Options.DataValueType)_DataItemExtension._numberValueOrNull(b, numberField._name));
			}
			if (dataField is IStringDataField)
			{
				var stringField = (IStringDataField)dataField;
				return _DataValueTypeComparer._defaultDataValueTypeComparer._compare(
					(GrapeCity.DataVisualization.Options.DataValueType)_DataItemExtension._stringValueOrNull(a, stringField._name),
					(GrapeCity.DataVisualization.Options.DataValueType)_DataItemExtension._stringValueOrNull(b, stringField._name));
			}
			if (dataField is IDateDataField)
			{
				var dateField = (IDateDataField)dataField;
				return _DataValueTypeComparer._defaultDataValueTypeComparer._compare(
					(GrapeCity.DataVisualization.Options.DataValueType)_DataItemExtension._dateValueOrNull(a, dateField._name, dateField._dateParser()),
					(GrapeCity.DataVisualization.Options.DataValueType)_DataItemExtension._dateValueOrNull(b, dateField._name, dateField._dateParser()));
			}
			if (dataField is IBooleanDataField)
			{
				var boolField = (IBooleanDataField)dataField;
				return _DataValueTypeComparer._defaultDataValueTypeComparer._compare(
					(GrapeCity.DataVisualization.Options.DataValueType)_DataItemExtension._boolValueOrNull(a, boolField._name),
					(GrapeCity.DataVisualization.Options.DataValueType)_DataItemExtension._boolValueOrNull(b, boolField._name));
			}

			// A field of any other type leaves the two objects unordered.
			return 0;
		}

	}

	public class _DataSlicesComparer
	{
		public static readonly _DataSlicesComparer _defaultComparer = new _DataSlicesComparer();

		/// <summary>
		/// Unlike group comparison, there is no key to fall back on here, so both a null definition
		/// and a simple definition return 0. Only field definitions order slices, by their
		/// aggregated values.
		/// </summary>
		public double _compare(IDataSlices dataSlicesA, IDataSlices dataSlicesB, ISortDefinition sortDefinition)
		{
			if (sortDefinition == null)
			{
				return 0;
			}
			var fieldSortDefinition = sortDefinition as IFieldSortDefinition;
			if (fieldSortDefinition == null)
			{
				return 0;
			}
			var valueA = _DataSlicesAggregate._defaultAggregate._aggregate(
				dataSlicesA,
			  fieldSortDefinition._dataField,
			  fieldSortDefinition._aggregate);
			var valueB = _DataSlicesAggregate._defaultAggregate._aggregate(
				dataSlicesB,
			  fieldSortDefinition._dataField,
			  fieldSortDefinition._aggregate);
			return _DataValueTypeComparer._defaultDataValueTypeComparer._compare(valueA, valueB);
		}
	}
}
