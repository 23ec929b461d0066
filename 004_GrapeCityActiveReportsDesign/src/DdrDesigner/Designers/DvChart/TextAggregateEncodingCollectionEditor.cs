/*
 * Labels each text aggregate encoding in the collection editor with the caption of its field's
 * first item.
 */
using System;
using GrapeCity.ActiveReports.PageReportModel.DV;
using GrapeCity.ActiveReports.Design.Win.Internal;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart
{
    using SubclassCollectionEditor = GrapeCity.ActiveReports.Design.Win.Internal.DesignCollectionEditor;
  internal sealed class TextAggregateEncodingCollectionEditor : SubclassCollectionEditor
  {
    public TextAggregateEncodingCollectionEditor(Type type)
      : base(type)
    {
    }

    protected override string GetDisplayText(object value)
    {
      // Only a value that is not a TextAggregateEncodingDesigner gets null text. For a designer,
      // the caption always comes from Items[0].
      return (value as TextAggregateEncodingDesigner)?.Component.Field.Items[0].Caption;
    }
  }
}
