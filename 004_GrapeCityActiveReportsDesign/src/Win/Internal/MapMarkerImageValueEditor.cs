/*
 * MapMarkerImageValueEditor decides whether a map marker image is external by finding the
 * MapMarkerImage that owns the edited property and testing its Source expression.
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
		protected override bool ImageSourceIsExternal(ITypeDescriptorContext context, IServiceProvider provider) {
			if (context.Instance is ICustomTypeDescriptor customTypeDescriptor)
			{
				var mapMarkerImage = GetPropertyOwner(customTypeDescriptor, context.PropertyDescriptor) as MapMarkerImage;
				if (mapMarkerImage != null)
				{
					// Source is an expression, so it is compared with an expression built from the
					// text of ImageSource.External.
					return mapMarkerImage.Source == ExpressionInfo.FromString(ImageSource.External.ToString());
				}
			}
			return false;
		}

		private static object GetPropertyOwner(
			ICustomTypeDescriptor customTypeDescriptor,
			PropertyDescriptor propertyDescriptor)
		{
			// A PropertyDescriptorEx wrapper is replaced by its Member when that is a
			// PropertyDescriptor, so the owner lookup sees the underlying descriptor.
			if (propertyDescriptor is PropertyDescriptorEx prop)
			{
				propertyDescriptor = prop.Member as PropertyDescriptor ?? propertyDescriptor;
			}
			return customTypeDescriptor.GetPropertyOwner(propertyDescriptor);
		}
	}
}
