namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
	/// <summary>
	/// Lays out the block in the given size and makes its result (Body and the remaining Tail).
	/// </summary>
	internal delegate IBlockLayoutResult<T> ILayoutGroup<out T>(int size);
}
