/*
 * ImageSourceValueEditor edits image values for page report Image items, writing the chosen MIME
 * type and source through the item's ImageDesigner rather than returning a new value. It always
 * asks for the image data visualizer, and it reports the value as external only when the edited
 * instance is an Image whose Source is External.
 */
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers;
using GrapeCity.ActiveReports.Design.DdrDesigner.UITypeEditors.ImageValueEditors;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.Enterprise.Data.Expressions;
using System;
using System.ComponentModel;
using System.ComponentModel.Design;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	internal sealed class ImageSourceValueEditor : ImageValueTypeEditorBase
	{
		protected override object SetImageValues(ITypeDescriptorContext context, IServiceProvider provider, ImageSource source, ExpressionInfo value, ExpressionInfo mimeType, ExpressionInfo backgroundRepeat) {
			// Changes are made only when the container is a designer host and the resolved item
			// has an ImageDesigner; otherwise nothing is written.
			if (context.Container is IDesignerHost designerHost)
			{
				var instance = DesignerServiceHelper.FindReportItem(context);
				if (instance != null)
				{
					if (designerHost.GetDesigner(instance) is ImageDesigner imageDesigner)
					{
						imageDesigner.Component.MIMEType = mimeType;
						imageDesigner.Source = source;
					}
				}
			}

			return null;
		}

		protected override bool NeedImageDataVisualizer(ITypeDescriptorContext context, IServiceProvider provider)
		{
			return true;
		}

		protected override bool ImageSourceIsExternal(ITypeDescriptorContext context, IServiceProvider provider)
		{
			var image = context.Instance as GrapeCity.ActiveReports.PageReportModel.Image;
			return image != null && image.Source == ImageSource.External;
		}

	}
}
