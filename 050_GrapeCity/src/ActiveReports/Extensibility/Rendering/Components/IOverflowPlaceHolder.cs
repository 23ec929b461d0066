namespace GrapeCity.ActiveReports.Extensibility.Rendering.Components
{
	/// <summary>
	/// A place holder of a fixed page where the content of an overflowing data region continues.
	/// </summary>
	public interface IOverflowPlaceHolder : IReportItem
	{
	}
}
