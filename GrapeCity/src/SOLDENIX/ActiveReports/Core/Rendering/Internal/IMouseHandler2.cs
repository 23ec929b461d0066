namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
	/// <summary>
	/// The owner a drawn chart shape is reported against for hit testing (a series view); the
	/// viewport records it with each shape, and the interactivity map casts it back to its series.
	/// </summary>
	internal interface IMouseHandler2
	{
	}
}
