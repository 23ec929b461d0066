/*
 * Serves as the base model for one chart data point. It passes its data slices to the base model
 * and keeps an initially empty map of value types keyed by string. It also tracks a filtered flag,
 * and a real change to that flag calls a hook that subclasses can override.
 */
using System.Collections.Generic;
using GrapeCity.DataVisualization.Options;
using GrapeCity.DataVisualization.TypeScript;

// ReSharper disable once CheckNamespace
namespace GrapeCity.DataVisualization.Chart
    {
        public abstract class _PointDataModel : _DataModel, IPointDataModel
        {
            private readonly Dictionary<string, DataValueType> _valueTypes;

            /// <summary>
            /// Returns the live dictionary rather than a copy, so entries added by callers become
            /// part of this model.
            /// </summary>
            public Dictionary<string, DataValueType> _item()
            {
                return _valueTypes;
            }

            //dataIndex can be multi..
            public double _dataIndex
            {
                get
                {
                    // With no slices the index is -1. Otherwise only the first index is used, even
                    // when there are several, so indexes 4 and 7 give 4.0.
                    if (_dataSlices._length == 0)
                        return -1;
                    
                    return ArrayExtension.get<int>(_dataSlices._indexes, 0);
                }
            }

            private bool _isFiltered = false;

            //filterd for the data point himself
            public bool _filtered
            {
                get { return _isFiltered; }
                // Setting the flag to its current value returns early, so the hook runs only on a
                // real change. Setting true twice calls it once.
                set
                {
                    if (_isFiltered == value)
                        return;

                    _isFiltered = value;

                    _onFilteredChanged(value);
                }
            }

            public _PointDataModel(IDataSlices dataSlices) : base(dataSlices)
            {
                _valueTypes = new Dictionary<string, DataValueType>();

                _isFiltered = false;
            }

            /// <summary>
            /// Does nothing here. Subclasses override it to react to the point's own filtered
            /// state.
            /// </summary>
            protected virtual void _onFilteredChanged(bool filtered)
            {
            }

            private string _additionalKind;

            public string additionalKind
            {
                get { return _additionalKind; }
                set { _additionalKind = value; }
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
