namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
	/// <summary>
	/// Written from its caller (declared nowhere): LayoutCombinators.Group pairs a group's body
	/// result with its footer result (bs, fs) as the body of one repeated layout.
	/// </summary>
	internal sealed class LayoutPair<TB, TF>
	{
		public readonly TB bs;
		public readonly TF fs;

		public LayoutPair(TB bs, TF fs)
		{
			this.bs = bs;
			this.fs = fs;
		}
	}
}
