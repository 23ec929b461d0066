/*
 * Image editor for image report items. The visualizer is always offered, and the open-file action
 * appears when the edited Image has an External source. A visualizer result updates the item's
 * ImageDesigner with the MIME type and source. Because SetImageValues returns null, the base
 * editor sets the property value itself from the expression text.
 */
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.Design.DdrDesigner.UITypeEditors.ImageValueEditors;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.Enterprise.Data.Expressions;
using System;
using System.ComponentModel;
using System.ComponentModel.Design;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	/// <summary>
	/// Provides the UI editor for the image value with providing the button and the drop document rendering.
	/// </summary>
	internal sealed class ImageItemValueEditor : ImageValueTypeEditorBase
	{
		/// <inheritdoc />
		protected override object SetImageValues(ITypeDescriptorContext context, IServiceProvider provider,
			ImageSource source, ExpressionInfo value, ExpressionInfo mimeType,
			ExpressionInfo backgroundRepeat)
		{
			// Runs only when the container is the designer host and the found item has an
			// ImageDesigner; otherwise nothing changes.
			if (context.Container is IDesignerHost designerHost)
			{
				var reportItem = DesignerServiceHelper.FindReportItem(context);
				if (reportItem != null)
				{
					if (designerHost.GetDesigner(reportItem) is ImageDesigner designer)
					{
						// From the visualizer this sets image/png and a Database source.
						designer.Component.MIMEType = mimeType;
						designer.Source = source;
					}
				}
			}

			return null;
		}

		/// <inheritdoc />
		protected override bool NeedImageDataVisualizer(ITypeDescriptorContext context, IServiceProvider provider)
		{
			return true;
		}

		/// <inheritdoc />
		protected override bool ImageSourceIsExternal(ITypeDescriptorContext context, IServiceProvider provider)
		{
			return context.Instance is GrapeCity.ActiveReports.PageReportModel.Image image &&
			       image.Source == ImageSource.External;
		}
	}
}
