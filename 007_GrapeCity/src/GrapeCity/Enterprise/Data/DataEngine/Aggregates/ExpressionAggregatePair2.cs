namespace GrapeCity.Enterprise.Data.DataEngine.Aggregates
{
	/// <summary>
	/// An expression and the aggregate it describes (null when it is none), as AggregateHelper
	/// walks a tree. Written from its callers, under the name they use.
	/// </summary>
	internal struct ExpressionAggregatePair2<TExpression, TAggregate>
	{
		public readonly TExpression e;

		public readonly TAggregate a;

		public ExpressionAggregatePair2(TExpression e, TAggregate a)
		{
			this.e = e;
			this.a = a;
		}
	}
}
