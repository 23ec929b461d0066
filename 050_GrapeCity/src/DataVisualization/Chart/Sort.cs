/*
 * Turns sort encoding options into sort definitions and uses them to compare groups, data slices
 * and data objects. `_SortDefinitionBuilder` sends an option that names a field or aggregate to
 * the field builder and any other option to the simple builder. The field builder fills gaps from
 * a base field and aggregate, then resolves the field through the schema. Comparisons under a
 * field definition aggregate each side's slices by that field and aggregate and compare the
 * results with the default data value comparer. Under a non-field definition, groups are compared
 * by key. The builders and comparers have no fields, so one static instance of each is shared.
 */
#nullable disable
namespace GrapeCity.DataVisualization.Chart
{
    /// <summary>
    /// Sort by the aggregated value of a data field. Two of these are equal only when direction,
    /// aggregate and field all match.
    /// </summary>
    public class _FieldSortDefinition : _SortDefinition, IFieldSortDefinition, ISortDefinition, System.IEquatable<ISortDefinition>
    {
        private IDataField dataField;
        private GrapeCity.DataVisualization.Options.Aggregate aggregate;
        public IDataField _dataField { get => dataField; private set => dataField = value; }
        public GrapeCity.DataVisualization.Options.Aggregate _aggregate { get => aggregate; private set => aggregate = value; }
        public _FieldSortDefinition(IDataField @field, bool ascending, GrapeCity.DataVisualization.Options.Aggregate aggregate)
            : base(ascending)
        {
            this._dataField = @field;
            this._aggregate = aggregate;
        }
        public override bool equalsWith(ISortDefinition other)
        {
            // The base check runs first so a null `other` returns false before the cast below is
            // attempted.
            if (!base.equalsWith(other))
            {
                return false;
            }
            // A simple definition with the same direction is not equal to a field definition when
            // compared from this side.
            if (!(other is IFieldSortDefinition))
            {
                return false;
            }
            IFieldSortDefinition item = other as IFieldSortDefinition;
            if (this._aggregate != item._aggregate)
            {
                return false;
            }
            // The final step goes to the field's own `equalsWith`, so field identity is whatever
            // that method decides.
            return this._dataField.equalsWith(item._dataField);
        }
    }
    public class _SortDefinition : ISortDefinition, System.IEquatable<ISortDefinition>
    {
        private bool isAscending;
        public bool _isAscending { get => isAscending; private set => isAscending = value; }
        public _SortDefinition(bool ascending)
        {
            this._isAscending = ascending;
        }
        /// <summary>
        /// Null gives false and the same reference gives true without further checks. Otherwise
        /// only the direction is compared, so two simple definitions with the same direction are
        /// equal.
        /// </summary>
        public virtual bool equalsWith(ISortDefinition other)
        {
            if (other == null)
            {
                return false;
            }
            if ((object)this == other)
            {
                return true;
            }
            return this._isAscending == other._isAscending;
        }
    }
    public class _FieldSortDefinitionBuilder
    {
        /// <summary>
        /// The builder has no fields, so this one instance serves every caller.
        /// </summary>
        public static readonly _FieldSortDefinitionBuilder _fieldSortDefinitionBuilder = new _FieldSortDefinitionBuilder();
        /// <summary>
        /// Returns null when the option is null, when its order is None, when neither a field nor
        /// an aggregate is available after fallback, or when the field is not in the schema.
        /// </summary>
        public IFieldSortDefinition buildFieldSortDefinition(GrapeCity.DataVisualization.Options.ISortEncodingOption option, IDataSchema dataSchema, string baseField = null, System.Nullable<GrapeCity.DataVisualization.Options.Aggregate> baseAggregate = default(System.Nullable<GrapeCity.DataVisualization.Options.Aggregate>))
        {
            if (option == null)
            {
                return null;
            }
            if (option.order == GrapeCity.DataVisualization.Options.OrderType.None)
            {
                return null;
            }
            // Values on the option win, and the base values fill in only what the option leaves
            // unset. For example, an option with no field, aggregate Sum and a base field of "x"
            // looks up "x" with Sum.
            string text = (option.field != null) ? option.field : baseField;
            GrapeCity.DataVisualization.Options.Aggregate? aggregate = option.aggregate.HasValue ? option.aggregate : baseAggregate;
            // The build continues when at least one of field name and aggregate is present.
            if (text == null && !aggregate.HasValue)
            {
                return null;
            }
            IDataField field = GrapeCity.DataVisualization.TypeScript.DictionaryExtension.get<string, IDataField>(dataSchema._fields, text);
            if (field == null)
            {
                return null;
            }
            // The nullable aggregate is collapsed here, with List passed for the missing case.
            GrapeCity.DataVisualization.Options.Aggregate nonNullAggregate = _NativeExtension._toNonNullEnum<GrapeCity.DataVisualization.Options.Aggregate>(aggregate, GrapeCity.DataVisualization.Options.Aggregate.List);
            // Only Ascending gives an ascending sort. Any other order that is not None is
            // descending.
            return new _FieldSortDefinition(field, option.order == GrapeCity.DataVisualization.Options.OrderType.Ascending, nonNullAggregate);
        }
    }
    public class _SimpleSortDefinition : _SortDefinition
    {
        public _SimpleSortDefinition(bool ascending)
            : base(ascending)
        {
        }
    }
    public class _SimpleSortDefinitionBuilder
    {
        public static readonly _SimpleSortDefinitionBuilder _simpleSortDefinitionBuilder = new _SimpleSortDefinitionBuilder();
        /// <summary>
        /// The option is read without a null check, so callers must pass a non-null option.
        /// `_buildSortDefinition` checks this before calling.
        /// </summary>
        public _SimpleSortDefinition buildSimpleSortDefinition(GrapeCity.DataVisualization.Options.ISortEncodingOption option)
        {
            if (option.order == GrapeCity.DataVisualization.Options.OrderType.None)
            {
                return null;
            }
            return new _SimpleSortDefinition(option.order == GrapeCity.DataVisualization.Options.OrderType.Ascending);
        }
        /// <summary>
        /// Same mapping as above, but taken from a bare order type: None gives null, Ascending
        /// gives ascending, and anything else gives descending.
        /// </summary>
        public _SimpleSortDefinition buildSimpleSortDefinitionByOrderType(GrapeCity.DataVisualization.Options.OrderType orderType)
        {
            if (orderType == GrapeCity.DataVisualization.Options.OrderType.None)
            {
                return null;
            }
            return new _SimpleSortDefinition(orderType == GrapeCity.DataVisualization.Options.OrderType.Ascending);
        }
    }
    public class _SortDefinitionBuilder : ISortDefinitionGenerator
    {
        public static readonly _SortDefinitionBuilder _sortDefinitionBuilder = new _SortDefinitionBuilder();
        /// <summary>
        /// Only the option's own field or aggregate selects a field sort. An option with just an
        /// order and a base field of "sales" gets a simple definition, and the base field is
        /// ignored.
        /// </summary>
        public ISortDefinition _buildSortDefinition(GrapeCity.DataVisualization.Options.ISortEncodingOption sortOption, IDataSchema dataSchema, string baseField, System.Nullable<GrapeCity.DataVisualization.Options.Aggregate> baseAggregate = default(System.Nullable<GrapeCity.DataVisualization.Options.Aggregate>))
        {
            if (sortOption == null)
            {
                return null;
            }
            if (sortOption.field != null || sortOption.aggregate.HasValue)
            {
                return _FieldSortDefinitionBuilder._fieldSortDefinitionBuilder.buildFieldSortDefinition(sortOption, dataSchema, baseField, baseAggregate);
            }
            return _SimpleSortDefinitionBuilder._simpleSortDefinitionBuilder.buildSimpleSortDefinition(sortOption);
        }
    }
    /// <summary>
    /// All equality behaviour comes from `_ObjectEqualityComparer`. This class only adds a shared
    /// instance typed for sort definitions.
    /// </summary>
    public class _SortDefinitionEqualityComparer : _ObjectEqualityComparer<ISortDefinition>
    {
        public static readonly _SortDefinitionEqualityComparer _sortDefinitionEqualityComparer = new _SortDefinitionEqualityComparer();
    }
    public class _SortGroups
    {
        /// <summary>
        /// Returns the raw comparison as a double, and the definition's direction is not applied
        /// here. A null definition makes every pair tie at 0. A simple definition compares group
        /// keys, and a field definition compares the aggregates of each group's slices.
        /// </summary>
        public static double _compareGroup<TKey, TGrouping>(TGrouping a, TGrouping b, ISortDefinition sortDefinition) where TKey : GrapeCity.DataVisualization.Options.DataValueType where TGrouping : IGrouping<TKey>
        {
            if (sortDefinition == null)
            {
                return 0d;
            }
            if (!(sortDefinition is IFieldSortDefinition))
            {
                return _DataValueTypeComparer._defaultDataValueTypeComparer._compare(a.key, b.key);
            }
            IFieldSortDefinition fieldSortDefinition = sortDefinition as IFieldSortDefinition;
            return _DataValueTypeComparer._defaultDataValueTypeComparer._compare(_DataSlicesAggregate._defaultAggregate._aggregate(a._dataSlices, fieldSortDefinition._dataField, fieldSortDefinition._aggregate), _DataSlicesAggregate._defaultAggregate._aggregate(b._dataSlices, fieldSortDefinition._dataField, fieldSortDefinition._aggregate));
        }
    }
    public class _DataObjectComparer
    {
        public static readonly _DataObjectComparer _defaultComparer = new _DataObjectComparer();
        /// <summary>
        /// The field is resolved first, then dispatched by type in the order number, string, date,
        /// boolean. Each side reads its value by the field's name, and a field of any other type
        /// makes both objects tie at 0.
        /// </summary>
        public double _compare(object a, object b, IDataField dataField)
        {
            dataField = _DataItemExtension._getDataField(dataField);
            if (dataField is INumberDataField)
            {
                INumberDataField numberDataField = dataField as INumberDataField;
                return _DataValueTypeComparer._defaultDataValueTypeComparer._compare(_DataItemExtension._numberValueOrNull(a, numberDataField._name), _DataItemExtension._numberValueOrNull(b, numberDataField._name));
            }
            if (dataField is IStringDataField)
            {
                IStringDataField stringDataField = dataField as IStringDataField;
                return _DataValueTypeComparer._defaultDataValueTypeComparer._compare(_DataItemExtension._stringValueOrNull(a, stringDataField._name), _DataItemExtension._stringValueOrNull(b, stringDataField._name));
            }
            if (dataField is IDateDataField)
            {
                IDateDataField dateField = dataField as IDateDataField;
                // The date parser is fetched separately for each side, and the same parser is used
                // to read both values.
                return _DataValueTypeComparer._defaultDataValueTypeComparer._compare(_DataItemExtension._dateValueOrNull(a, dateField._name, dateField._dateParser()), _DataItemExtension._dateValueOrNull(b, dateField._name, dateField._dateParser()));
            }
            if (dataField is IBooleanDataField)
            {
                IBooleanDataField boolDataField = dataField as IBooleanDataField;
                return _DataValueTypeComparer._defaultDataValueTypeComparer._compare(_DataItemExtension._boolValueOrNull(a, boolDataField._name), _DataItemExtension._boolValueOrNull(b, boolDataField._name));
            }
            return 0d;
        }
    }
    public class _DataSlicesComparer
    {
        public static readonly _DataSlicesComparer _defaultComparer = new _DataSlicesComparer();
        public double _compare(IDataSlices dataSlicesA, IDataSlices dataSlicesB, ISortDefinition sortDefinition)
        {
            // A null definition fails this type test too, so it also ends in a tie.
            if (sortDefinition is IFieldSortDefinition)
            {
                IFieldSortDefinition fieldSortDefinition = sortDefinition as IFieldSortDefinition;
                return _DataValueTypeComparer._defaultDataValueTypeComparer._compare(_DataSlicesAggregate._defaultAggregate._aggregate(dataSlicesA, fieldSortDefinition._dataField, fieldSortDefinition._aggregate), _DataSlicesAggregate._defaultAggregate._aggregate(dataSlicesB, fieldSortDefinition._dataField, fieldSortDefinition._aggregate));
            }
            // Without a field rule, slices compare equal.
            return 0d;
        }
    }
}
