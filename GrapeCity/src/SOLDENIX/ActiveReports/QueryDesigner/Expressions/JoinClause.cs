/*
 * Describes one join as a relation in its own right: a left and right IRelationInfo, a join type
 * and a condition expression. Because each side is an IRelationInfo, a side can be a table, a
 * query or another join, so joins can nest.
 */
using GrapeCity.ActiveReports.QueryDesigner.Implementation;

namespace GrapeCity.ActiveReports.QueryDesigner.Expressions
{
	internal sealed class JoinClause : IRelationInfo
	{
		public JoinClause()
		{
		}

		public JoinClause(IRelationInfo left, IRelationInfo right, JoinType type, SqlExpression condition)
		{
			Left = left;
			Right = right;
			Type = type;
			Condition = condition;
		}

		public IRelationInfo Left { get; set; }

		public IRelationInfo Right { get; set; }

		public SqlExpression Condition { get; set; }

		public JoinType Type { get; set; }

		public RelationType RelationType => RelationType.Join;
	}
}
