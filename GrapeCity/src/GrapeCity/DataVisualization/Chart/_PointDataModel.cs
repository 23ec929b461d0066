/*
 * Abstract base for a chart point built on data slices. It keeps a per-key data value type map,
 * exposes the first slice index, and tracks a filtered flag. A change to that flag is reported to
 * subclasses through an overridable hook. By default, interface queries return null.
 */
namespace GrapeCity.DataVisualization.Chart
{
    using GrapeCity.DataVisualization.Options;
    using GrapeCity.DataVisualization.TypeScript;
    using System.Collections.Generic;

    public abstract class _PointDataModel : _DataModel, IPointDataModel
    {
        private readonly Dictionary<string, DataValueType> _dataValueTypes;
        /// <summary>
        /// Returns the dictionary instance itself, not a copy, so callers fill or read the shared
        /// map. It starts empty from the constructor.
        /// </summary>
        public Dictionary<string, DataValueType> GetDataValueTypes()
        {
            return _dataValueTypes;
        }

        public double _dataIndex
        {
            get
            {
                // With no slices the index is -1. Otherwise it is the first stored index: indexes
                // [7, 3] give 7.
                if (_dataSlices._length == 0)
                {
                    return -1;
                }
                return _dataSlices._indexes.@get(0);
            }
        }

        private bool _filteredOut;

        public bool _filtered
        {
            get
            {
                return _filteredOut;
            }
            set
            {
                // Setting the same value again skips the hook. Assigning true twice calls
                // `_onFilteredChanged` only once.
                if (_filteredOut == value)
                {
                    return;
                }
                _filteredOut = value;

                // The hook runs after the field is updated, so an override reading `_filtered`
                // sees the new value.
                _onFilteredChanged(value);
            }
        }

        public _PointDataModel(IDataSlices dataSlices)
            : base(dataSlices)
        {
            _dataValueTypes = new Dictionary<string, DataValueType>();
            _filteredOut = false;
        }

        protected virtual void _onFilteredChanged(bool filtered)
        {
        }

        string _additionalKind;

        public string additionalKind
        {
            get
            {
                return _additionalKind;
            }
            set
            {
                _additionalKind = value;
            }
        }
        /// <summary>
        /// Returns null for every name unless a subclass overrides it.
        /// </summary>
        public virtual IQueryInterface queryInterface(string name)
        {
            return null;
        }
    }
}
