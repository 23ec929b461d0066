/*
 * Immutable settings for a slider editor: its range, its default and small-step positions, and the
 * format applied to the current position for its value label.
 */
namespace GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls
{
	internal struct TrackBarInfo
	{
		private readonly int _min;
		private readonly int _max;
		private readonly int _defaultValue;
		private readonly string _format;
		private readonly int _smallChange;

		public TrackBarInfo(int min, int max, int defaultValue, int smallChange, string format)
		{
			_min = min;
			_max = max;
			_defaultValue = defaultValue;
			_smallChange = smallChange;
			_format = format;
		}

		public int Min => _min;

		public int Max => _max;

		public int DefaultValue => _defaultValue;

		/// <summary>
		/// Used as a composite format string under the invariant culture, with the position as
		/// argument {0}.
		/// </summary>
		public string Format => _format;

		public int smallChange => _smallChange;
	}
}
