using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Export.Word
{
	/// <summary>
	/// Pairs a page width and height parsed from strings; validity is judged by the width alone, so
	/// a bad height can still pass IsValid.
	/// </summary>
	internal struct LengthPair
	{
		private readonly Length _width;
		private readonly Length _height;

		public LengthPair(string width, string height)
		{
			_width = width;
			_height = height;
		}

		public Length Width => _width;
		public Length Height => _height;
		public bool IsValid => _width.IsValid;
	}
}
