/*
 * Decides whether a map marker image's source is external; all other editor behaviour comes from
 * the base class.
 */
using System;
using System.ComponentModel;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.Enterprise.Data.Expressions;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	internal sealed class MapMarkerImageTypeEditor : global::GrapeCity.ActiveReports.Design.DdrDesigner.UITypeEditors.ImageValueEditors.ImageValueTypeEditorBase
	{
		protected override bool ImageSourceIsExternal(ITypeDescriptorContext context, IServiceProvider provider)
		{
			ICustomTypeDescriptor customTypeDescriptor = context.Instance as ICustomTypeDescriptor;
			if (customTypeDescriptor != null)
			{
				// The owner of the edited property, not the descriptor instance itself, must be a
				// MapMarkerImage; otherwise the result is false.
				MapMarkerImage propertyOwner = GetPropertyOwner(customTypeDescriptor, context.PropertyDescriptor) as MapMarkerImage;
				if (propertyOwner != null)
				{
					// Source is an expression, so it is compared with an expression built from the
					// External member's name.
					return propertyOwner.Source == ExpressionInfo.FromString(ImageSource.External.ToString());
				}
			}
			return false;
		}

		private static global::System.Object GetPropertyOwner(global::System.ComponentModel.ICustomTypeDescriptor customTypeDescriptorInstance, global::System.ComponentModel.PropertyDescriptor pd)
		{
			PropertyDescriptorEx propertyDescriptorEx = pd as PropertyDescriptorEx;
			if (propertyDescriptorEx != null)
			{
				// A PropertyDescriptorEx is unwrapped to its member when that member is a
				// PropertyDescriptor, so the owner lookup uses the inner descriptor.
				pd = (propertyDescriptorEx.Member as PropertyDescriptor) ?? pd;
			}
			return customTypeDescriptorInstance.GetPropertyOwner(pd);
		}
	}
}
