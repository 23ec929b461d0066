/*
 * Collection designer over an ExpressionInfoCollection that wraps each expression in a
 * DesignExpression tied to the same collection. When a wrapped expression is edited, its callback
 * becomes an ItemChanged list notification at that item's index, so bound views refresh the single
 * row.
 */
#nullable disable
using System;
using System.ComponentModel;
using GrapeCity.Enterprise.Data.Expressions;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Common
{
  internal class DesignExpressionCollection : DesignCollection<ExpressionInfo, DesignExpression>
  {
    private readonly ExpressionInfoCollection _expressions;

    internal DesignExpressionCollection(ExpressionInfoCollection expressions)
    {
      _expressions = expressions ?? throw new ArgumentNullException(nameof(expressions));
      Initialize(expressions);
    }

    /// <summary>
    /// New entries start as an empty-string expression rather than null.
    /// </summary>
    protected override ExpressionInfo CreateItem(Type itemType)
    {
      return ExpressionInfo.FromString(string.Empty);
    }

    public override DesignExpression CreateDesigner(ExpressionInfo item)
    {
      // The shared collection and the callback let the designer write edits back and report them
      // here.
      return new DesignExpression(_expressions, item, ExpressionChanged);
    }

    private void ExpressionChanged(int index, DesignExpression expression)
    {
      OnListChanged(ListChangedType.ItemChanged, index, expression);
    }
  }
}
