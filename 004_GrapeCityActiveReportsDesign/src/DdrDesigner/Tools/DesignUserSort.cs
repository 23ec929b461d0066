using GrapeCity.ActiveReports.Rdl.Model;
using GrapeCity.Enterprise.Data.Expressions;
using System.ComponentModel;
using System.Runtime.InteropServices;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Tools
{
	/// <summary>
	/// Helper structure for showing user sorts in DDR2 designer.
	/// </summary>
	[StructLayout(LayoutKind.Auto)]
	internal struct DesignUserSort
	{
		/// <summary>
		/// These fields are never reassigned after construction, so a changed sort needs a new
		/// value.
		/// </summary>
		private ExpressionInfo _sortExpression;
		private string _sortExpressionScope;
		private string _sortTarget;

		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="sortExpression">Sort expression.</param>
		/// <param name="sortExpressionScope">Name of data set the scope for the sort expression.</param>
		/// <param name="sortTarget">Name of data set to sort.</param>
		public DesignUserSort(ExpressionInfo sortExpression, string sortExpressionScope, string sortTarget)
		{
			// The values are stored as given, with no null or name checks, and the grid shows them
			// read-only because the properties have no setters.
			_sortExpression = sortExpression;
			_sortExpressionScope = sortExpressionScope;
			_sortTarget = sortTarget;
		}

		/// <summary>
		/// The expression to be evaluated to determine the sort order for data.
		/// </summary>
		[Description("PropertySortExpressionDescription")]
		public ExpressionInfo SortExpression
		{
			get { return _sortExpression; }
		}

		/// <summary>
		/// The name of the dataset that sort expression is defined in.
		/// If not set, the dataset are assumed to be those dataset in the same scope as the dataset being sorted.
		/// </summary>
		[Description("PropertySortExpressionScopeDescription")]
		public string SortExpressionScope
		{
			get { return _sortExpressionScope; }
		}

		/// <summary>
		/// The name of the dataset to be sorted.
		/// </summary>
		[Description("PropertySortTargetDescription")]
		public string SortTarget
		{
			get { return _sortTarget; }
		}
	}
}
