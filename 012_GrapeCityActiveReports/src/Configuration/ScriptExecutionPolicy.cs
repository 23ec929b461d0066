namespace GrapeCity.ActiveReports.Configuration
{
	/// <summary>
	/// Whether a section report runs its scripts: Disabled never does, Configuration follows the
	/// ScriptExecutionPolicy setting of the configuration, Auto does.
	/// </summary>
	public enum ScriptExecutionPolicy
	{
		Auto,
		Configuration,
		Disabled
	}
}
