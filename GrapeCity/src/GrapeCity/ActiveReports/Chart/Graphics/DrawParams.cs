/*
 * Pairs an item index with a point-transformer context for mouse-handler drawing; both fields are
 * fixed by the internal constructor.
 */
namespace GrapeCity.ActiveReports.Chart.Graphics
{
	using GrapeCity.ActiveReports.Chart.Internal;

	public sealed class DrawParams
	{
		#region Fields
		public readonly int ItemIndex;
		internal readonly IPointTransformer Context;
		#endregion

		#region Constructors
		internal DrawParams(int itemIndex, IPointTransformer chartPage)
		{
			this.ItemIndex = itemIndex;
			this.Context = chartPage;
		}
		#endregion
	}
}
