/*
 * Shows a plot area's legends in a collection editor that only edits existing items. The add,
 * remove, up and down buttons are hidden, and CreateInstance returns null. Each legend is named by
 * its one-based position, so the first one shows as Legend1.
 */
using System;
using System.Collections;
using System.ComponentModel.Design;
using System.Drawing.Design;
using System.Linq;
using System.Windows.Forms.Design;
using GrapeCity.ActiveReports.Design.Win.Internal;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart
{
    using SubclassCollectionEditor = GrapeCity.ActiveReports.Design.Win.Internal.DesignCollectionEditor;
  internal sealed class LegendCollectionEditor : SubclassCollectionEditor
  {
    public LegendCollectionEditor(Type type)
      : base(type)
    {
    }

    protected override string GetDisplayText(object value)
    {
      var col = ((PlotAreaDesigner)Context.Instance).Legends;
      return "Legend" + (CollectionExtensions2.IndexOf<object>(col, value) + 1);
    }

    protected override object CreateInstance(Type itemType)
    {
      // No legend is built here. The add button is hidden, so the form gives no way to ask for
      // one.
      return null;
    }

    protected override IList GetObjectsFromInstance(object instance)
    {
      return null;
    }

    protected override CollectionForm CreateCollectionForm()
    {
      var form = base.CreateCollectionForm();
      // Find searches nested controls by name, and First throws if no control with that name
      // exists.
      form.Controls.Find("addButton", true).First().Visible = false;
      form.Controls.Find("removeButton", true).First().Visible = false;
      form.Controls.Find("upButton", true).First().Visible = false;
      form.Controls.Find("downButton", true).First().Visible = false;
      return form;
    }
  }
}
