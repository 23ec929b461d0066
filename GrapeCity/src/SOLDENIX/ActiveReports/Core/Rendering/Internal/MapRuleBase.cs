/*
 * Turns a map appearance rule and a set of map elements into value ranges, each paired with a
 * value of type T that a derived class supplies through ProduceValues, and finds the value for a
 * given element. The rule's settings are evaluated lazily through the expression evaluator, and
 * some fall back to defaults. On the first call to Ranges or GetValue, one of three strategies is
 * chosen and cached. Elements are paired one to one when the rule has no data value expression,
 * numeric data is split into buckets, and other data gets one range per distinct value.
 */
namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
	using MapRuleDistributionType = GrapeCity.ActiveReports.Rendering.Components.Map.MapRuleDistributionType;
  using System;
  using System.Collections.Generic;
  using System.Globalization;
  using System.Linq;
  using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
  using GrapeCity.ActiveReports.PageReportModel;
  using GrapeCity.ActiveReports.Rendering.Components.Map;
  using GrapeCity.Enterprise.Data.Expressions;
  using GrapeCity.ActiveReports.Core.Rendering;
  using GrapeCity.ActiveReports.Core.Rendering.Expressions;
  internal abstract class MapRuleBase<T>
  {
    /// <summary>
    /// Each lazy field is evaluated on its first read and then reused, so the evaluator is only
    /// called when a setting is actually needed.
    /// </summary>
    private readonly Lazy<IItemCollection<object>> elements;
    private readonly Lazy<MapRuleDistributionType> distributionType;
    private readonly Lazy<int> bucketCount;
    private readonly Lazy<double> startValue;
    private readonly Lazy<double> endValue;
    private readonly Lazy<string> legendText;
    private readonly Lazy<IItemCollection<BucketBounds>> buckets;
    private MapAppearanceRule rule;
    private RangeProvider2 valueMapping;
    /// <summary>
    /// Must return the values for the given number of ranges or elements, in order; when it returns
    /// fewer, the missing slots get default(T).
    /// </summary>
    protected abstract IEnumerable<T> ProduceValues(int count);
    protected MapRuleBase(MapAppearanceRule rule, IEnumerable<object> elements, IExpressionEvaluatorService evaluator)
    {
      if (rule == null)
        throw new ArgumentNullException(nameof (rule));
      if (elements == null)
        throw new ArgumentNullException(nameof (elements));
      if (evaluator == null)
        throw new ArgumentNullException(nameof (evaluator));
      this.rule = rule;
      // The incoming sequence is captured and only materialized the first time Elements is read.
      this.elements = new Lazy<IItemCollection<object>>((Func<IItemCollection<object>>) (() => elements.ToItemCollection<object>()));
      // When an expression is absent, the defaults are Optimal distribution, 5 buckets, NaN start
      // and end values, and the given legend format.
      this.distributionType = new Lazy<MapRuleDistributionType>((Func<MapRuleDistributionType>) (() => evaluator.Evaluate<MapRuleDistributionType>(rule.DistributionType, MapRuleDistributionType.Optimal)));
      this.bucketCount = new Lazy<int>((Func<int>) (() => evaluator.Evaluate<int>(rule.BucketCount, 5)));
      this.startValue = new Lazy<double>((Func<double>) (() => evaluator.Evaluate<double>(rule.StartValue, double.NaN)));
      this.endValue = new Lazy<double>((Func<double>) (() => evaluator.Evaluate<double>(rule.EndValue, double.NaN)));
      this.legendText = new Lazy<string>((Func<string>) (() => evaluator.Evaluate<string>(rule.LegendText, "#FROMVALUE{N0} - #TOVALUE{N0}")));
      // Only the bucket list is built here; each bucket's bounds are evaluated later, when first
      // read.
      this.buckets = new Lazy<IItemCollection<BucketBounds>>((Func<IItemCollection<BucketBounds>>) (() => rule.MapBuckets.Select<MapBucket, BucketBounds>((Func<MapBucket, BucketBounds>) (a => new BucketBounds(a, evaluator))).ToItemCollection<BucketBounds>()));
    }

    private IItemCollection<BucketBounds> Buckets
    {
      get => this.buckets.Value;
    }

    protected MapAppearanceRule Rule
    {
      get => this.rule;
      private set => this.rule = value;
    }

    protected IItemCollection<object> Elements => this.elements.Value;

    /// <summary>
    /// Unlike the lazily evaluated settings, DataValue and LegendName are passed through from the
    /// rule unevaluated.
    /// </summary>
    public ExpressionInfo DataValue => this.Rule.DataValue;

    public MapRuleDistributionType DistributionType => this.distributionType.Value;

    public int BucketCount => this.bucketCount.Value;

    public double StartValue => this.startValue.Value;

    public double EndValue => this.endValue.Value;

    public string LegendName => this.Rule.LegendName;

    public string LegendText => this.legendText.Value;

    private MapRuleBase<T>.RangeProvider2 Mapping
    {
      // The strategy is chosen once, using the settings and elements as they are at that moment,
      // and it is not rebuilt afterwards.
      get => this.valueMapping ?? (this.valueMapping = MapRuleBase<T>.RangeProvider2.Create(this));
    }

    public IItemCollection<ValueRange<T>> Ranges => this.Mapping.Ranges;

    public T GetValue(object element) => this.Mapping.GetValue(element);

    private abstract class RangeProvider2
    {
      public abstract IItemCollection<ValueRange<T>> Ranges { get; }

      public abstract T GetValue(object element);

      public static MapRuleBase<T>.RangeProvider2 Create(
        MapRuleBase<T> wrapper)
      {
        // With no data value expression, the elements themselves are the keys, so the dictionary
        // strategy is used.
        if (wrapper.Rule.DataValue.IsNullOrEmpty())
          return new MapRuleBase<T>.RangeProvider2.DictionaryRangeProvider(wrapper);
        // Null elements are dropped before the type test, so neither the bucket nor the ordinal
        // strategy ever sees null.
        IEnumerable<object> source = wrapper.Elements.Where<object>((Func<object, bool>) (t => t != null));
        return MapRuleBase<T>.RangeProvider2.IsNumbers(source) ? (MapRuleBase<T>.RangeProvider2) new MapRuleBase<T>.RangeProvider2.BucketRangeProvider(wrapper, source) : new MapRuleBase<T>.RangeProvider2.OrdinalRangeProvider(wrapper, source);
      }

      /// <summary>
      /// Only the first element decides; the rest are assumed to share its type. An empty sequence,
      /// strings, booleans and chars all count as non-numeric, which selects the ordinal strategy.
      /// </summary>
      private static bool IsNumbers(IEnumerable<object> values)
      {
        object first = values.FirstOrDefault<object>();
        if (first != null)
        {
          switch (Type.GetTypeCode(first.GetType()))
          {
            case TypeCode.Byte:
            case TypeCode.Decimal:
            case TypeCode.Double:
            case TypeCode.Int16:
            case TypeCode.Int32:
            case TypeCode.Int64:
            case TypeCode.SByte:
            case TypeCode.Single:
            case TypeCode.UInt16:
            case TypeCode.UInt32:
            case TypeCode.UInt64:
              return true;
          }
        }
        return false;
      }

      internal class DictionaryRangeProvider : MapRuleBase<T>.RangeProvider2
      {
        /// <summary>
        /// Maps each element to its produced value. The elements are not null-filtered or
        /// de-duplicated here, and Dictionary.Add throws on a duplicate or null key.
        /// </summary>
        private readonly IDictionary<object, T> colors = new Dictionary<object, T>();

        public DictionaryRangeProvider(MapRuleBase<T> owner)
        {
          IItemCollection<object> elements = owner.Elements;
          IItemCollection<T> itemCollection = owner.ProduceValues(elements.Count).ToItemCollection<T>();
          // Elements and values are paired by index, up to the shorter of the two lists.
          for (int index = 0; index < itemCollection.Count && index < elements.Count; ++index)
            this.colors.Add(elements[index], itemCollection[index]);
        }

        /// <summary>
        /// This strategy exposes no ranges, and a new empty collection is returned on each read.
        /// </summary>
        public override IItemCollection<ValueRange<T>> Ranges => new ValueRange<T>[0].ToItemCollection<ValueRange<T>>();

        public override T GetValue(object element)
        {
          // An element that was not in the original set gets default(T).
          return !this.colors.ContainsKey(element) ? default (T) : this.colors[element];
        }
      }

      internal class BucketRangeProvider : MapRuleBase<T>.RangeProvider2
      {
        private readonly MapRuleBase<T> owner;
        private readonly IItemCollection<ValueRange<T>> ranges;

        public BucketRangeProvider(MapRuleBase<T> owner, IEnumerable<object> series)
        {
          if (owner == null)
            throw new ArgumentNullException("rule");
          this.owner = owner;
          this.ranges = MapRuleBase<T>.RangeProvider2.BucketRangeProvider.GetRanges(owner, series).ToItemCollection<ValueRange<T>>();
        }

        private static IEnumerable<ValueRange<T>> GetRanges(MapRuleBase<T> owner, IEnumerable<object> series)
        {
          IItemCollection<double> itemCollection;
          // Outside Custom, the numbers are converted to double with the invariant culture and
          // grouped into border values. N borders give N-1 ranges, so N-1 values are requested,
          // with a minimum of 1. For example, the borders 0, 10, 20, 30 give three ranges and call
          // ProduceValues(3).
          if (owner.DistributionType != MapRuleDistributionType.Custom)
          {
            itemCollection = DistributionGrouping.Group(series.Cast<IConvertible>().Select<IConvertible, double>((Func<IConvertible, double>) (t => t.ToDouble(CultureInfo.InvariantCulture))), owner.BucketCount, owner.StartValue, owner.EndValue, owner.DistributionType).ToItemCollection<double>();
            return itemCollection.Count <= 0 ? Enumerable.Empty<ValueRange<T>>() : MapRuleBase<T>.RangeProvider2.BucketRangeProvider.GetRanges(itemCollection, owner.ProduceValues(Math.Max(1, itemCollection.Count - 1)).ToItemCollection<T>());
          }
          // In Custom mode the rule's explicit buckets are used, and one value is produced per
          // bucket.
          IItemCollection<MapRuleBase<T>.BucketBounds> buckets = owner.Buckets;
          return buckets == null || buckets.Count <= 0 ? Enumerable.Empty<ValueRange<T>>() : MapRuleBase<T>.RangeProvider2.BucketRangeProvider.GetRanges(buckets, owner.ProduceValues(buckets.Count).ToItemCollection<T>());
        }

        private static IEnumerable<ValueRange<T>> GetRanges(IItemCollection<double> values, IItemCollection<T> colors)
        {
          int borders = values.Count;
          // A single border becomes one closed range, from that value to itself, so the data still
          // matches.
          if (borders == 1)
          {
            yield return ValueRange<T>.Create(values[0], values[0], true, true, colors.Count > 0 ? colors[0] : default (T));
          }
          else
          {
            if (borders <= 1)
              yield break;
            for (int i = 0; i < borders - 1; ++i)
            {
              // Every range includes its start value. Only the last range also includes its end,
              // so a shared border falls into the higher range. With the borders 0, 10, 20, the
              // value 10 goes to the second range and 20 is still covered.
              yield return ValueRange<T>.Create(values[i], values[i + 1], true, i + 1 == borders - 1, i < colors.Count ? colors[i] : default (T));
            }
          }
        }

        private static IEnumerable<ValueRange<T>> GetRanges(
          IItemCollection<MapRuleBase<T>.BucketBounds> ranges,
          IItemCollection<T> colors)
        {
          for (int i = 0; i < ranges.Count; ++i)
          {
            MapRuleBase<T>.BucketBounds range = ranges[i];
            // A bucket's end is included only when it is the last bucket or the next bucket does
            // not start at that value. For example, with the buckets 0–10 and 10–20, the value 10
            // goes to the second bucket, but with 0–10 and 15–20 it stays in the first.
            bool includeEnd = i == ranges.Count - 1 || !DoubleExtensions.Equal(range.EndValue, ranges[i + 1].StartValue);
            yield return ValueRange<T>.Create(range.StartValue, range.EndValue, true, includeEnd, i < colors.Count ? colors[i] : default (T));
          }
        }

        public override IItemCollection<ValueRange<T>> Ranges => this.ranges;

        public override T GetValue(object element)
        {
          if (element == null)
            throw new ArgumentNullException(nameof (element));
          // The ranges are scanned in order and the first match wins; a value outside every range
          // yields default(T).
          return this.Ranges.Where<ValueRange<T>>((Func<ValueRange<T>, bool>) (i => i.IsInRange(element))).Select<ValueRange<T>, T>((Func<ValueRange<T>, T>) (t => t.Value)).FirstOrDefault<T>();
        }
      }

      internal class OrdinalRangeProvider : MapRuleBase<T>.RangeProvider2
      {
        private readonly MapRuleBase<T> owner;
        private readonly IItemCollection<ValueRange<T>> ranges;

        public OrdinalRangeProvider(MapRuleBase<T> owner, IEnumerable<object> source)
        {
          if (owner == null)
            throw new ArgumentNullException("rule");
          this.owner = owner;
          // Elements that are not IComparable are sorted with a null key. Distinct then uses
          // default equality, so each distinct value appears once, in sorted order. For example,
          // "B", "A", "B" becomes A, B, and ProduceValues(2) is called.
          IItemCollection<object> unique = source.OrderBy<object, object>((Func<object, object>) (a => a is IComparable ? a : null)).Distinct<object>().ToItemCollection<object>();
          IItemCollection<T> colors = owner.ProduceValues(unique.Count).ToItemCollection<T>();
          this.ranges = MapRuleBase<T>.RangeProvider2.OrdinalRangeProvider.GetRanges(unique, colors);
        }

        private static IItemCollection<ValueRange<T>> GetRanges(
          IEnumerable<object> unique,
          IItemCollection<T> colors)
        {
          // The indexed Select pairs the i-th distinct value with the i-th produced value,
          // creating one single-value range for each.
          return unique.Select<object, ValueRange<T>>((Func<object, int, ValueRange<T>>) ((a, i) => ValueRange<T>.Create(a, i < colors.Count ? colors[i] : default (T)))).ToItemCollection<ValueRange<T>>();
        }

        public override IItemCollection<ValueRange<T>> Ranges => this.ranges;

        public override T GetValue(object element)
        {
          if (element == null)
            throw new ArgumentNullException(nameof (element));
          // An element matches only the range created for an equal value; unknown values give
          // default(T), and null throws.
          return this.Ranges.Where<ValueRange<T>>((Func<ValueRange<T>, bool>) (i => i.IsInRange(element))).Select<ValueRange<T>, T>((Func<ValueRange<T>, T>) (t => t.Value)).FirstOrDefault<T>();
        }
      }
    }

    /// <summary>
    /// Holds one custom bucket's start and end, each evaluated from its definition on first read
    /// with no fallback default.
    /// </summary>
    private class BucketBounds
    {
      private readonly Lazy<double> startValue;
      private readonly Lazy<double> endValue;

      public BucketBounds(MapBucket definition, IExpressionEvaluatorService evaluator)
      {
        if (definition == null)
          throw new ArgumentNullException(nameof (definition));
        this.startValue = new Lazy<double>((Func<double>) (() => evaluator.Evaluate<double>(definition.StartValue)));
        this.endValue = new Lazy<double>((Func<double>) (() => evaluator.Evaluate<double>(definition.EndValue)));
      }

      public double StartValue => this.startValue.Value;

      public double EndValue => this.endValue.Value;
    }
  }
}
