/*
 * Names a plot's pointers in the collection editor by their zero-based position in
 * Config.Pointers, so the first pointer shows as Pointer0 and the second as Pointer1.
 */
using System;
using System.ComponentModel.Design;
using System.Drawing.Design;
using GrapeCity.ActiveReports.PageReportModel.DV;
using GrapeCity.ActiveReports.Design.Win.Internal;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart
{
  internal sealed class PointerCollectionEditor : SubclassCollectionEditor
  {
    public PointerCollectionEditor(Type type)
      : base(type)
    {
    }

    protected override string GetDisplayText(object value)
    {
      return "Pointer" + CollectionExtensions2.IndexOf<object>(((PlotDesigner)Context.Instance).Config.Pointers, value);
    }
  }
}
