/*
 * Holds the options of a detail encoding: an optional sort, a grouping mode, and two flags for
 * excluding nulls and for sorting only before grouping. The constructor fills every field with its
 * default first, then, when JSON is given, lets OptionSerializer overwrite them from it. The base
 * receives null, so only this class runs that deserialization. Each setter stores a new value only
 * when it differs, so the field ends up equal to whatever was assigned.
 */
using System.Text.Json;
using GrapeCity.DataVisualization.Chart;

namespace GrapeCity.DataVisualization.Options
{
    /// <seealso cref="GrapeCity.DataVisualization.Options.IDetailEncodingOption" />
    public class _DetailEncodingOption : _EncodingOption, IDetailEncodingOption
    {
        private Group _group;
        private bool _excludeNulls, _onlySortBeforeGrouping;
        private ISortEncodingOption _sort;

        [JsonConverter(typeof(_SortEncodingOptionConverter), true)]
        public ISortEncodingOption sort
        {
            get => _sort;
            set
            {
                if (_sort != value)
                {
                    _sort = value;
                }
            }
        }

        /// <summary>
        /// The default named in the converter attribute matches the constructor's initial value of
        /// Group.Cluster.
        /// </summary>
        [JsonConverter(typeof(_EnumConverter), true, typeof(Group), Group.Cluster)]
        public Group group
        {
            get => _group;
            set
            {
                if (_group != value)
                {
                    _group = value;
                }
            }
        }

        [JsonConverter(typeof(_BooleanConverter), true, false)]
        public bool excludeNulls
        {
            get => _excludeNulls;
            set
            {
                if (_excludeNulls != value)
                {
                    _excludeNulls = value;
                }
            }
        }

        [JsonConverter(typeof(_BooleanConverter), true, false)]
        public bool onlySortBeforeGrouping
        {
            get => _onlySortBeforeGrouping;
            set
            {
                if (_onlySortBeforeGrouping != value)
                {
                    _onlySortBeforeGrouping = value;
                }
            }
        }

        /// <summary>
        /// Defaults must be assigned before deserialize runs, or they would overwrite the values
        /// read from option.
        /// </summary>
        public _DetailEncodingOption(JsonElement? option = null, bool strictMode = false) : base(null, strictMode)
        {
            _sort = null;
            _group = Group.Cluster;
            _excludeNulls = false;
            _onlySortBeforeGrouping = false;
            if (option.HasValue)
            {
                OptionSerializer.deserialize<_DetailEncodingOption>(this, option, null);
            }
        }
    }
}
