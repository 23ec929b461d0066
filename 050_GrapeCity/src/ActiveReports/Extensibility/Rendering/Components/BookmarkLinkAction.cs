namespace GrapeCity.ActiveReports.Extensibility.Rendering.Components
{
	/// <summary>
	/// Represents the action value of a bookmark link.
	/// </summary>
	public abstract class BookmarkLinkAction : ActionBase
	{
		/// <summary>
		/// Creates an instance of the action.
		/// </summary>
		internal protected BookmarkLinkAction()
		{
		}

		/// <summary>
		/// Gets the BookmarkId associated with current action.
		/// </summary>
		public abstract string Link { get; }

	}
}
