using System.Collections.Generic;
using System.Linq;
using GrapeCity.Enterprise.Data.Expressions;
using GrapeCity.Enterprise.Data.DataEngine.Definitions;

namespace GrapeCity.Data.DataEngine.Functions2
{
	using ExpressionInfo = GrapeCity.Enterprise.Data.Expressions.ExpressionInfo;

	/// <summary>
	/// The tablix member that a CrossAggregate evaluates at for one scope: the scope's own member
	/// when it is a leaf, else a synthetic leaf appended at Index after the scope's children, with
	/// the aggregates that cross aggregates over it need.
	/// Written from its callers.
	/// </summary>
	internal sealed class CrossJoinScope
	{
		public TablixMember Member;

		public int Index;

		private readonly List<ExpressionInfo> aggregates = new List<ExpressionInfo>();

		/// <summary>
		/// The header fields of the member, then the aggregates requested from it, which the hidden
		/// cross cells compute.
		/// </summary>
		public IEnumerable<ExpressionInfo> Fields => Member.Header.Fields.Concat(aggregates);

		/// <summary>
		/// Adds an aggregate to the hidden cross cells, once, and gives its index among their
		/// values, which GetCrossAggregate reads.
		/// </summary>
		public int RequestAggregate(FunctionExpressionInfo aggregate)
		{
			int index = aggregates.IndexOf(aggregate);
			if (index < 0)
			{
				index = aggregates.Count;
				aggregates.Add(aggregate);
			}
			return Member.Header.Fields.Length + index;
		}
	}
}
