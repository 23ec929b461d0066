using GrapeCity.ActiveReports.Rendering.Components.Dashboard;

namespace GrapeCity.ActiveReports.Rendering.Components.Bullet
{
	/// <summary>
	/// The Range class defines a range with the bound value and backdrop.
	/// </summary>
	public sealed class Range
	{
		/// <summary>
		/// Initializes a new instance of the Range class with boundValue and fillStyle.
		/// </summary>
		/// <param name="boundValue">The bound value of the range.</param>
		/// <param name="fillStyle">The backdrop of the range.</param>
		public Range(double boundValue, FillStyle fillStyle)
		{
			if (fillStyle == null)
			{
				throw new System.ArgumentNullException("fillStyle");
			}
			// The bound is stored as given; no ordering against other ranges or the scale limits
			// is checked here.
			_boundValue = boundValue;
			_backdrop = fillStyle;
		}
		/// <summary>
		/// Gets the bound value of the range.
		/// </summary>
		public double BoundValue
		{
			get
			{
				return _boundValue;
			}
		}
		/// <summary>
		/// Gets the backdrop of the range.
		/// </summary>
		public FillStyle Backdrop
		{
			get
			{
				return _backdrop;
			}
		}

		readonly double _boundValue;
		readonly FillStyle _backdrop;
	}
}
