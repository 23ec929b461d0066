using System;
using System.ComponentModel.Design.Serialization;
using System.Reflection;
using System.ComponentModel;
using System.Globalization;

namespace GrapeCity.ActiveReports.Chart
{
	/// <summary>
	/// Numeric type value range validator
	/// </summary>
	[Serializable]
	[TypeConverter(typeof(Converter))]
	public sealed class NumericRangeValidator : ICustomPropertyValueValidator
	{
		/// <summary>
		/// Lower bound; Validate rejects values below _min + _delta.
		/// </summary>
		private readonly double _min;
		private readonly double _max;
		/// <summary>
		/// 0 means inclusive bounds, double.Epsilon means exclusive; the converter relies on "Delta
		/// == 0" to recover isInclusive.
		/// </summary>
		private double _delta;

		internal sealed class Converter : TypeConverter
		{
			class NumericRangeValidatorWrapper : Internal.PropertyValueHelper
			{
				readonly object _wrapper;

				public NumericRangeValidatorWrapper(object wrapper)
				{
					_wrapper = wrapper;
				}

				public double Min
				{
					get
					{
						NumericRangeValidator validator = null;
						// The lambda only names the Min property for the helper; the null local is
						// never dereferenced by the shown code.
						return Internal.PropertyValueHelper.GetPropertyValue<NumericRangeValidator, double>(_wrapper, _ => validator.Min);
					}
				}

				public double Max
				{
					get
					{
						NumericRangeValidator validator = null;
						return Internal.PropertyValueHelper.GetPropertyValue<NumericRangeValidator, double>(_wrapper, _ => validator.Max);
					}
				}

				public double Delta
				{
					get
					{
						NumericRangeValidator validator = null;
						return Internal.PropertyValueHelper.GetPropertyValue<NumericRangeValidator, double>(_wrapper, _ => validator.Delta);
					}
				}

			}
			public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
			{
				if (destinationType == typeof(InstanceDescriptor))
				{
					return true;
				}
				return base.CanConvertTo(context, destinationType);
			}

			public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture,
				object value, Type destinationType)
			{
				if (destinationType == typeof(InstanceDescriptor))
				{
					if (value != null)
					{
						var wrapper = new NumericRangeValidatorWrapper(value);
						// A Max of double.MaxValue is what the (min, isInclusive) constructor
						// sets, so the shorter constructor reproduces the same validator in
						// generated code.
						if (wrapper.Max == double.MaxValue)
						{
							return new InstanceDescriptor(typeof(NumericRangeValidator).GetConstructor(new Type[] { 
							typeof(double),
							typeof(bool) }),
							new object[] { 
							wrapper.Min,
							wrapper.Delta == 0 });
						}
						else
						{
							return new InstanceDescriptor(typeof(NumericRangeValidator).GetConstructor(new Type[] { 
							typeof(double),
							typeof(double),
							typeof(bool) }),
							new object[] { 
							wrapper.Min,
							wrapper.Max,
							wrapper.Delta == 0 });
						}
					}
				}
				return base.ConvertTo(context, culture, value, destinationType);
			}
		}

		/// <summary>
		/// Initializes the NumericRangeValidator class using the min value and inclusion/exlusion logic as the arguments.
		/// </summary>
		/// <param name="min">Sets Min property</param>
		/// <param name="isInclusive">Setup value inclusion, true/false means inclusive/exclusive validation, respectively.</param>
		public NumericRangeValidator(double min, bool isInclusive)
		{
			_min = min;
			_max = double.MaxValue;
			SetupInclusion(isInclusive);
		}
		/// <summary>
		/// Initializes the NumericRangeValidator class using the min and max values and inclusion/exlusion logic as the arguments.
		/// </summary>
		/// <param name="min">Sets Min property</param>
		/// <param name="max">Sets Max property</param>
		/// <param name="isInclusive">Setup value inclusion, true/false means inclusive/exclusive validation, respectively.</param>
		public NumericRangeValidator(double min, double max, bool isInclusive)
		{
			_min = min;
			_max = max;
			SetupInclusion(isInclusive);
		}

		/// <summary>
		/// Returns the min value
		/// </summary>
		public double Min { get { return _min; } }
		
		/// <summary>
		/// Returns the max value
		/// </summary>
		public double Max { get { return _max; } }

		/// <summary>
		/// Returns the inclusion/exlusion logic
		/// </summary>
		public double Delta { get { return _delta; } }
		
		private void SetupInclusion(bool isInclusive)
		{
			if (isInclusive)
			{
				_delta = 0;
			}
			else
			{
				// Smallest positive double. Added to a nonzero _min it rounds away (1 +
				// double.Epsilon == 1), so exclusion only takes effect for bounds near zero.
				_delta = double.Epsilon;
			}
		}

		/// <summary>
		/// Validates the value.
		/// </summary>
		/// <param name="value">Value to validate.</param>
		public void Validate(object value)
		{
			// Throws for values that cannot convert to double; a null value converts to 0 and is
			// checked as 0.
			var dValue = Convert.ToDouble(value,System.Globalization.CultureInfo.InvariantCulture);
			// With _delta == 0 the check is min <= value <= max, e.g. min 0, max 10 accepts 0 and
			// 10.
			if (dValue < _min + _delta)
			{
				throw new ArgumentException("Value should be more " + 
					(_delta == 0 ? "or equal " : "") + "then " + _min.ToString());
			}
			else if (dValue > _max - _delta)
			{
				throw new ArgumentException("Value should be less "+ 
					(_delta == 0 ? "or equal " : "") + "then " + _max.ToString());
			}
		}

		/// <summary>
		/// Get any value that matches validation criterias.
		/// </summary>
		/// <returns>Returns any value that matches criterias.</returns>
		public object GetAnyValidValue()
		{
			try
			{
				// 0 is tried first because it is the usual default; an out-of-range 0 falls
				// through to the bounds.
				Validate(0);
				return 0;
			}
			catch (ArgumentException) { }
			if (_delta == 0)
			{
				// double.MinValue marks an unbounded side, so only a finite bound is returned
				// directly.
				if (_min != double.MinValue)
				{
					return _min;
				}
				else if (_max != double.MaxValue)
				{
					return _max;
				}
				else return 0;
			}
			else
			{
				if (_min != double.MinValue)
				{
					// Exclusive bounds: step one unit inside the range. For min 0, max 0.5 this
					// fails and the midpoint is used.
					double t = _min + 1;
					try
					{
						Validate(t);
						return t;
					}
					catch(ArgumentException) { }
				}
				if (_max != double.MaxValue)
				{
					double m = _max - 1;
					try
					{
						Validate(m);
						return m;
					}
					catch (ArgumentException) { }
				}
				// Last resort; for min 0, max 0.5 exclusive it gives 0.25.
				return (_min + _max) / 2;
			}
		}
	}
}
