namespace GrapeCity.Data.DataEngine.Functions2
{
	/// <summary>
	/// A record and the expression context made for it, as GroupFactory passes them on. Written
	/// from its callers, under the name they use.
	/// </summary>
	internal struct RecordContextPair<TRecord, TContext>
	{
		public readonly TRecord record;

		public readonly TContext context;

		public RecordContextPair(TRecord record, TContext context)
		{
			this.record = record;
			this.context = context;
		}
	}
}
