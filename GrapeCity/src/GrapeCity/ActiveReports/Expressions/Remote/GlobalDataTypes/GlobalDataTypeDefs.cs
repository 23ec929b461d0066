/*
 * Defines the objects that report expressions read: data sets, data sources, fields, parameters,
 * document map entries, global report and page values, and chart data points. The collection
 * classes keep their members in a private store that is refilled in one go through an All* setter,
 * and their indexers return null for unknown names. Most types also expose a string indexer named
 * "Properties" that maps a property name to its value. DvChart asks a calculation engine proxy for
 * values by path string and normalizes them with Convert; Globals reads report and page services,
 * and Fork copies it with different page information.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Runtime.Serialization;
using GrapeCity.ActiveReports.Core.Rendering.Internal;
using GrapeCity.ActiveReports.Layout;
using GrapeCity.ActiveReports.Extensibility.Rendering;
using GrapeCity.DataVisualization.Chart;
using GrapeCity.Enterprise.Data.Expressions.Evaluation;

namespace GrapeCity.ActiveReports.Expressions.Remote.GlobalDataTypes
{
    [Serializable]
    public sealed class DataSet
    {
        [EditorBrowsable(EditorBrowsableState.Never)]
        public DataSet() { }

        [DataMember]
        public string Name { get; set; }

        [DataMember]
        public string CommandText { get; set; }

        [DataMember]
        public string RewrittenCommandText { get; set; }
    }


    [Serializable]
    public sealed class DataSets
    {
        /// <summary>
        /// Uses the default string comparer, so lookups are ordinal and case-sensitive ("Orders"
        /// and "orders" are different keys), unlike Fields, which ignores case.
        /// </summary>
        private readonly IDictionary<string, DataSet> _dataSets;

        [EditorBrowsable(EditorBrowsableState.Never)]
        public DataSets()
        {
            _dataSets = new Dictionary<string, DataSet>();
        }

        /// <summary>
        /// An unknown name yields null instead of throwing; a null name makes TryGetValue throw
        /// ArgumentNullException.
        /// </summary>
        public DataSet this[string name]
            => _dataSets.TryGetValue(name, out var result) ? result : null;

        [DataMember]
        [Browsable(false)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public ICollection<DataSet> AllDataSets
        {
            // Returns the dictionary's live value view, so it reflects later changes; enumeration
            // order is not guaranteed to match the order the data sets were assigned in.
            get { return _dataSets.Values; }

            // Replaces the whole contents; the value must be a non-null collection, and each data
            // set needs a non-null Name to serve as its key.
            set
            {
                _dataSets.Clear();
                foreach (var ds in value)
                {
                    // The indexer assignment means a later data set with the same name replaces an
                    // earlier one (last wins) instead of throwing as Add would.
                    _dataSets[ds.Name] = ds;
                }
            }
        }
    }


    [Serializable]
    public sealed class DataSource
    {
        [EditorBrowsable(EditorBrowsableState.Never)]
        public DataSource() { }

        [DataMember]
        public string Name { get; set; }

        [DataMember]
        public string DataProvider { get; set; }

        [DataMember]
        public string DataSourceReference { get; set; }
    }

    [Serializable]
    public sealed class DataSources
    {
        /// <summary>
        /// Keyed by Name with the default comparer, so lookups are case-sensitive, matching
        /// DataSets.
        /// </summary>
        private readonly Dictionary<string, DataSource> _dataSources;

        [EditorBrowsable(EditorBrowsableState.Never)]
        public DataSources()
        {
            _dataSources = new Dictionary<string, DataSource>();
        }

        public DataSource this[string name]
            => _dataSources.TryGetValue(name, out var result) ? result : null;

        [DataMember]
        [Browsable(false)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public ICollection<DataSource> AllDataSources
        {
            get { return _dataSources.Values; }

            // Same replace-all contract as DataSets: a duplicate name keeps the last entry, and a
            // null Name throws.
            set
            {
                _dataSources.Clear();
                foreach (var dataSource in value)
                {
                    _dataSources[dataSource.Name] = dataSource;
                }
            }
        }
    }


    [Serializable]
    public sealed class DocumentMapProperties
    {
        [EditorBrowsable(EditorBrowsableState.Never)]
        public DocumentMapProperties()
        {
        }

        /// <summary>
        /// Names are matched ignoring case, so "level" and "LEVEL" both return Level, boxed as an
        /// int; any other name returns null.
        /// </summary>
        [IndexerName("Properties")]
        public object this[string property]
        {
            get
            {
                if (string.Equals(property, nameof(Path), StringComparison.OrdinalIgnoreCase))
                {
                    return Path;
                }
                else if (string.Equals(property, nameof(Level), StringComparison.OrdinalIgnoreCase))
                {
                    return Level;
                }
                else if (string.Equals(property, nameof(Label), StringComparison.OrdinalIgnoreCase))
                {
                    return Label;
                }
                else if (string.Equals(property, nameof(PageNumber), StringComparison.OrdinalIgnoreCase))
                {
                    return PageNumber;
                }

                return default(object);
            }
        }

        [DataMember]
        public string Path { get; set; }

        [DataMember]
        public int Level { get; set; }

        [DataMember]
        public string Label { get; set; }

        /// <summary>
        /// Always the fixed text "???", which is also what the indexer returns for "PageNumber".
        /// </summary>
        public string PageNumber => "???";
    }

    /// <summary>
    /// Each property queries the proxy again on every read, so values follow whichever point the
    /// engine currently treats as current, next or previous; nothing is cached.
    /// </summary>
    public sealed class DvChart
    {
        private ICalculationEngineProxy _proxy;

        internal DvChart(ICalculationEngineProxy proxy)
        {
            _proxy = proxy;
        }

        #region CurrentXxx

        /// <summary>
        /// The paths "current.value" and "current.dimension" back CurrentData and CurrentCategory;
        /// the Next and Previous groups below use the same suffixes under "next." and "previous.".
        /// </summary>
        public object CurrentDetail => Convert(_proxy.getIdentityValue("current.detail"));

        public object CurrentData => Convert(_proxy.getIdentityValue("current.value"));

        public object CurrentDataHigh => Convert(_proxy.getIdentityValue("current.high"));

        public object CurrentDataLow => Convert(_proxy.getIdentityValue("current.low"));

        public object CurrentDataOpen => Convert(_proxy.getIdentityValue("current.open"));

        public object CurrentDataClose => Convert(_proxy.getIdentityValue("current.close"));

        public object CurrentDataUpper => Convert(_proxy.getIdentityValue("current.upper"));

        public object CurrentDataLower => Convert(_proxy.getIdentityValue("current.lower"));

        public object CurrentCategory => Convert(_proxy.getIdentityValue("current.dimension"));

        #endregion CurrentXxx

        #region NextXxx

        public object NextDetail => Convert(_proxy.getIdentityValue("next.detail"));

        public object NextData => Convert(_proxy.getIdentityValue("next.value"));

        public object NextDataHigh => Convert(_proxy.getIdentityValue("next.high"));

        public object NextDataLow => Convert(_proxy.getIdentityValue("next.low"));

        public object NextDataOpen => Convert(_proxy.getIdentityValue("next.open"));

        public object NextDataClose => Convert(_proxy.getIdentityValue("next.close"));

        public object NextDataUpper => Convert(_proxy.getIdentityValue("next.upper"));

        public object NextDataLower => Convert(_proxy.getIdentityValue("next.lower"));

        public object NextCategory => Convert(_proxy.getIdentityValue("next.dimension"));

        #endregion NextXxx

        #region PreviousXxx

        public object PreviousDetail => Convert(_proxy.getIdentityValue("previous.detail"));

        public object PreviousData => Convert(_proxy.getIdentityValue("previous.value"));

        public object PreviousDataHigh => Convert(_proxy.getIdentityValue("previous.high"));

        public object PreviousDataLow => Convert(_proxy.getIdentityValue("previous.low"));

        public object PreviousDataOpen => Convert(_proxy.getIdentityValue("previous.open"));

        public object PreviousDataClose => Convert(_proxy.getIdentityValue("previous.close"));

        public object PreviousDataUpper => Convert(_proxy.getIdentityValue("previous.upper"));

        public object PreviousDataLower => Convert(_proxy.getIdentityValue("previous.lower"));

        public object PreviousCategory => Convert(_proxy.getIdentityValue("previous.dimension"));

        #endregion PreviousXxx

        #region Methods

        public object GetPlotDataPointValue(int plotIndex, string dataPointOrder, string valueId)
        {
            // A null valueId falls back to "value"; for example plotIndex 0, order "x" and valueId
            // null build "current.plots[0].points[x.index].value".
            return Convert(_proxy.getIdentityValue(string.Format("current.plots[{0}].points[{1}.index].{2}", plotIndex, dataPointOrder, valueId ?? "value")));
        }

        public object GetPlots()
        {
            // Unlike the other accessors, this returns the proxy result as is, without passing it
            // through Convert.
            return _proxy.getIdentityValue("current.plots");
        }

        #endregion Methods

        #region Property for DefaultMember

        /// <summary>
        /// Looks up the property through GetProperty instead of a hand-written name switch like the
        /// one in Field.
        /// </summary>
        [IndexerName("Properties")]
        public object this[string name]
        {
            get
            {
                return this.GetProperty(name);
            }
        }

        #endregion

        /// <summary>
        /// Null maps to null; int, double, float, bool, string and DateTime come back unchanged; a
        /// chart Date becomes its localDateTime; a DataValueType is unwrapped and its inner Value
        /// converted again; any other type is returned as is.
        /// </summary>
        public object Convert(object chartValue)
        {
            if (chartValue == null)
            {
                return null;
            }
            switch (chartValue)
            {
                case int intValue:
                    return intValue;
                case double doubleValue:
                    return doubleValue;
                case float floatValue:
                    return floatValue;
                case bool boolValue:
                    return boolValue;
                case string stringValue:
                    return stringValue;
                // This case must stay before DateTime, since it turns the chart's own date type
                // into a DateTime.
                case GrapeCity.DataVisualization.TypeScript.Date tsDate:
                    return tsDate.localDateTime;
                case DateTime dateValue:
                    return dateValue;
                case GrapeCity.DataVisualization.Options.DataValueType dataValueType:
                    // recursive convert
                    return Convert(dataValueType.Value);
                default:
                    return chartValue;
            }
        }
    }

    [Serializable]
    public sealed class Field
    {
        [EditorBrowsable(EditorBrowsableState.Never)]
        public Field() { }

        [DataMember]
        public string Name { get; set; }

        [DataMember]
        public object Value { get; set; }

        /// <summary>
        /// Matching ignores case, so "name" returns Name and "VALUE" returns Value; any other name
        /// returns null.
        /// </summary>
        [IndexerName("Properties")]
        public object this[string property]
        {
            get
            {
                if (string.Equals(property, nameof(Name), StringComparison.OrdinalIgnoreCase))
                {
                    return Name;
                }
                else if (string.Equals(property, nameof(Value), StringComparison.OrdinalIgnoreCase))
                {
                    return Value;
                }

                return default(object);
            }
        }
    }

    [Serializable]
    public sealed class Fields
    {
        private readonly List<Field> _fields;

        [EditorBrowsable(EditorBrowsableState.Never)]
        public Fields()
        {
            _fields = new List<Field>();
        }

        /// <summary>
        /// Returns the Field object itself, not its Value, chosen by a case-insensitive name match;
        /// with duplicate names the first one wins, and a null fieldName matches a field whose Name
        /// is null.
        /// </summary>
        public object this[string fieldName]
            => _fields.FirstOrDefault(a => string.Equals(a.Name, fieldName, StringComparison.OrdinalIgnoreCase));

        [DataMember]
        [Browsable(false)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public ICollection<Field> AllFields
        {
            // Hands out the backing list itself, so changes callers make to it change this
            // collection.
            get { return _fields; }

            set
            {
                _fields.Clear();
                // A null value makes AddRange throw after the list has already been cleared,
                // leaving the collection empty.
                _fields.AddRange(value);
            }
        }
    }

    /// <summary>
    /// Report-level values come from the report service and page counters from the page service;
    /// both must be non-null.
    /// </summary>
    public sealed class Globals
    {
        private readonly IReportInformationService _reportInfo;
        private readonly IPageInformationService _pageInfo;

        internal Globals(IReportInformationService reportInfo, IPageInformationService pageInfo)
        {
            _reportInfo = reportInfo ?? throw new ArgumentNullException(nameof(reportInfo));
            _pageInfo = pageInfo ?? throw new ArgumentNullException(nameof(pageInfo));
        }

        /// <summary>
        /// The copy shares the report service with the source object and only replaces the page
        /// service.
        /// </summary>
        private Globals(Globals other, IPageInformationService pageInfo)
        {
            if (pageInfo == null)
                throw new ArgumentNullException(nameof(pageInfo));

            _pageInfo = pageInfo;
            _reportInfo = other._reportInfo;
        }

        /// <summary>
        /// Gives one report context several page views, for example evaluating the same report
        /// values against a different page source.
        /// </summary>
        internal Globals Fork(IPageInformationService pageInfo)
        {
            return new Globals(this, pageInfo);
        }

        public DateTime ExecutionTime => _reportInfo.ExecutionTime;

        public string ReportFolder => _reportInfo.ReportFolder;

        public string ReportName => _reportInfo.ReportName;

        /// <summary>
        /// Each page value is an object, not an int, because a pending result becomes the character
        /// '?' and a missing one becomes null.
        /// </summary>
        public object PageNumber => GetPageInformation(a => a.GetPageNumber());

        public object TotalPages => GetPageInformation(a => a.GetPageCount());

        public object PageNumberInSection => GetPageInformation(a => a.GetPageNumberInSection());

        public object TotalPagesInSection => GetPageInformation(a => a.GetPageCountInSection());

        public object CumulativePageNumber => GetPageInformation(a => a.GetCumulativePageNumber());

        public object CumulativeTotalPages => GetPageInformation(a => a.GetCumulativePageCount());

        private object GetPageInformation(Func<IPageInformationService, PageInfoResult> property)
        {
            // The alternate is the boxed char '?', not a string.
            return GetPageInformation(property, '?');
        }

        /// <summary>
        /// A Pending status returns the alternate; a result that has a non-null value returns that
        /// value; any other case returns null.
        /// </summary>
        private object GetPageInformation(Func<IPageInformationService, PageInfoResult> property, object alternate)
        {
            var p = _pageInfo;

            if (p != null)
            {
                var result = property(p);
                if (result.Status == PageInfoStatus.Pending)
                    return alternate;
                else if (result.HasValue && result.Value != null)
                    return result.Value;
            }

            return null;
        }

        [IndexerName("Properties")]
        public object this[string name]
        {
            get
            {
                return this.GetProperty(name);
            }
        }
    }


    [Serializable]
    public sealed class MultiValueParameter : Parameter
    {
        private string[] _labels;
        private object[] _values;

        [EditorBrowsable(EditorBrowsableState.Never)]
        public MultiValueParameter() { }

        /// <summary>
        /// A null values array counts as 0 rather than throwing.
        /// </summary>
        public override int Count => _values?.Length ?? 0;

        public override bool IsMultiValue => true;

        [DataMember]
        public override object Label
        {
            get { return _labels; }
            // Only a string array or null is accepted; any other type throws InvalidCastException.
            // Unlike the base class, there is no fallback to the values' text.
            set { _labels = (string[])value; }
        }

        [DataMember]
        public override object Value
        {
            get { return _values; }
            // The cast accepts any reference-type array through array covariance, so a string[] is
            // stored as is, but an int[] throws InvalidCastException.
            set { _values = (object[])value; }
        }
    }


    [Serializable]
    public class Parameter
    {
        private string _label;

        [EditorBrowsable(EditorBrowsableState.Never)]
        public Parameter() { }

        [DataMember]
        public virtual object Value { get; set; }

        [DataMember]
        public string Name { get; set; }

        [DataMember]
        public string Prompt { get; set; }

        [DataMember]
        public virtual object Label
        {
            // An explicit label wins; otherwise the label is Value's text, so a Value of 5 gives
            // "5", and a null or DBNull Value gives an empty string.
            get { return _label ?? (Value == null || Value == DBNull.Value ? string.Empty : Value.ToString()); }
            // The label is stored as text, so assigning 12 stores "12", and assigning null clears
            // it so the Value-based fallback applies again.
            set { _label = value?.ToString(); }
        }

        public virtual int Count => 1;

        public virtual bool IsMultiValue => false;

        [IndexerName("Properties")]
        public object this[string name]
        {
            get
            {
                // Names are matched ignoring case, and the virtual members are used, so on a
                // MultiValueParameter "Value" and "Label" return arrays and "Count" returns the
                // array length.
                if ("Value".Equals(name, StringComparison.OrdinalIgnoreCase))
                {
                    return Value;
                }
                if ("Name".Equals(name, StringComparison.OrdinalIgnoreCase))
                {
                    return Name;
                }
                if ("Label".Equals(name, StringComparison.OrdinalIgnoreCase))
                {
                    return Label;
                }
                if ("Count".Equals(name, StringComparison.OrdinalIgnoreCase))
                {
                    return Count;
                }
                if ("Prompt".Equals(name, StringComparison.OrdinalIgnoreCase))
                {
                    return Prompt;
                }
                if ("IsMultiValue".Equals(name, StringComparison.OrdinalIgnoreCase))
                {
                    return IsMultiValue;
                }
                return null;
            }
        }
    }
}
