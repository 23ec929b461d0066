namespace GrapeCity.ActiveReports.Extensibility.Rendering.Components
{
	/// <summary>
	/// Abstract base class to serve as basis for all action types.
	/// </summary>
	public abstract class ActionBase
	{
		/// <summary>
		/// Internal constructor; hides the default public constructor.
		/// </summary>
		internal protected ActionBase()
		{
		}

		/// <summary>
		/// Only types in this assembly can implement this, because the member is internal abstract.
		/// </summary>
		internal abstract bool IsEmpty { get; }
	}
}
