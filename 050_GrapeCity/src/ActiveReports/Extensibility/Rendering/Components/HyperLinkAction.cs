namespace GrapeCity.ActiveReports.Extensibility.Rendering.Components
{
	/// <summary>
	/// Represents an action that is associated with a hyperlink.
	/// </summary>
	public abstract class HyperLinkAction : ActionBase
	{
		/// <summary>
		/// Creates an instance of the action.
		/// </summary>
		internal protected HyperLinkAction()
		{
		}

		/// <summary>
		/// Gets the URL of current hyperlink.
		/// </summary>
		public abstract string Link { get; }
	}
}
