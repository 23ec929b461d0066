/*
 * Computes grouped aggregate values (sums, averages, extremes, counts, statistics, median, mode,
 * distinct sums, conditional and list aggregates) by keeping each running state inside an
 * Aggregate value rather than in the strategy objects. Get maps an AggregateFunction to a
 * strategy. The caller starts from CreateEmptyAggregate, feeds rows through Accumulate, merges
 * partial results with Combine and reads the answer with GetValue. Each strategy reads and writes
 * only the Aggregate's VariantData and IntData, so the shared instances hold no per-group state.
 * ToValues flattens a state into a Variant array, and CreateAggregate rebuilds a state from an
 * array with the same layout.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using GrapeCity.Enterprise.Data.DataEngine.Aggregates;
using GrapeCity.Enterprise.Data.Expressions.Evaluation;

namespace GrapeCity.Data.DataEngine.Functions2
{
	/// <summary>
	/// Base for all strategies. The abstract members at the end of the class define the contract
	/// that each nested strategy fills in, and Get picks the concrete one.
	/// </summary>
	internal abstract class AggregateStrategy
	{
		/// <summary>
		/// Placeholder strategy for AggregateFunction.Aggregate: it ignores every row, keeps the
		/// first operand on Combine, reports Null and flattens to an empty array.
		/// </summary>
		private sealed class NoOpStrategy : AggregateStrategy
		{
			public override void Accumulate(ref Aggregate aggregate, Variant[] data)
			{
			}

			public override Aggregate Combine(Aggregate aggregate1, ref Aggregate aggregate2)
			{
				return aggregate1;
			}

			public override Variant GetValue(ref Aggregate aggregate)
			{
				return Variant.Null;
			}

			internal override Variant[] ToValues(ref Aggregate by)
			{
				return Array.Empty<Variant>();
			}

			internal override Aggregate CreateAggregate(Variant[] by)
			{
				return CreateEmptyAggregate();
			}

			internal override Aggregate CreateEmptyAggregate()
			{
				// Tagged with AggregateFunction.Aggregate, so even the empty state names the
				// function it belongs to.
				return new Aggregate(AggregateFunction.Aggregate, Variant.Null, 0);
			}
		}

		/// <summary>
		/// Base for strategies that read only the first argument of each row. It also exposes the
		/// one-value Accumulate through IAccumulator, so callers can skip building an array.
		/// </summary>
		private abstract class SingleValueStrategy : AggregateStrategy, IAccumulator
		{
			public abstract void Accumulate(ref Aggregate aggregate, Variant data);

			/// <summary>
			/// The default result is the stored VariantData; strategies whose state lives elsewhere
			/// (counts, sets, lists) override this.
			/// </summary>
			public override Variant GetValue(ref Aggregate a)
			{
				return a.VariantData;
			}

			public override void Accumulate(ref Aggregate aggregate, Variant[] data)
			{
				// Only data[0] is used and any further arguments are ignored; an empty array would
				// throw IndexOutOfRangeException.
				Accumulate(ref aggregate, data[0]);
			}
		}

		/// <summary>
		/// Keeps the running total in VariantData; IntData stays at 0.
		/// </summary>
		private sealed class SumStrategy : SingleValueStrategy
		{
			/// <summary>
			/// Each concrete strategy other than NoOpStrategy keeps one static Instance, which Get
			/// returns. This works because all state lives in the Aggregate passed in.
			/// </summary>
			public static readonly AggregateStrategy.SumStrategy Instance = new SumStrategy();

			public override void Accumulate(ref Aggregate agg, Variant value)
			{
				// Null and empty-string inputs are skipped, so they never reach the Variant
				// addition.
				if (!value.IsNullOrEmptyString)
				{
					agg.VariantData += value;
				}
			}

			public override Aggregate Combine(Aggregate aggregate1, ref Aggregate aggregate2)
			{
				// Both operands must be Sum states; a mismatch throws ArgumentNullException naming
				// the operand.
				if (aggregate1.Function != AggregateFunction.Sum)
				{
					throw new ArgumentNullException("aggregate1");
				}
				if (aggregate2.Function != AggregateFunction.Sum)
				{
					throw new ArgumentNullException("aggregate2");
				}
				// When neither side saw a value, the merged sum stays Null instead of becoming a
				// number, so an all-empty group still reports Null.
				if (aggregate1.VariantData.IsNull && aggregate2.VariantData.IsNull)
				{
					return new Aggregate(AggregateFunction.Sum, Variant.Null, 0);
				}
				// The merged total is built on aggregate1 and returned; aggregate2 is only read.
				aggregate1.VariantData += aggregate2.VariantData;
				return aggregate1;
			}

			public override Variant GetValue(ref Aggregate a)
			{
				return a.VariantData;
			}

			internal override Variant[] ToValues(ref Aggregate by)
			{
				// The layout is one element, the running total, which CreateAggregate reads back
				// from by[0].
				return new Variant[1] { by.VariantData };
			}

			internal override Aggregate CreateAggregate(Variant[] by)
			{
				return new Aggregate(AggregateFunction.Sum, by[0], 0);
			}

			internal override Aggregate CreateEmptyAggregate()
			{
				return new Aggregate(AggregateFunction.Sum, Variant.Null, 0);
			}
		}

		/// <summary>
		/// Keeps the running sum in VariantData and the count of accepted values in IntData. The
		/// mean is formed only in GetValue, which lets partial results be merged exactly.
		/// </summary>
		private sealed class AverageStrategy : SingleValueStrategy
		{
			public static readonly AggregateStrategy.AverageStrategy Instance = new AverageStrategy();

			/// <summary>
			/// Null and empty strings change neither the sum nor the count, so they do not pull the
			/// mean toward zero.
			/// </summary>
			public override void Accumulate(ref Aggregate agg, Variant value)
			{
				if (!value.IsNullOrEmptyString)
				{
					agg.VariantData += value;
					agg.IntData++;
				}
			}

			public override Aggregate Combine(Aggregate agg1, ref Aggregate agg2)
			{
				if (agg1.Function != AggregateFunction.Avg)
				{
					throw new ArgumentNullException("agg1");
				}
				if (agg2.Function != AggregateFunction.Avg)
				{
					throw new ArgumentNullException("agg2");
				}
				// Sums and counts are added separately. Averaging the two partial means would give
				// a different result when the parts differ in size. Example: (sum 6, count 3) and
				// (sum 4, count 1) merge to 10 over 4, which is 2.5, while the mean of 2 and 4 is
				// 3.
				agg1.VariantData += agg2.VariantData;
				agg1.IntData += agg2.IntData;
				return agg1;
			}

			public override Variant GetValue(ref Aggregate agg)
			{
				// A count of zero means no value was accepted, so the mean is Null rather than a
				// division by zero.
				if (agg.IntData <= 0)
				{
					return Variant.Null;
				}
				// Example: sum 10 and count 4 give 10 / 4 = 2.5, following Variant division.
				return agg.VariantData / new Variant(agg.IntData);
			}

			internal override Variant[] ToValues(ref Aggregate by)
			{
				// The layout is [sum, count]; CreateAggregate reads the count back by casting
				// by[1] to int.
				return new Variant[2]
				{
					by.VariantData,
					new Variant(by.IntData)
				};
			}

			internal override Aggregate CreateAggregate(Variant[] by)
			{
				return new Aggregate(AggregateFunction.Avg, by[0], (int)by[1]);
			}

			internal override Aggregate CreateEmptyAggregate()
			{
				// Starts the sum at numeric 0, unlike Sum, which starts at Null.
				return new Aggregate(AggregateFunction.Avg, new Variant(0), 0);
			}
		}

		/// <summary>
		/// IntData works as a has-value flag: 0 before the first accepted value, 1 after it.
		/// </summary>
		private sealed class MaxStrategy : SingleValueStrategy
		{
			public static readonly AggregateStrategy.MaxStrategy Instance = new MaxStrategy();

			public override void Accumulate(ref Aggregate agg, Variant value)
			{
				if (value.IsNullOrEmptyString)
				{
					return;
				}
				// The first accepted value is stored outright, so it is never compared with the
				// initial Null.
				if (agg.IntData == 0)
				{
					agg.VariantData = value;
					agg.IntData = 1;
				}
				else
				{
					Variant variantData = agg.VariantData;
					// Keeps the larger value using the Variant < operator; on equality the stored
					// value is kept.
					agg.VariantData = ((variantData < value) ? value : variantData);
				}
			}

			public override Aggregate Combine(Aggregate agg1, ref Aggregate agg2)
			{
				if (agg1.Function != AggregateFunction.Max)
				{
					throw new ArgumentNullException("agg1");
				}
				if (agg2.Function != AggregateFunction.Max)
				{
					throw new ArgumentNullException("agg2");
				}
				// An empty left side yields the right side unchanged, whatever it holds.
				if (agg1.IntData == 0)
				{
					return agg2;
				}
				// Ties keep agg1's value, and the merged result is marked as holding a value.
				Variant data = ((agg1.VariantData < agg2.VariantData) ? agg2.VariantData : agg1.VariantData);
				return new Aggregate(AggregateFunction.Max, data, 1);
			}

			internal override Variant[] ToValues(ref Aggregate by)
			{
				// An empty state flattens to an empty array, and CreateAggregate turns an empty
				// array back into an empty state, so the round trip keeps the has-value flag.
				if (by.IntData != 1)
				{
					return Array.Empty<Variant>();
				}
				return new Variant[1] { by.VariantData };
			}

			internal override Aggregate CreateEmptyAggregate()
			{
				return new Aggregate(AggregateFunction.Max, Variant.Null, 0);
			}

			internal override Aggregate CreateAggregate(Variant[] by)
			{
				if (by.Length == 0)
				{
					return new Aggregate(AggregateFunction.Max, Variant.Null, 0);
				}
				return new Aggregate(AggregateFunction.Max, by[0], 1);
			}
		}

		/// <summary>
		/// Mirrors MaxStrategy with the comparison reversed; IntData is the same has-value flag.
		/// </summary>
		private sealed class MinStrategy : SingleValueStrategy
		{
			public static readonly AggregateStrategy.MinStrategy Instance = new MinStrategy();

			public override void Accumulate(ref Aggregate agg, Variant value)
			{
				if (value.IsNullOrEmptyString)
				{
					return;
				}
				if (agg.IntData == 0)
				{
					agg.VariantData = value;
					agg.IntData = 1;
				}
				else
				{
					Variant variantData = agg.VariantData;
					// Keeps the smaller value using the Variant > operator; equal values leave the
					// stored one.
					agg.VariantData = ((variantData > value) ? value : variantData);
				}
			}

			public override Aggregate Combine(Aggregate agg1, ref Aggregate agg2)
			{
				// A function mismatch here throws ArgumentOutOfRangeException rather than the
				// ArgumentNullException used by Sum and Max.
				if (agg1.Function != AggregateFunction.Min)
				{
					throw new ArgumentOutOfRangeException("agg1");
				}
				if (agg2.Function != AggregateFunction.Min)
				{
					throw new ArgumentOutOfRangeException("agg2");
				}
				// An empty left side yields the right side unchanged. Otherwise the smaller value
				// wins and ties keep agg1's.
				if (agg1.IntData == 0)
				{
					return agg2;
				}
				Variant data = ((agg1.VariantData > agg2.VariantData) ? agg2.VariantData : agg1.VariantData);
				return new Aggregate(AggregateFunction.Min, data, 1);
			}

			internal override Variant[] ToValues(ref Aggregate by)
			{
				if (by.IntData != 1)
				{
					return Array.Empty<Variant>();
				}
				return new Variant[1] { by.VariantData };
			}

			internal override Aggregate CreateEmptyAggregate()
			{
				return new Aggregate(AggregateFunction.Min, Variant.Null, 0);
			}

			internal override Aggregate CreateAggregate(Variant[] by)
			{
				if (by.Length == 0)
				{
					return new Aggregate(AggregateFunction.Min, Variant.Null, 0);
				}
				return new Aggregate(AggregateFunction.Min, by[0], 1);
			}
		}

		/// <summary>
		/// Counts non-null, non-empty values in IntData; Accumulate and GetValue never read
		/// VariantData.
		/// </summary>
		private sealed class CountStrategy : SingleValueStrategy
		{
			public static readonly AggregateStrategy.CountStrategy Instance = new CountStrategy();

			public override void Accumulate(ref Aggregate a, Variant value)
			{
				if (!value.IsNullOrEmptyString)
				{
					a.IntData++;
				}
			}

			public override Aggregate Combine(Aggregate a1, ref Aggregate a2)
			{
				if (a1.Function != AggregateFunction.Count)
				{
					throw new ArgumentNullException("a1");
				}
				if (a2.Function != AggregateFunction.Count)
				{
					throw new ArgumentNullException("a2");
				}
				// The merged count is the plain sum of both counts, so 3 and 4 give 7.
				return new Aggregate(AggregateFunction.Count, Variant.Null, a1.IntData + a2.IntData);
			}

			public override Variant GetValue(ref Aggregate a)
			{
				return new Variant(a.IntData);
			}

			internal override Variant[] ToValues(ref Aggregate by)
			{
				return new Variant[1]
				{
					new Variant(by.IntData)
				};
			}

			internal override Aggregate CreateEmptyAggregate()
			{
				return new Aggregate(AggregateFunction.Count, new Variant(0), 0);
			}

			internal override Aggregate CreateAggregate(Variant[] by)
			{
				// The flattened form is a single count, cast back to int from by[0].
				return new Aggregate(AggregateFunction.Count, Variant.Null, (int)by[0]);
			}
		}

		/// <summary>
		/// Keeps a HashSet of the distinct non-empty values inside VariantData; the result is the
		/// size of the set.
		/// </summary>
		private sealed class CountDistinctStrategy : SingleValueStrategy
		{
			public static readonly AggregateStrategy.CountDistinctStrategy Instance = new CountDistinctStrategy();

			private HashSet<Variant> GetSet(ref Aggregate by)
			{
				// Casts the object held in VariantData back to the set that CreateEmptyAggregate
				// or CreateAggregate placed there.
				return (HashSet<Variant>)by.VariantData.ToObject();
			}

			public override void Accumulate(ref Aggregate agg, Variant value)
			{
				// A value equal to one already in the set leaves it unchanged, because HashSet.Add
				// ignores duplicates.
				HashSet<Variant> hashSet = GetSet(ref agg);
				if (!value.IsNullOrEmptyString)
				{
					hashSet.Add(value);
				}
			}

			public override Aggregate Combine(Aggregate agg1, ref Aggregate agg2)
			{
				if (agg1.Function != AggregateFunction.CountDistinct)
				{
					throw new ArgumentNullException("agg1");
				}
				if (agg2.Function != AggregateFunction.CountDistinct)
				{
					throw new ArgumentNullException("agg2");
				}
				// A fresh set receives the members of both inputs, and neither input set is
				// changed. Example: {1, 2} and {2, 3} merge to {1, 2, 3}, count 3.
				Aggregate result = CreateEmptyAggregate();
				HashSet<Variant> hashSet = GetSet(ref result);
				foreach (Variant item in GetSet(ref agg1))
				{
					hashSet.Add(item);
				}
				foreach (Variant item2 in GetSet(ref agg2))
				{
					hashSet.Add(item2);
				}
				return result;
			}

			public override Variant GetValue(ref Aggregate agg)
			{
				return new Variant(GetSet(ref agg).Count);
			}

			internal override Variant[] ToValues(ref Aggregate by)
			{
				// Flattens to the set's members in enumeration order; CreateAggregate rebuilds a
				// set from them.
				return GetSet(ref by).ToArray();
			}

			internal override Aggregate CreateEmptyAggregate()
			{
				return new Aggregate(AggregateFunction.CountDistinct, Variant.FromObject(new HashSet<Variant>()), 0);
			}

			internal override Aggregate CreateAggregate(Variant[] by)
			{
				HashSet<Variant> hashSet = new HashSet<Variant>();
				// Duplicates in the input array collapse here, so the rebuilt count can be smaller
				// than by.Length.
				foreach (Variant item in by)
				{
					hashSet.Add(item);
				}
				return new Aggregate(AggregateFunction.CountDistinct, Variant.FromObject(hashSet), 0);
			}
		}

		/// <summary>
		/// Counts rows rather than values: every call adds one to IntData, including rows whose
		/// value is Null or empty.
		/// </summary>
		private sealed class CountRowsStrategy : AggregateStrategy, IAccumulator
		{
			public static readonly AggregateStrategy.CountRowsStrategy Instance = new CountRowsStrategy();

			public void Accumulate(ref Aggregate agg, Variant value)
			{
				agg.IntData++;
			}

			public override void Accumulate(ref Aggregate aggregate, Variant[] data)
			{
				aggregate.IntData++;
			}

			public override Aggregate Combine(Aggregate agg1, ref Aggregate agg2)
			{
				if (agg1.Function != AggregateFunction.CountRows)
				{
					throw new ArgumentNullException("agg1");
				}
				if (agg2.Function != AggregateFunction.CountRows)
				{
					throw new ArgumentNullException("agg2");
				}
				return new Aggregate(AggregateFunction.CountRows, Variant.Null, agg1.IntData + agg2.IntData);
			}

			public override Variant GetValue(ref Aggregate agg)
			{
				return new Variant(agg.IntData);
			}

			internal override Variant[] ToValues(ref Aggregate by)
			{
				return new Variant[1]
				{
					new Variant(by.IntData)
				};
			}

			internal override Aggregate CreateEmptyAggregate()
			{
				return new Aggregate(AggregateFunction.CountRows, Variant.Zero, 0);
			}

			internal override Aggregate CreateAggregate(Variant[] by)
			{
				return new Aggregate(AggregateFunction.CountRows, Variant.Null, (int)by[0]);
			}
		}

		/// <summary>
		/// Sample variance over the sums kept by StatisticalStrategy; this subclass only supplies
		/// the formula and the function tag.
		/// </summary>
		private sealed class VarianceStrategy : StatisticalStrategy
		{
			public static readonly AggregateStrategy.VarianceStrategy Instance = new VarianceStrategy();

			protected override Variant ComputeResult(Variant sum, Variant sumOfSquares, int count)
			{
				return AggregateStrategy.SampleVariance(sum, sumOfSquares, count);
			}

			protected override AggregateFunction ResultFunction => AggregateFunction.Var;
		}

		private sealed class VariancePopulationStrategy : StatisticalStrategy
		{
			public static readonly AggregateStrategy.VariancePopulationStrategy Instance = new VariancePopulationStrategy();

			protected override Variant ComputeResult(Variant sum, Variant sumOfSquares, int count)
			{
				return AggregateStrategy.PopulationVariance(sum, sumOfSquares, count);
			}

			protected override AggregateFunction ResultFunction => AggregateFunction.VarP;
		}

		/// <summary>
		/// Standard deviation as the square root of the sample variance. A Null variance (too few
		/// values) is passed through without taking a root.
		/// </summary>
		private sealed class StDevStrategy : StatisticalStrategy
		{
			public static readonly AggregateStrategy.StDevStrategy Instance = new StDevStrategy();

			protected override Variant ComputeResult(Variant sum, Variant sumOfSquares, int count)
			{
				Variant variant = AggregateStrategy.SampleVariance(sum, sumOfSquares, count);
				if (!variant.IsNull)
				{
					// Converts to double before Math.Sqrt, so the result is a double Variant.
					// Example: a sample variance of 4 gives 2.
					return new Variant(Math.Sqrt((double)variant));
				}
				return variant;
			}

			protected override AggregateFunction ResultFunction => AggregateFunction.StDev;
		}

		/// <summary>
		/// Population standard deviation. With one value the population variance is 0, so the
		/// result is 0 rather than Null.
		/// </summary>
		private sealed class StDevPopulationStrategy : StatisticalStrategy
		{
			public static readonly AggregateStrategy.StDevPopulationStrategy Instance = new StDevPopulationStrategy();

			protected override Variant ComputeResult(Variant sum, Variant sumOfSquares, int count)
			{
				Variant variant = AggregateStrategy.PopulationVariance(sum, sumOfSquares, count);
				if (!variant.IsNull)
				{
					return new Variant(Math.Sqrt((double)variant));
				}
				return variant;
			}

			protected override AggregateFunction ResultFunction => AggregateFunction.StDevP;
		}

		/// <summary>
		/// Keeps the first value passed in, using IntData as the has-value flag. It does not skip
		/// Null or empty values, so a leading Null becomes the answer.
		/// </summary>
		private sealed class FirstStrategy : SingleValueStrategy
		{
			public static readonly AggregateStrategy.FirstStrategy Instance = new FirstStrategy();

			public override void Accumulate(ref Aggregate a, Variant value)
			{
				if (a.IntData == 0)
				{
					a.VariantData = value;
					a.IntData = 1;
				}
			}

			public override Aggregate Combine(Aggregate a1, ref Aggregate a2)
			{
				if (a1.Function != AggregateFunction.First)
				{
					throw new ArgumentOutOfRangeException("a1");
				}
				if (a2.Function != AggregateFunction.First)
				{
					throw new ArgumentOutOfRangeException("a2");
				}
				// Operand order matters: agg1 is treated as the earlier part, and agg2 is used
				// only when agg1 has seen nothing.
				if (a1.IntData != 0)
				{
					return a1;
				}
				return a2;
			}

			internal override Variant[] ToValues(ref Aggregate by)
			{
				if (by.IntData != 1)
				{
					return Array.Empty<Variant>();
				}
				return new Variant[1] { by.VariantData };
			}

			internal override Aggregate CreateEmptyAggregate()
			{
				return new Aggregate(AggregateFunction.First, Variant.Null, 0);
			}

			internal override Aggregate CreateAggregate(Variant[] by)
			{
				if (by.Length == 0)
				{
					return new Aggregate(AggregateFunction.First, Variant.Null, 0);
				}
				return new Aggregate(AggregateFunction.First, by[0], 1);
			}
		}

		/// <summary>
		/// Keeps whatever value arrived last, Null included; IntData stays 0 and plays no part.
		/// </summary>
		private sealed class LastStrategy : SingleValueStrategy
		{
			public static readonly AggregateStrategy.LastStrategy Instance = new LastStrategy();

			public override void Accumulate(ref Aggregate agg, Variant value)
			{
				agg.VariantData = value;
			}

			public override Aggregate Combine(Aggregate agg1, ref Aggregate agg2)
			{
				if (agg1.Function != AggregateFunction.Last)
				{
					throw new ArgumentNullException("agg1");
				}
				if (agg2.Function != AggregateFunction.Last)
				{
					throw new ArgumentNullException("agg2");
				}
				// agg2 is treated as the later part and wins unless its value is Null, in which
				// case agg1's value is kept.
				if (agg2.VariantData.IsNull)
				{
					return agg1;
				}
				return agg2;
			}

			public override Variant GetValue(ref Aggregate agg)
			{
				return agg.VariantData;
			}

			internal override Variant[] ToValues(ref Aggregate by)
			{
				return new Variant[1] { by.VariantData };
			}

			internal override Aggregate CreateAggregate(Variant[] by)
			{
				// The flattened form is a single value, read from by[0].
				return new Aggregate(AggregateFunction.Last, by[0], 0);
			}

			internal override Aggregate CreateEmptyAggregate()
			{
				return new Aggregate(AggregateFunction.Last, Variant.Null, 0);
			}
		}

		/// <summary>
		/// Collects every accepted value in a List held in VariantData. IntData serves as a sorted
		/// flag: 0 means values were added since the last sort, and 1 means the list is in order.
		/// </summary>
		private sealed class MedianStrategy : SingleValueStrategy
		{
			public static readonly AggregateStrategy.MedianStrategy Instance = new MedianStrategy();

			private static bool NeedsSort(ref Aggregate by)
			{
				return by.IntData == 0;
			}

			private static List<Variant> GetList(ref Aggregate by)
			{
				return (List<Variant>)by.VariantData.ToObject();
			}

			public override void Accumulate(ref Aggregate a, Variant value)
			{
				if (!value.IsNullOrEmptyString)
				{
					GetList(ref a).Add(value);
					// Each new value clears the sorted flag, so GetValue or ToValues sorts again
					// before reading.
					a.IntData = 0;
				}
			}

			public override Aggregate Combine(Aggregate agg1, ref Aggregate agg2)
			{
				if (agg1.Function != AggregateFunction.Median)
				{
					throw new ArgumentNullException("agg1");
				}
				if (agg2.Function != AggregateFunction.Median)
				{
					throw new ArgumentNullException("agg2");
				}
				// Builds a fresh list with agg1's values followed by agg2's. Its flag is 0, so it
				// is sorted on first read.
				Aggregate result = CreateEmptyAggregate();
				GetList(ref result).AddRange(GetList(ref agg1));
				GetList(ref result).AddRange(GetList(ref agg2));
				return result;
			}

			public override Variant GetValue(ref Aggregate agg)
			{
				// Sorts in place with List.Sort, which uses the default comparer of Variant, then
				// marks the list sorted so repeated reads skip the sort.
				if (NeedsSort(ref agg))
				{
					GetList(ref agg).Sort();
					agg.IntData = 1;
				}
				List<Variant> list = GetList(ref agg);
				if (list.Count == 0)
				{
					return Variant.Null;
				}
				if ((list.Count & 1) != 0)
				{
					// An odd count returns the middle element. Example: [1, 3, 5] has count 3 and
					// returns index 1, which is 3.
					return list[(list.Count - 1) / 2];
				}
				// An even count returns the mean of the two middle elements. Example: [1, 3, 5, 7]
				// gives num 2, so the result is (3 + 5) / 2.0 = 4.
				int num = list.Count / 2;
				return (list[num - 1] + list[num]) / 2.0;
			}

			internal override Variant[] ToValues(ref Aggregate by)
			{
				List<Variant> list = GetList(ref by);
				// Sorts first if needed, so the flattened array is in order.
				if (NeedsSort(ref by))
				{
					list.Sort();
					by.IntData = 1;
				}
				return list.ToArray();
			}

			internal override Aggregate CreateEmptyAggregate()
			{
				return new Aggregate(AggregateFunction.Median, Variant.FromObject(new List<Variant>()), 0);
			}

			internal override Aggregate CreateAggregate(Variant[] by)
			{
				// Copies and sorts the input, but IntData is set to 0, so the first GetValue sorts
				// once more.
				List<Variant> list = new List<Variant>(by);
				list.Sort();
				return new Aggregate(AggregateFunction.Median, Variant.FromObject(list), 0);
			}
		}

		/// <summary>
		/// Tracks a count for each value in ModeState and keeps the current leader in
		/// MostFrequentItem, so GetValue does not have to scan the counts.
		/// </summary>
		private sealed class ModeStrategy : SingleValueStrategy
		{
			public static readonly AggregateStrategy.ModeStrategy Instance = new ModeStrategy();

			private static void UpdateMostFrequent(AggregateStrategy.ModeStrategy.ModeState itemFrequencyInfo, Variant value, int frequency)
			{
				// Replaces the leader only when the new count is strictly higher, so on a tie the
				// value that reached that count first stays. Example: a, b, a, b ends with both
				// counts at 2, and the result stays a.
				if (itemFrequencyInfo.MostFrequentItem.Value < frequency)
				{
					itemFrequencyInfo.MostFrequentItem = new KeyValuePair<Variant, int>(value, frequency);
				}
			}

			public override void Accumulate(ref Aggregate agg, Variant value)
			{
				AggregateStrategy.ModeStrategy.ModeState state = (AggregateStrategy.ModeStrategy.ModeState)agg.VariantData.ToObject();
				// Only Null is skipped here; empty strings are counted like any other value.
				if (value.IsNull)
				{
					return;
				}
				if (state.Values.ContainsKey(value))
				{
					state.Values[value]++;
					UpdateMostFrequent(state, value, state.Values[value]);
				}
				else
				{
					state.Values.Add(value, 1);
					UpdateMostFrequent(state, value, 1);
				}
			}

			public override Aggregate Combine(Aggregate agg1, ref Aggregate agg2)
			{
				if (agg1.Function != AggregateFunction.Mode)
				{
					throw new ArgumentOutOfRangeException("agg1");
				}
				if (agg2.Function != AggregateFunction.Mode)
				{
					throw new ArgumentOutOfRangeException("agg2");
				}
				AggregateStrategy.ModeStrategy.ModeState first = (AggregateStrategy.ModeStrategy.ModeState)agg1.VariantData.ToObject();
				AggregateStrategy.ModeStrategy.ModeState second = (AggregateStrategy.ModeStrategy.ModeState)agg2.VariantData.ToObject();
				// The leader is seeded from the first state and updated only for keys of the
				// second state, whose counts are the only ones raised by the merge. Keys found
				// only in the first state keep their counts, so the seeded leader still holds for
				// them.
				AggregateStrategy.ModeStrategy.ModeState combined = new AggregateStrategy.ModeStrategy.ModeState
				{
					MostFrequentItem = first.MostFrequentItem
				};
				foreach (KeyValuePair<Variant, int> value in first.Values)
				{
					combined.Values.Add(value.Key, value.Value);
				}
				foreach (KeyValuePair<Variant, int> value2 in second.Values)
				{
					if (combined.Values.ContainsKey(value2.Key))
					{
						combined.Values[value2.Key] += value2.Value;
						UpdateMostFrequent(combined, value2.Key, combined.Values[value2.Key]);
					}
					else
					{
						combined.Values.Add(value2.Key, value2.Value);
						UpdateMostFrequent(combined, value2.Key, value2.Value);
					}
				}
				return new Aggregate(AggregateFunction.Mode, Variant.FromObject(combined), 0);
			}

			public override Variant GetValue(ref Aggregate agg)
			{
				// With no values yet, the leader is the initial (Null, 0) pair, so the result is
				// Null.
				return ((AggregateStrategy.ModeStrategy.ModeState)agg.VariantData.ToObject()).MostFrequentItem.Key;
			}

			internal override Variant[] ToValues(ref Aggregate by)
			{
				AggregateStrategy.ModeStrategy.ModeState result = (AggregateStrategy.ModeStrategy.ModeState)by.VariantData.ToObject();
				// The layout alternates value and count: counts {a: 2, b: 1} flatten to [a, 2, b,
				// 1].
				Variant[] array = new Variant[result.Values.Count * 2];
				int num = 0;
				foreach (KeyValuePair<Variant, int> value in result.Values)
				{
					array[num++] = value.Key;
					array[num++] = new Variant(value.Value);
				}
				return array;
			}

			internal override Aggregate CreateEmptyAggregate()
			{
				return new Aggregate(AggregateFunction.Mode, Variant.FromObject(new AggregateStrategy.ModeStrategy.ModeState()), 0);
			}

			internal override Aggregate CreateAggregate(Variant[] by)
			{
				AggregateStrategy.ModeStrategy.ModeState state = new AggregateStrategy.ModeStrategy.ModeState();
				// Reads pairs until fewer than two items remain, so a trailing odd element is
				// ignored. A repeated value would make Dictionary.Add throw ArgumentException.
				for (int i = 0; i + 1 < by.Length; i += 2)
				{
					Variant variant = by[i];
					int num = (int)by[i + 1];
					state.Values.Add(variant, num);
					if (num > state.MostFrequentItem.Value)
					{
						state.MostFrequentItem = new KeyValuePair<Variant, int>(variant, num);
					}
				}
				return new Aggregate(AggregateFunction.Mode, Variant.FromObject(state), 0);
			}

            /// <summary>
            /// Per-group mode state: a count for each value, plus the value with the highest count
            /// so far.
            /// </summary>
            internal class ModeState
            {
                public KeyValuePair<Variant, int> MostFrequentItem = new KeyValuePair<Variant, int>(Variant.Null, 0);
                public readonly Dictionary<Variant, int> Values = new Dictionary<Variant, int>();
            }
        }

		/// <summary>
		/// Sums amounts keyed by a separate distinct key. Each row gives a key in data[0] and an
		/// amount in data[1], and only the first amount seen for a key counts.
		/// </summary>
		private sealed class DistinctSumStrategy : AggregateStrategy
		{
            /// <summary>
            /// DistinctValues maps each key to its first amount. Value caches the computed sum, and
            /// Null means it must be recomputed.
            /// </summary>
            internal class DistinctState
            {
                public readonly Dictionary<Variant, Variant> DistinctValues = new Dictionary<Variant, Variant>();

                public Variant Value = Variant.Null;
            }
            /// <summary>
            /// Holds a cached delegate for Variant addition, built once and reused by every
            /// GetValue.
            /// </summary>
            [Serializable]
            internal sealed class DelegateCache
            {
                public static readonly DelegateCache Instance = new DelegateCache();

                public static Func<Variant, Variant, Variant> AddDelegate;

                internal Variant Add2(Variant left, Variant right)
                {
                    return left + right;
                }
            }
            public static readonly AggregateStrategy.DistinctSumStrategy Instance = new DistinctSumStrategy();

			public override void Accumulate(ref Aggregate agg, Variant[] data)
			{
				Variant variant = data[0];
				Variant variant2 = data[1];
				// A row is dropped if its key is Null or its amount is Null or empty.
				if (!variant.IsNull && !variant2.IsNullOrEmptyString)
				{
					AggregateStrategy.DistinctSumStrategy.DistinctState state = (AggregateStrategy.DistinctSumStrategy.DistinctState)agg.VariantData.ToObject();
					// Later rows with a known key are ignored even if their amount differs.
					// Example: (A, 10), (A, 20), (B, 5) keep 10 and 5, so the sum is 15.
					if (!state.DistinctValues.ContainsKey(variant))
					{
						state.DistinctValues.Add(variant, variant2);
						// Adding a key invalidates the cached sum.
						state.Value = Variant.Null;
					}
				}
			}

			public override Aggregate Combine(Aggregate agg1, ref Aggregate agg2)
			{
				if (agg1.Function != AggregateFunction.DistinctSum)
				{
					throw new ArgumentNullException("agg1");
				}
				if (agg2.Function != AggregateFunction.DistinctSum)
				{
					throw new ArgumentNullException("agg2");
				}
				AggregateStrategy.DistinctSumStrategy.DistinctState combined = new AggregateStrategy.DistinctSumStrategy.DistinctState();
				AggregateStrategy.DistinctSumStrategy.DistinctState first = (AggregateStrategy.DistinctSumStrategy.DistinctState)agg1.VariantData.ToObject();
				AggregateStrategy.DistinctSumStrategy.DistinctState second = (AggregateStrategy.DistinctSumStrategy.DistinctState)agg2.VariantData.ToObject();
				foreach (KeyValuePair<Variant, Variant> distinctValue in first.DistinctValues)
				{
					combined.DistinctValues.Add(distinctValue.Key, distinctValue.Value);
				}
				// Keys from the second state are added only when absent, so the first state's
				// amount wins on a shared key, matching the first-seen rule in Accumulate.
				IEnumerable<KeyValuePair<Variant, Variant>> values = second.DistinctValues;
				Func<KeyValuePair<Variant, Variant>, bool> predicate = (KeyValuePair<Variant, Variant> pair) => !combined.DistinctValues.ContainsKey(pair.Key);
				foreach (KeyValuePair<Variant, Variant> item in Enumerable.Where(values, predicate))
				{
					combined.DistinctValues.Add(item.Key, item.Value);
				}
				// The new state's Value starts at Null, so the sum is computed on the first
				// GetValue.
				return new Aggregate(AggregateFunction.DistinctSum, Variant.FromObject(combined), 0);
			}

			public override Variant GetValue(ref Aggregate agg)
			{
				AggregateStrategy.DistinctSumStrategy.DistinctState state = (AggregateStrategy.DistinctSumStrategy.DistinctState)agg.VariantData.ToObject();
				if (state.DistinctValues.Count == 0)
				{
					return Variant.Null;
				}
				// Folds the amounts with + starting from Variant.Zero and caches the total in the
				// state. Example: amounts 3 and 5 give 0 + 3 + 5 = 8.
				if (state.Value.IsNull)
				{
					state.Value = Enumerable.Aggregate(state.DistinctValues.Values, Variant.Zero, AggregateStrategy.DistinctSumStrategy.DelegateCache.AddDelegate ?? (AggregateStrategy.DistinctSumStrategy.DelegateCache.AddDelegate = AggregateStrategy.DistinctSumStrategy.DelegateCache.Instance.Add2));
				}
				return state.Value;
			}

			internal override Variant[] ToValues(ref Aggregate by)
			{
				AggregateStrategy.DistinctSumStrategy.DistinctState state = (AggregateStrategy.DistinctSumStrategy.DistinctState)by.VariantData.ToObject();
				// The layout alternates key and amount; CreateAggregate reads the same pairs back.
				Variant[] array = new Variant[state.DistinctValues.Count * 2];
				int num = 0;
				foreach (KeyValuePair<Variant, Variant> distinctValue in state.DistinctValues)
				{
					array[num++] = distinctValue.Key;
					array[num++] = distinctValue.Value;
				}
				return array;
			}

			internal override Aggregate CreateEmptyAggregate()
			{
				return new Aggregate(AggregateFunction.DistinctSum, Variant.FromObject(new AggregateStrategy.DistinctSumStrategy.DistinctState()), 0);
			}

			internal override Aggregate CreateAggregate(Variant[] by)
			{
				AggregateStrategy.DistinctSumStrategy.DistinctState state = new AggregateStrategy.DistinctSumStrategy.DistinctState();
				for (int i = 0; i + 1 < by.Length; i += 2)
				{
					state.DistinctValues.Add(by[i], by[i + 1]);
				}
				return new Aggregate(AggregateFunction.DistinctSum, Variant.FromObject(state), 0);
			}
		}

		/// <summary>
		/// Applies an inner aggregate only to rows whose condition holds. The inner Aggregate
		/// itself is kept as an object in VariantData.
		/// </summary>
		private sealed class AggregateIfStrategy : AggregateStrategy
		{
			public static readonly AggregateStrategy.AggregateIfStrategy Instance = new AggregateIfStrategy();

			public override void Accumulate(ref Aggregate agg, Variant[] data)
			{
				// data[0] is cast to bool, and a row counts only when that value is true.
				if (!(bool)data[0])
				{
					return;
				}
				// The inner aggregate is created on the first matching row from the function name
				// in data[1]. Later rows reuse the stored one, and their data[1] is not read.
				Aggregate aggregate = (agg.VariantData.IsNull ? Aggregate.Create(AggregateFunctions.Parse((string)data[1])) : ((Aggregate)agg.VariantData.ToObject()));
				// The arguments after the condition and the function name are passed to the inner
				// aggregate.
				aggregate.Accumulate(Enumerable.ToArray(Enumerable.Skip(data, 2)));
				// Stored back after accumulating, so VariantData holds the updated inner state.
				agg.VariantData = Variant.FromObject(aggregate);
			}

			public override Aggregate Combine(Aggregate agg1, ref Aggregate agg2)
			{
				if (agg1.Function != AggregateFunction.AggregateIf)
				{
					throw new ArgumentNullException("agg1");
				}
				if (agg2.Function != AggregateFunction.AggregateIf)
				{
					throw new ArgumentNullException("agg2");
				}
				// If agg1 never matched a row, agg2 is returned as it is. If agg2 never matched,
				// agg1 is returned as it is.
				if (agg1.VariantData.IsNull)
				{
					return agg2;
				}
				if (agg2.VariantData.IsNull)
				{
					return agg1;
				}
				Aggregate aggregate = (Aggregate)agg1.VariantData.ToObject();
				Aggregate agg3 = (Aggregate)agg2.VariantData.ToObject();
				// The two inner aggregates are merged by the inner Combine and wrapped again.
				aggregate = aggregate.Combine(ref agg3);
				return new Aggregate(AggregateFunction.AggregateIf, Variant.FromObject(aggregate), 0);
			}

			public override Variant GetValue(ref Aggregate agg)
			{
				// No matching row means no inner aggregate, so the result is Null.
				if (!agg.VariantData.IsNull)
				{
					return ((Aggregate)agg.VariantData.ToObject()).GetValue();
				}
				return Variant.Null;
			}

			internal override Variant[] ToValues(ref Aggregate by)
			{
				if (by.VariantData.IsNull)
				{
					return Array.Empty<Variant>();
				}
				Aggregate aggregate = (Aggregate)by.VariantData.ToObject();
				// The layout is the inner function's name followed by the inner State values;
				// CreateAggregate parses by[0] back into the function.
				return Enumerable.ToArray(Enumerable.Concat(new Variant[1]
				{
					new Variant(aggregate.Function.ToString())
				}, aggregate.State));
			}

			internal override Aggregate CreateEmptyAggregate()
			{
				return new Aggregate(AggregateFunction.AggregateIf, Variant.Null, 0);
			}

			internal override Aggregate CreateAggregate(Variant[] by)
			{
				// A null or empty array rebuilds the empty state.
				if (by == null || by.Length < 1)
				{
					return CreateEmptyAggregate();
				}
				Aggregate value = Aggregate.Create(AggregateFunctions.Parse(by[0].ToString()), Enumerable.ToArray(Enumerable.Skip(by, 1)));
				return new Aggregate(AggregateFunction.AggregateIf, Variant.FromObject(value), 0);
			}
		}

		/// <summary>
		/// Collects the non-null values in arrival order in a List held in VariantData and returns
		/// them as an array.
		/// </summary>
		private sealed class ToArrayStrategy : AggregateStrategy
		{
			public static readonly AggregateStrategy.ToArrayStrategy Instance = new ToArrayStrategy();

			private static List<Variant> GetList(ref Aggregate by)
			{
				return (List<Variant>)by.VariantData.ToObject();
			}

			public override void Accumulate(ref Aggregate aggregate, Variant[] args)
			{
				Variant item = args[0];
				// Only Null is skipped; empty strings are kept.
				if (!item.IsNull)
				{
					((List<Variant>)aggregate.VariantData.ToObject()).Add(item);
				}
			}

			public override Aggregate Combine(Aggregate agg1, ref Aggregate agg2)
			{
				if (agg1.Function != AggregateFunction.ToArray)
				{
					throw new ArgumentNullException("agg1");
				}
				if (agg2.Function != AggregateFunction.ToArray)
				{
					throw new ArgumentNullException("agg2");
				}
				List<Variant> list = GetList(ref agg1);
				List<Variant> list2 = GetList(ref agg2);
				// The result lists agg1's values before agg2's, in a new list.
				return new Aggregate(AggregateFunction.ToArray, Variant.FromObject(Enumerable.ToList(Enumerable.Concat(list, list2))), 0);
			}

			public override Variant GetValue(ref Aggregate agg)
			{
				// Each Variant is turned into a plain object with ToObject, and the objects are
				// packed into an ArrayList wrapped in a Variant. The converter delegate is created
				// once and cached.
				return Variant.FromObject(new ArrayList(GetList(ref agg).ConvertAll<object>(AggregateStrategy.ToArrayStrategy.ObjectConverterCache.CachedConverter ?? (AggregateStrategy.ToArrayStrategy.ObjectConverterCache.CachedConverter = AggregateStrategy.ToArrayStrategy.ObjectConverterCache.Instance.ToObject)).ToArray()));
			}

			internal override Variant[] ToValues(ref Aggregate by)
			{
				return GetList(ref by).ToArray();
			}

			internal override Aggregate CreateEmptyAggregate()
			{
				return new Aggregate(AggregateFunction.ToArray, Variant.FromObject(new List<Variant>()), 0);
			}

			internal override Aggregate CreateAggregate(Variant[] by)
			{
				return new Aggregate(AggregateFunction.ToArray, Variant.FromObject(new List<Variant>(by)), 0);
			}

			/// <summary>
			/// Holds the cached Variant-to-object converter used by GetValue.
			/// </summary>
			[Serializable]
			internal sealed class ObjectConverterCache
			{
				public static Converter<Variant, object> CachedConverter;

				public static readonly ObjectConverterCache Instance = new ObjectConverterCache();

				internal object ToObject(Variant value)
				{
					return value.ToObject();
				}
			}
		}

        /// <summary>
        /// Shared base for variance and standard deviation. It keeps the sum and the sum of squares
        /// in a MomentState and the count in IntData, so subclasses supply only the final formula
        /// and their function tag.
        /// </summary>
        private abstract class StatisticalStrategy : SingleValueStrategy
        {
            internal class MomentState
            {
                public Variant Sum;

                public Variant SumOfSquares;
            }
            protected abstract AggregateFunction ResultFunction { get; }

            public override Variant GetValue(ref Aggregate agg)
            {
                AggregateStrategy.StatisticalStrategy.MomentState state = (AggregateStrategy.StatisticalStrategy.MomentState)agg.VariantData.ToObject();
                return ComputeResult(state.Sum, state.SumOfSquares, agg.IntData);
            }

            protected abstract Variant ComputeResult(Variant sum, Variant sumOfSquares, int count);

            public override Aggregate Combine(Aggregate agg1, ref Aggregate agg2)
            {
                AggregateStrategy.StatisticalStrategy.MomentState first = (AggregateStrategy.StatisticalStrategy.MomentState)agg1.VariantData.ToObject();
                AggregateStrategy.StatisticalStrategy.MomentState second = (AggregateStrategy.StatisticalStrategy.MomentState)agg2.VariantData.ToObject();
                AggregateStrategy.StatisticalStrategy.MomentState value = new AggregateStrategy.StatisticalStrategy.MomentState
                {
                    Sum = first.Sum + second.Sum,
                    SumOfSquares = first.SumOfSquares + second.SumOfSquares
                };
                // Sums, sums of squares and counts all add, so partial results merge without
                // keeping the individual values.
                return new Aggregate(ResultFunction, Variant.FromObject(value), agg1.IntData + agg2.IntData);
            }

            /// <summary>
            /// Sealed, so every statistical subclass accumulates the same way. Null and empty
            /// inputs change nothing, including the count.
            /// </summary>
            public sealed override void Accumulate(ref Aggregate agg, Variant value)
            {
                AggregateStrategy.StatisticalStrategy.MomentState state = (AggregateStrategy.StatisticalStrategy.MomentState)agg.VariantData.ToObject();
                if (!value.IsNullOrEmptyString)
                {
                    state.Sum += value;
                    // Example: the values 2, 4 and 6 give a sum of 12, a sum of squares of 56 and
                    // a count of 3.
                    state.SumOfSquares += value * value;
                    agg.IntData++;
                }
            }

            internal override Variant[] ToValues(ref Aggregate by)
            {
                AggregateStrategy.StatisticalStrategy.MomentState state = (AggregateStrategy.StatisticalStrategy.MomentState)by.VariantData.ToObject();
                // The layout is [sum, sum of squares, count]; CreateAggregate reads the count back
                // from by[2].
                return new Variant[3]
                {
                    state.Sum,
                    state.SumOfSquares,
                    new Variant(by.IntData)
                };
            }

            internal override Aggregate CreateEmptyAggregate()
            {
                // Both sums start at Variant.Zero.
                return new Aggregate(ResultFunction, Variant.FromObject(new AggregateStrategy.StatisticalStrategy.MomentState
                {
                    Sum = Variant.Zero,
                    SumOfSquares = Variant.Zero
                }), 0);
            }

            internal override Aggregate CreateAggregate(Variant[] by)
            {
                if (by == null || by.Length < 2)
                {
                    return CreateEmptyAggregate();
                }
                return new Aggregate(ResultFunction, Variant.FromObject(new AggregateStrategy.StatisticalStrategy.MomentState
                {
                    Sum = by[0],
                    SumOfSquares = by[1]
                }), (int)by[2]);
            }
        }

		/// <summary>
		/// Folds one row into the state; data holds the row's argument values.
		/// </summary>
		public abstract void Accumulate(ref Aggregate aggregate, Variant[] data);

		/// <summary>
		/// Merges two partial states and returns the merged one. The order-sensitive strategies
		/// (First, Last, ToArray) treat aggregate1 as the earlier part.
		/// </summary>
		public abstract Aggregate Combine(Aggregate aggregate1, ref Aggregate aggregate2);

		public abstract Variant GetValue(ref Aggregate aggregate);

		/// <summary>
		/// Rebuilds a state from the array layout produced by ToValues.
		/// </summary>
		internal abstract Aggregate CreateAggregate(Variant[] p0);

		internal abstract Aggregate CreateEmptyAggregate();

		/// <summary>
		/// Flattens a state into Variants in the layout that CreateAggregate reads.
		/// </summary>
		internal abstract Variant[] ToValues(ref Aggregate p0);

		/// <summary>
		/// Returns the shared Instance for every function except Aggregate, which gets a new
		/// NoOpStrategy on each call. An unlisted value throws ArgumentOutOfRangeException.
		/// </summary>
		public static AggregateStrategy Get(AggregateFunction function)
		{
			switch (function)
			{
			case AggregateFunction.Aggregate:
				return new NoOpStrategy();
			case AggregateFunction.Sum:
				return SumStrategy.Instance;
			case AggregateFunction.Avg:
				return AverageStrategy.Instance;
			case AggregateFunction.Max:
				return MaxStrategy.Instance;
			case AggregateFunction.Min:
				return MinStrategy.Instance;
			case AggregateFunction.Count:
				return CountStrategy.Instance;
			case AggregateFunction.CountDistinct:
				return CountDistinctStrategy.Instance;
			case AggregateFunction.CountRows:
				return CountRowsStrategy.Instance;
			case AggregateFunction.StDev:
				return StDevStrategy.Instance;
			case AggregateFunction.StDevP:
				return StDevPopulationStrategy.Instance;
			case AggregateFunction.Var:
				return VarianceStrategy.Instance;
			case AggregateFunction.VarP:
				return VariancePopulationStrategy.Instance;
			case AggregateFunction.First:
				return FirstStrategy.Instance;
			case AggregateFunction.Last:
				return LastStrategy.Instance;
			case AggregateFunction.Median:
				return MedianStrategy.Instance;
			case AggregateFunction.Mode:
				return ModeStrategy.Instance;
			case AggregateFunction.DistinctSum:
				return DistinctSumStrategy.Instance;
			case AggregateFunction.AggregateIf:
				return AggregateIfStrategy.Instance;
			case AggregateFunction.ToArray:
				return ToArrayStrategy.Instance;
			default:
				throw new ArgumentOutOfRangeException("function", $"Unknown function {function}");
			}
		}

		/// <summary>
		/// Sample variance from the moments: (n·Σx² − (Σx)²) / (n(n − 1)). Example: sum 12, sum of
		/// squares 56 and count 3 give (168 − 144) / 6 = 4.
		/// </summary>
		private static Variant SampleVariance(Variant sum, Variant sumOfSquares, int count)
		{
			if (count == 0)
			{
				return Variant.Null;
			}
			// A single value makes the denominator n(n − 1) zero, so the result is Null instead.
			if (count == 1)
			{
				return Variant.Null;
			}
			return (new Variant(count) * sumOfSquares - sum * sum) / new Variant(count * (count - 1));
		}

		/// <summary>
		/// Population variance: (n·Σx² − (Σx)²) / n². Example: sum 12, sum of squares 56 and count
		/// 3 give 24 / 9 ≈ 2.667.
		/// </summary>
		private static Variant PopulationVariance(Variant sum, Variant sumOfSquares, int count)
		{
			if (count == 0)
			{
				return Variant.Null;
			}
			if (count == 1)
			{
				// A single value has no spread, so the population variance is exactly 0.
				return new Variant(0.0);
			}
			return (new Variant(count) * sumOfSquares - sum * sum) / new Variant(count * count);
		}
	}
}
