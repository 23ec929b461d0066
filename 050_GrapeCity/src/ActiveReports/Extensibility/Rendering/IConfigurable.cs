namespace GrapeCity.ActiveReports.Extensibility.Rendering
{
	/// <summary>
	/// Written from its callers: a rendering extension that hands out the settings it supports (the viewers' export
	/// lists ask for them and drop an extension that is not configurable).
	/// </summary>
	public interface IConfigurable
	{
		ISettings GetSupportedSettings(bool fpl);
	}
}
