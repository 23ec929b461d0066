using System;
using GrapeCity.ActiveReports.Rendering.Components.Dashboard;

namespace GrapeCity.ActiveReports.Rendering.Components.Bullet
{
	/// <summary>
	/// Represents range.
	/// </summary>
	public sealed class Range
	{
		/********************* Fields **********************/
		private readonly double _boundValue;

		private readonly FillStyle _backdrop;

		/// <summary>
		/// Initializes a new instance of the <see cref="Range"/> class. 
		/// </summary>
		/// <param name="boundValue">A double indicates upper bound value of the range.</param>
		/// <param name="fillStyle">The fill of the range.</param>
		public Range(double boundValue, FillStyle fillStyle)
		{
			// A null fill is rejected, so Backdrop is never null.
			if (fillStyle == null) throw new ArgumentNullException("fillStyle");
			// The bound is stored as given. Its order relative to other ranges is not checked
			// here.
			this._boundValue = boundValue;
			this._backdrop = fillStyle;
		}

		/// <summary>
		/// Gets the upper bound value of range.
		/// </summary>
		public double BoundValue
		{
			get { return _boundValue; }
		}

		/// <summary>
		/// Gets the fill of range.
		/// </summary>
		public FillStyle Backdrop
		{
			get { return _backdrop; }
		}
	}
}
