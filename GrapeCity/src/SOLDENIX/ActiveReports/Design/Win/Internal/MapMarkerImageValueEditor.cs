/*
 * Image editor for map marker images that adds the open-file action only when the marker's Source
 * expression is External; it keeps the base class's defaults of no visualizer and no
 * SetImageValues override.
 */
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.UITypeEditors.ImageValueEditors;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.Enterprise.Data.Expressions;
using System;
using System.ComponentModel;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	internal sealed class MapMarkerImageValueEditor : ImageValueTypeEditorBase
	{
		/// <inheritdoc />
		protected override bool ImageSourceIsExternal(ITypeDescriptorContext context, IServiceProvider provider)
		{
			if (context.Instance is ICustomTypeDescriptor customTypeDescriptor)
			{
				// The property's owning object is taken from the custom type descriptor, and only
				// a MapMarkerImage is checked.
				var markerImage = GetPropertyOwner(customTypeDescriptor, context.PropertyDescriptor) as MapMarkerImage;
				if (markerImage != null)
					return markerImage.Source == ExpressionInfo.FromString(ImageSource.External.ToString());
			}
			return false;
		}

		private static object GetPropertyOwner(ICustomTypeDescriptor typeDescriptor, PropertyDescriptor descriptor)
		{
			if (descriptor is PropertyDescriptorEx descriptorEx)
			{
				// A PropertyDescriptorEx is unwrapped to its Member descriptor; if Member is not a
				// PropertyDescriptor, the wrapper itself is used.
				descriptor = (descriptorEx.Member as PropertyDescriptor ?? descriptor);
			}
			return typeDescriptor.GetPropertyOwner(descriptor);
		}
	}
}
