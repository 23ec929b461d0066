/*
 * Image value editor for image report items: the data visualizer is always offered, the source
 * counts as external only for an Image whose Source is External, and setting values pushes the
 * MIME type and source onto the item's ImageDesigner found through the designer host.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.Enterprise.Data.Expressions;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	internal sealed class ImageTypeEditor : global::GrapeCity.ActiveReports.Design.DdrDesigner.UITypeEditors.ImageValueEditors.ImageValueTypeEditorBase
	{
		protected override object SetImageValues(ITypeDescriptorContext context, IServiceProvider provider, ImageSource source, ExpressionInfo image, ExpressionInfo mimeType, ExpressionInfo sizing)
		{
			// Nothing is written when the container is not a designer host or no ImageDesigner is
			// found; the image and sizing arguments are not applied here, and null is always
			// returned.
			IDesignerHost designerHost = context.Container as IDesignerHost;
			if (designerHost != null)
			{
				ReportItem item = context.FindReportItem();
				if (item != null)
				{
					ImageDesigner val = (designerHost.GetDesigner(item)) as ImageDesigner;
					if (val != null)
					{
						val.Component.MIMEType = mimeType;
						val.Source = source;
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
			Image image = context.Instance as Image;
			return image != null && image.Source == ImageSource.External;
		}
	}
}
