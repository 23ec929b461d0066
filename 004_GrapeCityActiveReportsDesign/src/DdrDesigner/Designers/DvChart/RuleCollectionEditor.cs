/*
 * Labels each rule in the collection editor with its component's Name.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing.Design;
using GrapeCity.ActiveReports.Design.Win.Internal;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart
{
    using SubclassCollectionEditor = GrapeCity.ActiveReports.Design.Win.Internal.DesignCollectionEditor;
  internal sealed class RuleCollectionEditor : SubclassCollectionEditor
  {
    public RuleCollectionEditor(Type type)
      : base(type)
    {
    }

    protected override string GetDisplayText(object value)
    {
      // The as cast together with ?. gives null text for anything that is not a RuleDesigner,
      // rather than an exception.
      return (value as RuleDesigner)?.Component.Name;
    }
  }
}
