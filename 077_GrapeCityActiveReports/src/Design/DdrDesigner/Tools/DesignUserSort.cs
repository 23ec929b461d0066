using System.ComponentModel;
using GrapeCity.Enterprise.Data.Expressions;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Tools
{
	/// <summary>
	/// Basic information about user sort.
	/// </summary>
	internal struct DesignUserSort
	{
		/// <summary>
		/// The fields are assigned only in the constructor, so the struct is read-only from outside
		/// even though they are not marked readonly.
		/// </summary>
		ExpressionInfo _sortExpression;
		string _sortExpressionScope;
		string _sortTarget;

		/// <summary>
		/// Initializes a new instance of the <see cref="DesignUserSort"/> struct.
		/// </summary>
		public DesignUserSort(ExpressionInfo sortExpression, string sortExpressionScope, string sortTarget)
		{
			// No argument is checked; null expression, scope or target are kept as passed.
			_sortExpression = sortExpression;
			_sortExpressionScope = sortExpressionScope;
			_sortTarget = sortTarget;
		}

		/// <summary>
		/// Gets the sort expression.
		/// </summary>
		[Description("PropertySortExpressionDescription")]
		public ExpressionInfo SortExpression => _sortExpression;

		/// <summary>
		/// Gets the sort expression scope.
		/// </summary>
		[Description("PropertySortExpressionScopeDescription")]
		public string SortExpressionScope => _sortExpressionScope;

		/// <summary>
		/// Gets the sort target.
		/// </summary>
		[Description("PropertySortTargetDescription")]
		public string SortTarget => _sortTarget;
	}
}
