/*
 * Presents the editable parts of a map marker image as design-time property descriptors bound to
 * one MapMarkerImage. The constructor registers five members of that image and keeps each returned
 * descriptor in a field. MIME type and Value get custom type converters, and Value also gets an
 * image editor.
 */
using System.Linq.Expressions;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.Enterprise.Data.Expressions;
using System.ComponentModel;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Map
{
	internal class MapMarkerImageDesigner : ItemDesignerBase
	{
		/// <summary>
		/// The model object that every descriptor in this designer reads and writes; MarkerDesigner
		/// later enumerates this designer's properties by name to remove them.
		/// </summary>
		public readonly MapMarkerImage Image;
		public readonly PropertyDescriptor MimeTypeProperty;
		public readonly PropertyDescriptor ResizeModeProperty;
		public readonly PropertyDescriptor SourceProperty;
		public readonly PropertyDescriptor TransparentColorProperty;
		public readonly PropertyDescriptor ValueProperty;

		public MapMarkerImageDesigner(MapMarkerImage image)
		{
			Image = image;
			MimeTypeProperty = this.AddProperty(image, m => m.MIMEType, new TypeConverterAttribute(typeof(MimeTypeExpressionInfoConverter)));
			ResizeModeProperty = this.AddProperty(image, m => m.ResizeMode);
			SourceProperty = this.AddProperty(image, m => m.Source);
			TransparentColorProperty = this.AddProperty(image, m => m.TransparentColor);
			// Value is the only member that gets both a converter and an editor attribute, and
			// both are obtained through Attributes.Get.
			ValueProperty = this.AddProperty(image, m => m.Value, Attributes.Get<TypeConverterAttribute>(typeof(MarkerImageValueExpressionInfoConverter)), Attributes.Get<EditorAttribute>(typeof(GrapeCity.ActiveReports.Design.Win.Internal.ImageValueEditor)));
		}
	}
}
