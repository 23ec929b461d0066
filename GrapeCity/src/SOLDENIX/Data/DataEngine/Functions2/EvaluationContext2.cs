/*
 * Holds the record-set provider and the lookup store of expression info that evaluation code
 * reads. Both are set once by the constructor, which takes the record sets first and the lookup
 * second, and are then exposed read-only.
 */
using GrapeCity.Enterprise.Data.DataEngine.DataProcessing;
using GrapeCity.Enterprise.Data.Expressions;
namespace GrapeCity.Data.DataEngine.Functions2
{
	using ExpressionInfo = GrapeCity.Enterprise.Data.Expressions.ExpressionInfo;
	internal class EvaluationContext2
	{
		private readonly LookupStore2<ExpressionInfo> lookup;

		private readonly RecordSetProvider recordSets;

		public LookupStore2<ExpressionInfo> Lookup
		{
			get
			{
				return lookup;
			}
		}

		public RecordSetProvider RecordSets
		{
			get
			{
				return recordSets;
			}
		}

		internal EvaluationContext2(RecordSetProvider recordSets, LookupStore2<ExpressionInfo> lookup)
		{
			this.lookup = lookup;
			this.recordSets = recordSets;
		}
	}
}
