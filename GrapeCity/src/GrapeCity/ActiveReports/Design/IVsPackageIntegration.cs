namespace GrapeCity.ActiveReports.Design
{
	/// <summary>
	/// Defines a set of methods to be implemented by VS package to support designer functionality.
	/// </summary>
	public interface IVsPackageIntegration
	{
		/// <summary>
		/// This method must be called from the package when debug mode is changed.
		/// </summary>
		/// <param name="dbgmodeNew">New debug mode.</param>
		void OnDebugModeChanged(DebugMode dbgmodeNew);
		/// <summary>
		/// This method must be called from the package when the started to build.
		/// </summary>
		void OnSolutionBuilding();
		/// <summary>
		/// Provides report style sheets
		/// </summary>
		string[] GetStyleSheets();
	}
}
