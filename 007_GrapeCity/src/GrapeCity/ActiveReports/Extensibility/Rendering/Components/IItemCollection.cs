using System.Collections.Generic;

namespace GrapeCity.ActiveReports.Extensibility.Rendering.Components
{
	/// <summary>
	/// A read-only collection of report items, read by index (below Count) or enumerated.
	/// </summary>
	public interface IItemCollection<T> : IReadOnlyList<T>
	{
	}
}
