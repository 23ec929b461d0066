/*
 * Wraps one ExpressionInfo from an ExpressionInfoCollection so that it can be edited as an
 * Expression property with a field-list converter. When the value changes, the new expression is
 * written back into the source collection at the position taken from the designer's site name. An
 * optional callback then reports that position, which lets the owning collection raise a change
 * notification.
 */
#nullable disable
using System;
using System.ComponentModel;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.Rdl;
using GrapeCity.Enterprise.Data.Expressions;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Common
{
  internal class DesignExpression : ItemDesignerBase<ExpressionInfo>
  {
    private readonly ExpressionInfoCollection _expressions;
    private readonly Action<int, DesignExpression> _itemChanged;

    /// <summary>
    /// Each access builds a new instance that has no collection and holds the empty-string
    /// expression.
    /// </summary>
    public static DesignExpression Null => new DesignExpression(null, ExpressionInfo.EmptyString);

    public PropertyDescriptor ExpressionProperty { get; private set; }

    public DesignExpression(ExpressionInfoCollection collection, ExpressionInfo expressionInfo, Action<int, DesignExpression> itemChanged = null)
      : base(expressionInfo)
    {
      _expressions = collection;
      _itemChanged = itemChanged;
      Component = expressionInfo;
      ExpressionProperty = this.AddProperty(this, x => x.Expression, new TypeConverterAttribute(typeof(FieldsListStringExpressionInfoConverter)));
    }

    /// <summary>
    /// Takes the position from the site name by parsing the text after the last dot, or the whole
    /// name when there is no dot, so a site named Items.3 gives 3. An unsited designer gives -1.
    /// </summary>
    private int Index
    {
      get
      {
        if (Site == null)
          return -1;
        var index = Site.Name.LastIndexOf('.');
        return int.Parse(index < 0 ? Site.Name : Site.Name.Substring(index + 1));
      }
    }

    [ExpressionBaseType(typeof(string))]
    public ExpressionInfo Expression
    {
      get
      {
        return Component;
      }
      set
      {
        // Assigning an equal value does nothing, so no write-back and no notification follow.
        if (Equals(Component, value))
          return;
        Component = value;

        var idx = Index;
        // An unsited designer updates only its own component and leaves the collection untouched.
        if (idx >= 0)
        {
          _expressions[idx] = value;
          _itemChanged?.Invoke(idx, this);
        }
      }
    }

    public override string ToString()
    {
      return Component.ToString();
    }
  }
}
