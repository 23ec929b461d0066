using System.Collections.Generic;
using System.Linq;

namespace GrapeCity.ActiveReports.Document
{
	/// <summary>
	/// Provides access to the interactivity tree of the current document page.
	/// </summary>
	public sealed class Interactivity
	{
		private readonly List<InteractivityScope> _children;

		/// <summary>
		/// A null interactiveData or null Children gives an empty tree, not an exception.
		/// </summary>
		internal static Interactivity CreateInstance(Extensibility.Rendering.Components.InteractiveData interactiveData)
		{
			// Select is lazy; the scopes are only created when the constructor calls ToList.
			var children = interactiveData?.Children?.Select(node => InteractivityScope.CreateInstance(node));
			return new Interactivity(children);
		}

		internal Interactivity(IEnumerable<InteractivityScope> children)
		{
			// The list is copied here, so changes to the source collection after construction do
			// not show.
			_children = children?.ToList() ?? new List<InteractivityScope>();
		}

		/// <summary>
		/// Returns the list of interactivity scopes directly associated with this object.
		/// </summary>
		public IReadOnlyList<InteractivityScope> Children => _children;
	}
}
