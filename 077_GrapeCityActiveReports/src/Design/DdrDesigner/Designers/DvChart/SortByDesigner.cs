/*
 * Wraps sort-by entries for the property grid. Each SortByDesigner shows the sort expression,
 * using a field-list converter, and the direction, plus a read-only Name. SortingCollection holds
 * one designer per SortBy, and SortExpressionsCollectionEditor labels each entry by that Name.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.Design.Resources.Ddr;
using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Rdl;
using GrapeCity.Enterprise.Data.Expressions;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart
{
  sealed class SortByDesigner : ItemDesignerBase<SortBy>
  {
    public SortByDesigner(SortBy item)
      : base(item)
    {
      if (item == null)
      {
        throw new ArgumentNullException("item");
      }
      Component = item;
      // The sort expression uses FieldsListStringExpressionInfoConverter, and the direction uses
      // only localized name and description attributes.
      AddProperty(item, x => x.SortExpression,
        Categories.Data,
        new TypeConverterAttribute(typeof(FieldsListStringExpressionInfoConverter)),
        new DisplayNameAttribute(Resources.Ddr.Resources.SortByDesigner_SortExpression_DisplayName),
        new DescriptionAttribute(Resources.Ddr.Resources.SortByDesigner_SortExpression_Description));

      AddProperty(item, x => x.Direction,
        Categories.Data,
        new DisplayNameAttribute(Resources.Ddr.Resources.SortByDesigner_Direction_DisplayName),
        new DescriptionAttribute(Resources.Ddr.Resources.SortByDesigner_Direction_Description));

      // Name comes from a counter shared by all instances, and because it is pre-incremented the
      // first designer is SortExpression1. Dispose decrements the counter, so after creating three
      // designers and disposing one, the next designer gets SortExpression3.
      Name = $"SortExpression{++_id}";
      AddProperty(this, x => x.Name, Categories.Data);

    }

    public override void Dispose()
    {
      // The _disposed flag stops a second Dispose call from decrementing the shared counter again.
      if (_disposed)
      {
        return;
      }
      _id--;
      base.Dispose();
      _disposed = true;
    }

    /// <summary>
    /// The field is static, so a single counter is shared by every SortByDesigner.
    /// </summary>
    private static int _id = 0;
    private bool _disposed;

    /// <summary>
    /// Назва елемента.
    /// </summary>
    [ReadOnly(true)]
    public string Name { get; }
  }

  sealed class SortingCollection : DesignCollection<SortBy, SortByDesigner>
  {
    public SortingCollection(IList<SortBy> list)
    {
      // Initialize receives the SortBy list as given, and one SortByDesigner is created per entry.
      Initialize(list);
    }
  }

  sealed class SortExpressionsCollectionEditor : DesignCollectionEditor
  {
    public SortExpressionsCollectionEditor(Type type)
      : base(type)
    {
    }

    protected override string GetDisplayText(object value)
    {
      return ((SortByDesigner)value).Name;
    }
  }
}
