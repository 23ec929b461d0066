namespace GrapeCity.Data.DataEngine.Functions2
{
	/// <summary>
	/// A pair of a cell scope (scope) and its tablix member (member), as the member builders of
	/// RegionCompiler pass them on. Written from its callers, under the name they use.
	/// </summary>
	internal struct ScopeMemberPair<TScope, TMember>
	{
		public readonly TScope scope;

		public readonly TMember member;

		public ScopeMemberPair(TScope scope, TMember member)
		{
			this.scope = scope;
			this.member = member;
		}
	}
}
