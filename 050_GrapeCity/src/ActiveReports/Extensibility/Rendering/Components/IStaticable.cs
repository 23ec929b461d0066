namespace GrapeCity.ActiveReports.Extensibility.Rendering.Components
{
	/// <summary>
	/// Report Items that supports switching to Fixed mode where the value is always static.
	/// </summary>
	public interface IStaticable
	{
		/// <summary>
		/// Mode to use static value instead of calculatig on the initialization.
		/// </summary>
		bool IsStatic { get; }
	}
}
