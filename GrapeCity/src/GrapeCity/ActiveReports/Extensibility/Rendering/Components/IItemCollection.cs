using System.Collections.Generic;

namespace GrapeCity.ActiveReports.Extensibility.Rendering.Components
{
	/// <summary>
	/// A read-only, indexed collection of items (see <see cref="ItemCollectionExtensions"/>).
	/// </summary>
	public interface IItemCollection<out T> : IReadOnlyList<T>
	{
	}
}
