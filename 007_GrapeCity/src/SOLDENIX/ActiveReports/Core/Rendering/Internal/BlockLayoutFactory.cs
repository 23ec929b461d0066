namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
	/// <summary>
	/// Makes the layout result for the block at index.
	/// </summary>
	internal delegate IBlockLayoutResult<T> BlockLayoutFactory<out T>(int index);
}
