namespace GrapeCity.Enterprise.Data.DataEngine.Aggregates
{
	/// <summary>
	/// An expression and the aggregate it describes (null when it is none), as AggregateHelper
	/// walks a tree. Written from its callers, under the name they use.
	/// </summary>
	internal struct ExpressionAggregatePair2<TExpression, TAggregate>
	{
		public readonly TExpression expression;

		public readonly TAggregate aggregate;

		public ExpressionAggregatePair2(TExpression expression, TAggregate aggregate)
		{
			this.expression = expression;
			this.aggregate = aggregate;
		}
	}
}
