using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Extensibility.Rendering.Components
{
	/// <summary>
	/// Encapsulations property related to returned report item rounding radius.
	/// </summary>
	public interface IRoundingRadius
	{
		/// <summary>
		/// Gets the default border radius.
		/// </summary>
		Length Default { get; }

		/// <summary>
		/// Gets the top left radius.
		/// </summary>
		Length TopLeft { get; }

		/// <summary>
		/// Gets the top right radius.
		/// </summary>
		Length TopRight { get; }

		/// <summary>
		/// Gets the bottom left radius.
		/// </summary>
		Length BottomLeft { get; }

		/// <summary>
		/// Gets the bottom right radius.
		/// </summary>
		Length BottomRight { get; }
	}
}
