/*
 * Stores a sort expression, the scope it is evaluated in and the sort target as one value shown in
 * a property grid. The constructor is the only place the fields are set. Read-only properties
 * expose them, each tagged with a description attribute for the grid.
 */
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.Enterprise.Data.Expressions;
using NetUserSort = GrapeCity.ActiveReports.PageReportModel.UserSort;
using System.ComponentModel;
using System.Runtime.InteropServices;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Tools
{
    [StructLayout(LayoutKind.Auto)]
    public struct DesignUserSort
    {
        private ExpressionInfo _sortExpression;
        private string _sortExpressionScope;
        private string _sortTarget;

        public DesignUserSort(ExpressionInfo sortExpression, string sortExpressionScope, string sortTarget)
        {
            _sortExpression = sortExpression;
            _sortExpressionScope = sortExpressionScope;
            _sortTarget = sortTarget;
        }

        [Description(@"PropertySortExpressionDescription")]
        public ExpressionInfo SortExpression => _sortExpression;

        [Description(@"PropertySortExpressionScopeDescription")]
        public string SortExpressionScope => _sortExpressionScope;

        [Description(@"PropertySortTargetDescription")]
        public string SortTarget => _sortTarget;
    }
}
