/*
 * Adapts a list of expressions into a designer collection whose DesignExpression items share that
 * list. An edit to any item is written back to its slot and surfaced as an ItemChanged list
 * notification at that index. New rows start as empty-string expressions.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using GrapeCity.Enterprise.Data.Expressions;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Common
{
    internal class DesignExpressionCollection : DesignCollection<ExpressionInfo, DesignExpression>
    {
        private readonly IList<ExpressionInfo> _expressions;

        internal DesignExpressionCollection(IList<ExpressionInfo> expressions)
        {
            _expressions = expressions ?? throw new ArgumentNullException(nameof(expressions));
            Initialize(expressions);
        }

        protected override ExpressionInfo CreateItem(Type itemType) => ExpressionInfo.FromString(string.Empty);

        public override DesignExpression CreateDesigner(ExpressionInfo info) => 
            new DesignExpression(_expressions, info, ExpressionChanged);
        
        private void ExpressionChanged(int i, DesignExpression expression) => 
            OnListChanged(ListChangedType.ItemChanged, i, expression);
    }
}
