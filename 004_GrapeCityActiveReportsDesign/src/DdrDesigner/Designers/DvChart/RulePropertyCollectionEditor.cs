/*
 * Names a rule's properties in the collection editor by their one-based position in the
 * RuleDesigner's RuleProperties.
 */
using System;
using System.ComponentModel.Design;
using System.Drawing.Design;
using GrapeCity.ActiveReports.Design.Win.Internal;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart
{
    using SubclassCollectionEditor = GrapeCity.ActiveReports.Design.Win.Internal.DesignCollectionEditor;
  internal sealed class RulePropertyCollectionEditor : SubclassCollectionEditor
  {
    public RulePropertyCollectionEditor(Type type)
      : base(type)
    {
    }

    protected override string GetDisplayText(object value)
    {
      var col = ((RuleDesigner)Context.Instance).RuleProperties;
      // The property at index 0 shows as RuleProperty1, and the one at index 4 shows as
      // RuleProperty5.
      return "RuleProperty" + (CollectionExtensions2.IndexOf<object>(col, value) + 1);
    }
  }
}
