/*
 * Assigns a value of type T0 to each element of a map appearance rule by sorting the elements into
 * ranges. The rule's settings are read through an expression evaluator, each one only when it is
 * first accessed. The first use of Ranges or GetValue picks a resolver and caches it. Without a
 * data value expression, elements are paired with generated values by position. With numeric data,
 * values are grouped into numeric buckets; otherwise each distinct value gets its own range.
 * Subclasses supply the per-range values through CreateBucketValues.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.Enterprise.Data.Expressions;
using GrapeCity.ActiveReports.Core.Rendering.Expressions;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
	internal abstract class MapRuleBase<T0>
	{
		public IItemCollection<RangeBoundary<T0>> Ranges
		{
			get
			{
				return Resolver.Ranges;
			}
		}

		/// <summary>
		/// Returns the values handed out in order: resolvers give the i-th value to the i-th range
		/// or element, and use default(T0) for any range past the end of the sequence.
		/// </summary>
		protected abstract IEnumerable<T0> CreateBucketValues(int count);

		protected MapRuleBase(MapAppearanceRule rule, IEnumerable<object> elements, GrapeCity.ActiveReports.Core.Rendering.Expressions.IExpressionEvaluatorService evaluator)
		{
			if (rule == null)
			{
				throw new ArgumentNullException("rule");
			}
			if (elements == null)
			{
				throw new ArgumentNullException("elements");
			}
			if (evaluator == null)
			{
				throw new ArgumentNullException("evaluator");
			}
			Rule = rule;
			// The elements are turned into a list once, on first use; the resolvers index into
			// this list by position and iterate it.
			this.elements = new Lazy<IItemCollection<object>>(() => elements.ToItemCollection());
			// Optimal is the distribution used when the rule's expression yields nothing.
			this.distributionType = new Lazy<GrapeCity.ActiveReports.Rendering.Components.Map.MapRuleDistributionType>(() => evaluator.Evaluate<GrapeCity.ActiveReports.Rendering.Components.Map.MapRuleDistributionType>(rule.DistributionType, GrapeCity.ActiveReports.Rendering.Components.Map.MapRuleDistributionType.Optimal));
			this.bucketCount = new Lazy<int>(() => evaluator.Evaluate<int>(rule.BucketCount, 5));
			// NaN stands for "no explicit start" here and is passed to the grouping step
			// unchanged; EndValue below works the same way.
			this.startValue = new Lazy<double>(() => evaluator.Evaluate<double>(rule.StartValue, Double.NaN));
			this.endValue = new Lazy<double>(() => evaluator.Evaluate<double>(rule.EndValue, Double.NaN));
			this.legendText = new Lazy<string>(() => evaluator.Evaluate<string>(rule.LegendText, "#FROMVALUE{N0} - #TOVALUE{N0}"));
			// Custom buckets are only consulted when the distribution type is Custom.
			this.buckets = new Lazy<IItemCollection<MapBucketRange>>(() => rule.MapBuckets.Select(bucket => new MapBucketRange(bucket, evaluator)).ToItemCollection<MapBucketRange>());
		}

		private IItemCollection<MapBucketRange> Buckets
		{
			get
			{
				return buckets.Value;
			}
		}

		protected MapAppearanceRule Rule
		{
			get
			{
				return rule;
			}
			private set
			{
				rule = value;
			}
		}

		protected IItemCollection<object> Elements
		{
			get
			{
				return elements.Value;
			}
		}

		public GrapeCity.Enterprise.Data.Expressions.ExpressionInfo DataValue
		{
			get
			{
				return Rule.DataValue;
			}
		}

		public GrapeCity.ActiveReports.Rendering.Components.Map.MapRuleDistributionType DistributionType
		{
			get
			{
				return distributionType.Value;
			}
		}

		public int BucketCount
		{
			get
			{
				return bucketCount.Value;
			}
		}

		public double StartValue
		{
			get
			{
				return startValue.Value;
			}
		}

		public double EndValue
		{
			get
			{
				return endValue.Value;
			}
		}

		public string LegendName
		{
			get
			{
				return Rule.LegendName;
			}
		}

		public string LegendText
		{
			get
			{
				return legendText.Value;
			}
		}

		private MapRuleBase<T0>.RangeResolver2 Resolver
		{
			get
			{
				// The resolver is built on first use and then reused, so the chosen mode and its
				// ranges stay fixed from that point on.
				return resolver ?? (resolver = MapRuleBase<T0>.RangeResolver2.Create(this));
			}
		}

		public T0 GetValue(object element)
		{
			return Resolver.GetValue(element);
		}

		private class MapBucketRange
		{
			public double StartValue
			{
				get
				{
					return startValue.Value;
				}
			}

			public double EndValue
			{
				get
				{
					return endValue.Value;
				}
			}

			public MapBucketRange(MapBucket definition, GrapeCity.ActiveReports.Core.Rendering.Expressions.IExpressionEvaluatorService evaluator)
			{
				MapBucket mapBucket = definition;
				if (mapBucket == null)
				{
					throw new ArgumentNullException("definition");
				}
				// Unlike the rule-level settings, no fallback value is supplied for bucket bounds.
				startValue = new Lazy<double>(() => evaluator.Evaluate<double>(definition.StartValue));
				endValue = new Lazy<double>(() => evaluator.Evaluate<double>(definition.EndValue));
			}

			private readonly Lazy<double> startValue;

			private readonly Lazy<double> endValue;
		}

		private abstract class RangeResolver2
		{
			public abstract IItemCollection<RangeBoundary<T0>> Ranges
			{
				get;
			}

			public abstract T0 GetValue(object element);

			public static MapRuleBase<T0>.RangeResolver2 Create(MapRuleBase<T0> rule)
			{
				// With no data value expression there is nothing to group by, so the elements
				// themselves become the lookup keys.
				if (GrapeCity.Enterprise.Data.Expressions.ExpressionExtensions.IsNullOrEmpty(rule.Rule.DataValue))
				{
					return new DictionaryRangeResolver(rule);
				}
				// Nulls are dropped before the type check and the grouping, so neither ever sees a
				// null value.
				IEnumerable<object> values = rule.Elements.Where(value => value != null);
				if (HasNumericValues(values))
				{
					return new BucketRangeResolver(rule, values);
				}
				return new DistinctValueRangeResolver(rule, values);
			}

			private static bool HasNumericValues(IEnumerable<object> values)
			{
				object obj = values.FirstOrDefault();
				if (obj != null)
				{
					TypeCode typeCode = Type.GetTypeCode(obj.GetType());
					// TypeCode values SByte through Decimal form one contiguous block of 11 codes.
					// Subtracting SByte as unsigned makes lower codes wrap to large numbers, so
					// one comparison tests membership. Int32 (9) gives 4, which counts as numeric;
					// String (18) gives 13 and Boolean (3) wraps, so neither does. Only the first
					// non-null element is checked.
					if ((uint)(typeCode - TypeCode.SByte) <= 10U)
					{
						return true;
					}
				}
				return false;
			}

			protected RangeResolver2()
			{
			}

			internal class DictionaryRangeResolver : MapRuleBase<T0>.RangeResolver2
			{
				public DictionaryRangeResolver(MapRuleBase<T0> rule)
				{
					IItemCollection<object> elements = rule.Elements;
					IItemCollection<T0> values = rule.CreateBucketValues(elements.Count).ToItemCollection();
					// The loop stops at the shorter list, so elements beyond the generated values
					// get no entry and later resolve to default(T0).
					for (int i = 0; i < values.Count && i < elements.Count; i++)
					{
						// Dictionary.Add throws if the same element appears twice in the list.
						valuesByElement.Add(elements[i], values[i]);
					}
				}

				public override IItemCollection<RangeBoundary<T0>> Ranges
				{
					get
					{
						// This mode has no ranges, so an empty collection is returned each time.
						return new RangeBoundary<T0>[0].ToItemCollection<RangeBoundary<T0>>();
					}
				}

				public override T0 GetValue(object element)
				{
					if (!valuesByElement.ContainsKey(element))
					{
						return default(T0);
					}
					return valuesByElement[element];
				}

				private readonly IDictionary<object, T0> valuesByElement = new Dictionary<object, T0>();
			}

			internal class BucketRangeResolver : MapRuleBase<T0>.RangeResolver2
			{
				private readonly MapRuleBase<T0> rule;

				private readonly IItemCollection<RangeBoundary<T0>> ranges;

				public BucketRangeResolver(MapRuleBase<T0> rule, IEnumerable<object> data)
				{
					if (rule == null)
					{
						throw new ArgumentNullException("rule");
					}
					this.rule = rule;
					ranges = CreateRanges(rule, data).ToItemCollection();
				}

				private static IEnumerable<RangeBoundary<T0>> CreateRanges(MapRuleBase<T0> rule, IEnumerable<object> data)
				{
					if (rule.DistributionType != GrapeCity.ActiveReports.Rendering.Components.Map.MapRuleDistributionType.Custom)
					{
						// Each value is converted to double using the invariant culture. The
						// grouping returns boundary points, and N points make N-1 ranges.
						IItemCollection<double> boundaries = MapRuleGrouping.Group(data.Cast<IConvertible>().Select(value => value.ToDouble(CultureInfo.InvariantCulture)), rule.BucketCount, rule.StartValue, rule.EndValue, rule.DistributionType).ToItemCollection<double>();
						if (boundaries.Count <= 0)
						{
							return Enumerable.Empty<RangeBoundary<T0>>();
						}
						// Math.Max keeps one value available when only a single boundary comes
						// back. For example, boundaries 0, 10, 20 request 2 values.
						return CreateBoundaryRanges(boundaries, rule.CreateBucketValues(Math.Max(1, boundaries.Count - 1)).ToItemCollection());
					}
					IItemCollection<MapBucketRange> buckets = rule.Buckets;
					if (buckets == null || buckets.Count <= 0)
					{
						return Enumerable.Empty<RangeBoundary<T0>>();
					}
					return CreateBucketRanges(buckets, rule.CreateBucketValues(buckets.Count).ToItemCollection());
				}

				private static IEnumerable<RangeBoundary<T0>> CreateBoundaryRanges(IItemCollection<double> boundaries, IItemCollection<T0> values)
				{
					int count = boundaries.Count;
					// A single boundary becomes one closed range that holds just that point.
					if (count == 1)
					{
						yield return RangeBoundary<T0>.Create(boundaries[0], boundaries[0], true, true, values.Count > 0 ? values[0] : default(T0));
					}
					else if (count > 1)
					{
						for (int i = 0; i < count - 1; i++)
						{
							T0 value = i >= values.Count ? default(T0) : values[i];
							// Every range includes its start, but only the last one includes its
							// end, so a value on an inner boundary goes to the upper range. With
							// boundaries 0, 10, 20 the ranges are [0,10) and [10,20], and 10 falls
							// into the second.
							yield return RangeBoundary<T0>.Create(boundaries[i], boundaries[i + 1], true, i + 1 == count - 1, value);
						}
					}
				}

				private static IEnumerable<RangeBoundary<T0>> CreateBucketRanges(IItemCollection<MapBucketRange> buckets, IItemCollection<T0> values)
				{
					for (int i = 0; i < buckets.Count; i++)
					{
						MapBucketRange bucket = buckets[i];
						// A bucket includes its end only if it is the last bucket or the next one
						// does not start where it ends. This way, neighbouring buckets that share
						// a bound never both claim that value.
						bool includeEnd = i == buckets.Count - 1 || !DoubleExtensions.Equal(bucket.EndValue, buckets[i + 1].StartValue);
						T0 value = i >= values.Count ? default(T0) : values[i];
						yield return RangeBoundary<T0>.Create(bucket.StartValue, bucket.EndValue, true, includeEnd, value);
					}
				}

				public override IItemCollection<RangeBoundary<T0>> Ranges
				{
					get
					{
						return ranges;
					}
				}

				public override T0 GetValue(object element)
				{
					if (element == null)
					{
						throw new ArgumentNullException("element");
					}
					// The first matching range wins; a value that matches no range yields
					// default(T0).
					return Ranges.Where(range => range.IsInRange(element)).Select(range => range.Value).FirstOrDefault();
				}
			}

			internal class DistinctValueRangeResolver : MapRuleBase<T0>.RangeResolver2
			{
				private readonly MapRuleBase<T0> rule;

				private readonly IItemCollection<RangeBoundary<T0>> ranges;

				public DistinctValueRangeResolver(MapRuleBase<T0> rule, IEnumerable<object> data)
				{
					if (rule == null)
					{
						throw new ArgumentNullException("rule");
					}
					this.rule = rule;
					// Values that are not IComparable get null as their sort key, which the
					// default comparer places first. Distinct then keeps that order, so range i
					// and generated value i follow the sorted sequence.
					IItemCollection<object> distinctValues = data.OrderBy(value => value is IComparable ? value : null).Distinct().ToItemCollection();
					IItemCollection<T0> values = rule.CreateBucketValues(distinctValues.Count).ToItemCollection();
					ranges = CreateRanges(distinctValues, values);
				}

				private static IItemCollection<RangeBoundary<T0>> CreateRanges(IEnumerable<object> distinctValues, IItemCollection<T0> values)
				{
					// Each distinct value becomes a range matching only that value, paired with
					// the value at the same index.
					return distinctValues.Select((value, index) => RangeBoundary<T0>.Create(value, index >= values.Count ? default(T0) : values[index])).ToItemCollection();
				}

				public override IItemCollection<RangeBoundary<T0>> Ranges
				{
					get
					{
						return ranges;
					}
				}

				public override T0 GetValue(object element)
				{
					if (element == null)
					{
						throw new ArgumentNullException("element");
					}
					// Nulls were removed before the ranges were built, so a null element is
					// rejected here rather than being searched for.
					return Ranges.Where(range => range.IsInRange(element)).Select(range => range.Value).FirstOrDefault();
				}
			}
		}

		private MapAppearanceRule rule;

		/// <summary>
		/// Stays null until Resolver first creates it.
		/// </summary>
		private MapRuleBase<T0>.RangeResolver2 resolver;

		private readonly Lazy<IItemCollection<object>> elements;

		private readonly Lazy<GrapeCity.ActiveReports.Rendering.Components.Map.MapRuleDistributionType> distributionType;

		private readonly Lazy<int> bucketCount;

		private readonly Lazy<double> startValue;

		private readonly Lazy<double> endValue;

		private readonly Lazy<string> legendText;

		private readonly Lazy<IItemCollection<MapRuleBase<T0>.MapBucketRange>> buckets;
	}
}
