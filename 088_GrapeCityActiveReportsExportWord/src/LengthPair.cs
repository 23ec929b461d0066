using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Export.Word
{
	/// <summary>
	/// Pairs a page width and height parsed from strings; the pair is valid only when
	/// both the width and the height are valid.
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
		public bool IsValid => _width.IsValid && _height.IsValid;
	}
}
