namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
	/// <summary>
	/// Custom point name provider.
	/// </summary>
	internal interface IPointNameProvider
	{
		/// <summary>
		/// Returns object rather than string, so callers format the name themselves.
		/// </summary>
		object GetPointName(int pointNo);
	}
}
