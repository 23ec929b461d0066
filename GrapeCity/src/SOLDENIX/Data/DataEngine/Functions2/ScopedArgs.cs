namespace GrapeCity.Data.DataEngine.Functions2
{
	/// <summary>
	/// A row and the values of the group expressions computed on it, as GroupFactory passes them
	/// on. Written from its callers, under the name they use.
	/// </summary>
	internal struct ScopedArgs<TRow, TValues>
	{
		public readonly TRow row;

		public readonly TValues vals;

		public ScopedArgs(TRow row, TValues vals)
		{
			this.row = row;
			this.vals = vals;
		}

		public TRow GetRow() => row;
	}
}
