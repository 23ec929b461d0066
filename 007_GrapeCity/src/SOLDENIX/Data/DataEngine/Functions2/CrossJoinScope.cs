using System.Collections.Generic;
using GrapeCity.Enterprise.Data.DataEngine.Definitions;

namespace GrapeCity.Data.DataEngine.Functions2
{
	using ExpressionInfo = GrapeCity.Enterprise.Data.Expressions.ExpressionInfo;

	/// <summary>
	/// The tablix member that a CrossAggregate evaluates at for one scope: the scope's own member
	/// when it is a leaf, else a synthetic leaf appended at Index after the scope's children.
	/// Written from its callers.
	/// </summary>
	internal sealed class CrossJoinScope
	{
		public TablixMember Member;

		public int Index;

		/// <summary>
		/// The header fields of the member, which the hidden cross cells render empty.
		/// </summary>
		public IEnumerable<ExpressionInfo> Fields => Member.Header.Fields;
	}
}
