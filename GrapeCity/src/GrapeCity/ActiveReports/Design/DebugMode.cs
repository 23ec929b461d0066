namespace GrapeCity.ActiveReports.Design
{
	/// <summary>
	/// values to indicate the current debug session state in Visual Studio.
	/// </summary>
	public enum DebugMode
	{
		/// <summary>
		/// debug session is not in progress.
		/// </summary>
		Design = 0,
		/// <summary>
		/// debug session is in break mode.
		/// </summary>
		Break = 1,
		/// <summary>
		/// debug session is running and VS has given control to the target application.
		/// </summary>
		Run = 2
	}
}
