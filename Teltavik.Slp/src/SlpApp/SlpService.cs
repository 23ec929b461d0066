namespace Teltavik.Slp.SlpApp
{
	/// <summary>
	/// Definitions shared with the scale service.
	/// </summary>
	public static class SlpService
	{
		/// <summary>
		/// Date and time flags as the WPL5000 scales send them: 0 none, 1 a date (or hours and
		/// minutes for a time), 2 a fixed date (or hours, minutes and seconds for a time).
		/// </summary>
		public enum DATE_FLAG
		{
			NONE = 0,
			YEAR_MONTH_DATE = 1,
			HOUR_MINUTE = 1,
			SECOND = 2,
		}
	}
}
