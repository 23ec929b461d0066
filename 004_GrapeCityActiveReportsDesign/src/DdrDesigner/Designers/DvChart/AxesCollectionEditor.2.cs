/*
 * Lists a plot area's axes in the collection editor by their one-based position, and returns each
 * new item as an AxisDesigner.
 */
using System;
using System.Drawing.Design;
using System.Windows.Forms.Design;
using GrapeCity.ActiveReports.Design.Win.Internal;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart
{
  internal sealed class AxesCollectionEditor : SubclassCollectionEditor
  {
    public AxesCollectionEditor(Type type)
      : base(type)
    {
    }

    protected override string GetDisplayText(object value)
    {
      var col = ((PlotAreaDesigner)Context.Instance).Axes;
      // An axis at index 0 of Axes shows as Axis1, and one at index 2 shows as Axis3.
      return "Axis" + (CollectionExtensions2.IndexOf<object>(col, value) + 1);
    }

    protected override object CreateInstance(Type itemType)
    {
      // A created item that is not an AxisDesigner comes back as null.
      return base.CreateInstance(itemType) as AxisDesigner;
    }
  }
}
