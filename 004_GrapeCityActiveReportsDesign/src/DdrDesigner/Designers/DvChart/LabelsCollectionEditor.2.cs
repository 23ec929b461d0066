/*
 * Names a plot's custom labels in the collection editor by their position in Config.CustomLabels.
 */
using System;
using System.Drawing.Design;
using System.Windows.Forms.Design;
using GrapeCity.ActiveReports.Design.Win.Internal;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart
{
  internal sealed class LabelsCollectionEditor : SubclassCollectionEditor
  {
    public LabelsCollectionEditor(Type type)
      : base(type)
    {
    }

    protected override string GetDisplayText(object value)
    {
      var con = ((PlotDesigner)Context.Instance).Config.CustomLabels;
      // The index is used unchanged, so the first label shows as Label0 and the third as Label2.
      return "Label" + CollectionExtensions2.IndexOf<object>(con, value);
    }
  }
}
