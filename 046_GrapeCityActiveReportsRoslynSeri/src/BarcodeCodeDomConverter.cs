/*
 * Adjusts how a barcode control is written to generated code and read back from it. On the writing
 * side, the four quiet-zone properties are always written, and Font is dropped when it equals a
 * Courier New size 8 font. On the reading side, Decode strips empty symbology option strings and
 * any Encoding entry from the descriptor before the base decoding runs.
 */
using System.ComponentModel;
using GrapeCity.ActiveReports.RoslynSerializer.Common;
using GrapeCity.ActiveReports.RoslynSerializer.Common.Converters;

namespace GrapeCity.ActiveReports.RoslynSerializer
{
  internal class BarcodeCodeDomConverter : ARControlDomConverter
  {
    public static readonly BarcodeCodeDomConverter Instance = new BarcodeCodeDomConverter();

    protected override DesignerSerializationVisibility GetPropertySerializationVisibility(object obj, PropertyDescriptor property)
    {
      switch (property.Name)
      {
        case "QuietZoneBottom":
        case "QuietZoneTop":
        case "QuietZoneLeft":
        case "QuietZoneRight":
          return DesignerSerializationVisibility.Visible;
        case "Font":
          // Font counts as default only when it equals a fresh Courier New font of size 8; any
          // other name or size makes it Visible.
          var defValue = new Document.Drawing.Font("Courier New", 8);
          var propValue = ((SectionReportModel.Barcode)obj).Font;
          return defValue.Equals(propValue) ? DesignerSerializationVisibility.Hidden : DesignerSerializationVisibility.Visible;
      }
      return base.GetPropertySerializationVisibility(obj, property);
    }

    public override object Decode(CodeDomDecodingContext ctx, ObjectDescriptor descr)
    {
      var optionsProperties = new[]
      {
        "AztecOptions",
        "Code128Options",
        "Code49Options",
        "DataMatrixOptions",
        "GS1CompositeOptions",
        "MaxiCodeOptions",
        "MicroPDF417Options",
        "MicroQRCodeOptions",
        "PDF417Options",
        "QRCodeOptions",
        "RssExpandedStackedOptions"
      };
      foreach (var propName in optionsProperties)
      {
        if (descr.HasProperty(propName))
        {
          var cDescr = descr[propName] as ConstDescriptor;
          if (cDescr != null)
          {
            // A ConstDescriptor whose Value is not a string also yields null here, so it is
            // removed; options held by other kinds of descriptor are kept.
            var text = cDescr.Value as string;

            if (text == null || string.IsNullOrEmpty(text))
            {
              descr.RemoveProperty(propName);
            }
          }
        }
      }

      // Encoding is removed whenever it is present, whatever its value.
      if (descr.HasProperty("Encoding"))
      {
        descr.RemoveProperty("Encoding");
      }

      return base.Decode(ctx, descr);
    }
  }
}
