/*
 * Encodes a rich text box through the control converter, then adds Html when it is non-null and
 * RTF when it is non-empty, both as Resource-typed properties. The shared state is switched to a
 * ComponentResourceManager on every call, whether or not anything was added.
 */
using GrapeCity.ActiveReports.RoslynSerializer.Common;
using GrapeCity.ActiveReports.RoslynSerializer.Common.Converters;

namespace GrapeCity.ActiveReports.RoslynSerializer
{
  internal class RichTextBoxCodeDomConverter : ARControlDomConverter
  {
    public static RichTextBoxCodeDomConverter Instance { get; } = new RichTextBoxCodeDomConverter();

    public override BaseDescriptor Encode(CodeDomEncodingContext ctx, object obj)
    {
      var descr = (ObjectDescriptor)base.Encode(ctx, obj);
      var richTextBox = (SectionReportModel.RichTextBox) obj;
      if (richTextBox.Html != null)
      {
        descr.AddProperty(new Property
        {
          Name = "Html",
          Value = new ConstDescriptor{Value = richTextBox.Html},
          Type = PropertyType.Resource
        });
      }

      // An empty RTF string is skipped here, while an empty Html string is still added above.
      if (!string.IsNullOrEmpty(richTextBox.RTF))
      {
        descr.AddProperty(new Property
        {
          Name = "RTF",
          Value = new ConstDescriptor{Value = richTextBox.RTF},
          Type = PropertyType.Resource
        });
      }
      ctx.Manager.State.ResourceManagerType = ResourceManagerType.ComponentResourceManager;
      return descr;
    }
  }
}
