/*
 * Controls how a picture is serialized. ImageData and ImageBytes are always hidden, and a non-null
 * ImageBase64String is moved into a Resource-typed property. Only in that case does the shared
 * state switch to a ComponentResourceManager, so a picture without an image leaves the resource
 * manager choice unchanged.
 */
using System.ComponentModel;
using GrapeCity.ActiveReports.RoslynSerializer.Common;
using GrapeCity.ActiveReports.RoslynSerializer.Common.Converters;
using GrapeCity.ActiveReports.SectionReportModel;

namespace GrapeCity.ActiveReports.RoslynSerializer
{
  internal class PictureCodeDomConverter : ARControlDomConverter
  {
    public static PictureCodeDomConverter Instance { get; } = new PictureCodeDomConverter();

    protected override DesignerSerializationVisibility GetPropertySerializationVisibility(object obj, PropertyDescriptor property)
    {
      switch (property.Name)
      {
        case "ImageData":
        case "ImageBytes":
          return DesignerSerializationVisibility.Hidden;
      }
      return base.GetPropertySerializationVisibility(obj, property);
    }
	
	public override BaseDescriptor Encode(CodeDomEncodingContext ctx, object obj)
    {
      var descr = (ObjectDescriptor)base.Encode(ctx, obj);
      var picture = (Picture) obj;
      if (picture.ImageBase64String != null)
      {
        // Removal is guarded by HasProperty, so when the base encoding did not emit the string,
        // the resource entry is simply added.
        if (descr.HasProperty("ImageBase64String"))
        {
          descr.RemoveProperty("ImageBase64String");
        }

        descr.AddProperty(new Property
        {
          Name = "ImageBase64String",
          Value = new ConstDescriptor { Value = picture.ImageBase64String },
          Type = PropertyType.Resource
        });
        // This setting lives on the manager's shared state and persists for the rest of the
        // serialization run.
        ctx.Manager.State.ResourceManagerType = ResourceManagerType.ComponentResourceManager;
      }

      return descr;
    }
  }
}
