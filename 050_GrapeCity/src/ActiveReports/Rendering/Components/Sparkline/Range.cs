using System;
using GrapeCity.ActiveReports.Rendering.Components.Dashboard;

namespace GrapeCity.ActiveReports.Rendering.Components.Sparkline
{
	/// <summary>
	/// Represents a value range of Sparkline type.
	/// </summary>
	public sealed class Range
	{
		private double _lowerValue;
		private double _upperValue;
		private FillStyle _backdrop;

		/// <summary>
		/// The "Min" property name. Is used to create a named filter on the Sparkline axis representing the range.
		/// </summary>
		public const string MinPropertyName = "Min";
		/// <summary>
		/// The "Max" property name. Is used to create a named filter on the Sparkline axis representing the range.
		/// </summary>
		public const string MaxPropertyName = "Max";

		/// <summary>
		/// Initializes a new instance of the Range class.
		/// </summary>
		/// <param name="lowValue">The low range bound.</param>
		/// <param name="highValue">The upper range bound.</param>
		/// <param name="fillStyle">The fill style which is used to draw the value range rectangle.</param>
		public Range(double lowValue, double highValue, FillStyle fillStyle)
		{
			if (fillStyle == null)
				throw new ArgumentNullException("fillStyle");

			// The bounds are swapped into order, so (5, 2) is stored as 2..5.
			_lowerValue = Math.Min(lowValue, highValue);
			_upperValue = Math.Max(lowValue, highValue);
			_backdrop = fillStyle;
		}

		/// <summary>
		/// Indicates if the boundary value, provided during constructor execution, is empty.
		/// </summary>
		public bool IsEmpty
		{
			// A range narrower than float.Epsilon counts as empty, for example 3..3.
			get { return (Math.Abs(_upperValue - _lowerValue) <= float.Epsilon); }
		}

		/// <summary>
		/// Gets the low range bound.
		/// </summary>
		public double LowerBound
		{
			get { return _lowerValue; }
		}

		/// <summary>
		/// Gets the upper range bound.
		/// </summary>
		public double UpperBound
		{
			get { return _upperValue; }
		}

		/// <summary>
		/// Gets the fill style which is used to draw the value range rectangle.
		/// </summary>
		public FillStyle Backdrop
		{
			get
			{
				return _backdrop;
			}
		}
	}
}
