/*
 * Wraps a date or number data field together with a bin transform option and exposes it as a field
 * of object type, named by the option's outputAs and using the wrapped field's data source.
 * Callers ask toSteps for bin boundaries over a minimum and maximum. Explicit steps from the
 * option are sorted and merged with the range ends; without them, a _NumberTicksGenerator produces
 * the boundaries. Two fields are equal only when they are the same wrapper class and both their
 * base fields and wrapped fields compare equal.
 */
using System;
using System.Collections.Generic;
using GrapeCity.DataVisualization.Options;
using GrapeCity.DataVisualization.TypeScript;

namespace GrapeCity.DataVisualization.Chart
{
    public class _BinDateDataField : _BaseDataField, IBinDataField
    {
		/// <summary>
		/// The wrapped source field, which originalField returns and equalsWith compares through.
		/// </summary>
		private readonly IDateDataField field;
		private readonly IBinTransformOption option;

		public IBinTransformOption _option()
		{
			return this.option;
		}

		public IDataField originalField()
		{
			return field;
		}

		public _BinDateDataField(IBinTransformOption option, IDateDataField field)
			: base(option.outputAs, DataType.Object, field._dataSource)
		{
			if (field == null){ throw new OptionError(ErrorCode.UnexpectedNullValue); }
			this.option = option;
			this.field = field;
		}

		/// <summary>
		/// Returns an empty list when the option has no bin. It uses the bin's steps when they form
		/// a non-empty array, and otherwise falls back to generated ticks.
		/// </summary>
		public List<double> toSteps(double minimum, double maximum){
			var bin = this._option().bin;

			if (bin == null)
			{
				return new List<double>();
			}

			var bins = bin.steps;
			if (bins != null && TypeScript.Array.isArray(bins) && bins.Count > 0)
			{
				return this.computeStepsByBin(minimum, maximum, bins);
			}

			return this.computeStepsByBin(minimum, maximum, 4d);
		}

		/// <summary>
		/// Starts at a, keeps each sorted step that is strictly above the last kept value, then
		/// closes with b if the last value is still below it. For example, a=0, b=10, c=[5,-2,5,8]
		/// sorts to [-2,5,5,8] and yields [0,5,8,10].
		/// </summary>
		private List<double> computeStepsByBin(double a, double b, List<double> c)
		{
			var steps = new List<double>();
			var prev = a;
			var newArr = ArrayExtension.concat(new List<double>(),c);
			// Ascending order lets the single pass below drop duplicates and any steps at or below
			// the minimum.
			newArr.sort( (x, y) =>
				{
					if (x < y) return -1;
					else if (x > y) return 1;
					return 0;
				});

			steps.push(a);
			foreach (var c2 in newArr)
			{
				if (c2 > prev)
				{
					steps.push(c2);
					prev = c2;
				}
			}
			// Steps above b are kept, so b is appended only when the last boundary is below it;
			// for example, c=[12] with a=0, b=10 yields [0,12].
			if (prev < b)
			{
				steps.push(b);
			}
			return steps;
		}

		private List<double> computeStepsByBin(double a, double b, double c = 4d)
		{
			var generator = new _NumberTicksGenerator(a, b, c);
			return generator._ticks();
		}
		
		/// <summary>
		/// The type check runs before the cast, so a field of another class returns false instead
		/// of throwing.
		/// </summary>
		public override bool equalsWith(IDataField field)
		{
			if (!(field is _BinDateDataField))
			{
				return false;
			}

			if (!base.equalsWith(field))
			{
				return false;
			}

			var field2 = (_BinDateDataField)field;

			return this.originalField().equalsWith(field2.originalField());
		}
    }

    /// <summary>
    /// Applies the same binning rules as the date wrapper, but to a number field.
    /// </summary>
    public class _BinNumberDataField : _BaseDataField, IBinDataField
    {
	    private readonly INumberDataField field;
	    private readonly IBinTransformOption option;

	    public IBinTransformOption _option()
	    {
		    return this.option;
	    }

	    public IDataField originalField()
	    {
		    return field;
	    }

	    public _BinNumberDataField(IBinTransformOption option, INumberDataField field)
		    : base(option.outputAs, DataType.Object, field._dataSource)
	    {
		    if (field == null){ throw new OptionError(ErrorCode.UnexpectedNullValue);}
		    this.option = option;
		    this.field = field;
	    }

	    public List<double> toSteps(double minimum, double maximum){
		    var bin = this._option().bin;

		    if (bin == null)
		    {
			    return new List<double>();
		    }

		    var steps = bin.steps;
		    if (steps != null && TypeScript.Array.isArray(steps) && steps.Count > 0)
		    {
			    return this.computeStepsByBin(minimum, maximum, steps);
		    }

		    return this.computeStepsByBin(minimum, maximum, 4d);
	    }

		private List<double> computeStepsByBin(double a, double b, List<double> c)
		{
			var steps = new List<double>();
			var prev =  a;
			var newArr = ArrayExtension.concat(new List<double>(),c);
			newArr.sort((x,y)=>{
				if (x < y)return -1;
				else if (x > y) return 1;
				return 0;
			});
			steps.push(a);
			foreach(var c2 in newArr){
				if (c2 > prev){
					steps.push(c2); 
					prev = c2;
				}
			}
			if (prev < b){
				steps.push(b);
			}
			return steps;
		}

		private List<double> computeStepsByBin(double a, double b, double c = 4d)
		{
			var generator = new _NumberTicksGenerator(a, b, c);
			return generator._ticks();
		}

		
		/// <summary>
		/// Two bins match only when their base fields match and their wrapped number fields compare
		/// equal.
		/// </summary>
		public override bool equalsWith(IDataField field)
		{
			if (!(field is _BinNumberDataField))
			{
				return false;
			}

			if (!base.equalsWith(field))
			{
				return false;
			}

			var field2 = (_BinNumberDataField)field;

			return this.originalField().equalsWith(field2.originalField());
		}
    }
}
