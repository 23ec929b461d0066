/*
 * Exposes one dictionary entry to the property grid as Key, Expression and, when name editing is
 * allowed, Caption. Setters change both the wrapped DictionaryItemWrapper and the matching entry
 * in the shared dictionary. Renaming moves the FieldItem to the new key and refuses duplicates.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing.Design;
using GrapeCity.Enterprise.Data.Expressions;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.PageReportModel.DV;
using GrapeCity.ActiveReports.Design.Resources.Ddr;
using GrapeCity.ActiveReports.Rdl;
using GrapeCity.ActiveReports.Rendering.Components.DV;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart
{
  using Resources = GrapeCity.ActiveReports.Design.Resources.Ddr.Resources;
  internal sealed class DictionaryWrapperDesigner : ItemDesignerBase, IItemDesigner<DictionaryItemWrapper>
  {
    private readonly Dictionary<string, FieldItem> _expressions;

    /// <summary>
    /// Constructor.
    /// </summary>
    /// <param name="aggregates">The aggregated values.</param>
    /// <param name="aggregation">The item wrapper.</param>
    public DictionaryWrapperDesigner(Dictionary<string, FieldItem> aggregates, DictionaryItemWrapper aggregation, bool allowNameEdit)
    {
      _expressions = aggregates;
      Component = aggregation;

      AddProperty(this, x => x.Key);
      AddProperty(
        this, 
        x =>
          x.Expression, 
          new TypeConverterAttribute(typeof(FieldsListStringExpressionInfoConverter)),
          new ExpressionNodeFilterAttribute(new[] { "Aggregate", "Document Map" }));

      // Caption is registered only when allowNameEdit is true; otherwise the grid shows no caption
      // row.
      if (allowNameEdit)
      {
        AddProperty(
          this,
          x => x.Caption,
          new EditorAttribute(typeof(ExpressionInfoUITypeEditor), typeof(UITypeEditor)),
          new DescriptionAttribute(Resources.DvDataFieldName));
      }
    }

    /// <summary>
    /// Gets the aggregation item being wrapped.
    /// </summary>
    [Browsable(false)]
    public DictionaryItemWrapper Component { get; }

    /// <summary>
    /// Gets or sets the key.
    /// </summary>
    public string Key
    {
      get { return Component.Key; }
      set
      {
        // The old entry is removed first so that the duplicate check does not see the item's own
        // key. Renaming Field1 to Field1 re-adds it unchanged. Renaming it to an existing Field2
        // restores Field1 and throws before the wrapper's Key changes.
        if (_expressions.ContainsKey(Component.Key))
        {
          var valueTemp = _expressions[Component.Key];

          _expressions.Remove(Component.Key);
          if (_expressions.ContainsKey(value))
          {
            _expressions.Add(Component.Key, valueTemp);
            throw new ArgumentException(Resources.CollectionEditorNotUniqueKey);
          }

          _expressions.Add(value, valueTemp);
        }

        // When the old key was not in the dictionary, only the wrapper is renamed.
        Component.Key = value;
      }
    }

    /// <summary>
    /// Gets or sets the expression for aggregation.
    /// </summary>
    [ExpressionBaseType(typeof(string))]
    public ExpressionInfo Expression
    {
      get { return Component.Value.Value; }
      set
      {
        if (Equals(Component.Value, value))
          return;

        Component.Value.Value = value;
        // The wrapper's key must be present in the dictionary; otherwise the indexer throws.
        _expressions[Component.Key].Value = value;
      }
    }
    

    [ExpressionBaseType(typeof(string))]
    public ExpressionInfo Caption 
    {
      get { return Component.Value.Caption; }
      set
      {
        if (Equals(Component.Value.Caption, value))
          return;

        Component.Value.Caption = value;
        _expressions[Component.Key].Caption = value;
      }
    }

    public override string ToString()
    {
      // Shows the key paired with the caption, or with the expression's display name when the
      // caption is empty.
      return
        new KeyValuePair<string, string>(Key, string.IsNullOrEmpty(Caption) ? Expression.GetDisplayName() : Caption).DisplayName();
    }
  }
}
