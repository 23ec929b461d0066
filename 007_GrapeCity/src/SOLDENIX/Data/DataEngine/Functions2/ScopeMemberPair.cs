namespace GrapeCity.Data.DataEngine.Functions2
{
	/// <summary>
	/// A pair of a cell scope (mx) and its tablix member (m), as the member builders of
	/// RegionCompiler pass them on. Written from its callers, under the name they use.
	/// </summary>
	internal struct ScopeMemberPair<TScope, TMember>
	{
		public readonly TScope mx;

		public readonly TMember m;

		public ScopeMemberPair(TScope mx, TMember m)
		{
			this.mx = mx;
			this.m = m;
		}
	}
}
