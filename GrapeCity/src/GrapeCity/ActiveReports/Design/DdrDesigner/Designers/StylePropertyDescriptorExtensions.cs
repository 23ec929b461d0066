/*
 * Reads a style property's effective value. When the component's style designer has a
 * ComputedStyle with a property of the same name, that value is returned; otherwise the
 * descriptor's own value is read from the component.
 */
using System.ComponentModel;
using System.ComponentModel.Design;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers
{
	internal static class StylePropertyDescriptorExtensions
	{
		internal static object GetComputedValue(this PropertyDescriptor prop, IComponent component)
		{
			// For custom type descriptors, the StyleDesigner comes from the property's owner. The
			// owner either is the StyleDesigner itself or is a ReportItemCustomTypeDescriptor that
			// holds one.
			if (component is ICustomTypeDescriptor itd)
			{
				var owner = itd.GetPropertyOwner(prop);
				var stylesDesigner = owner as StyleDesigner;
				if (stylesDesigner == null && owner is ReportItemCustomTypeDescriptor descriptor)
					stylesDesigner = descriptor.StyleDesigner;
				var computedStyle = stylesDesigner?.ComputedStyle;
				// The lookup is by prop.Name. A name that ComputedStyle lacks yields null and
				// falls back to prop.GetValue(component).
				var computedProperty = computedStyle != null
					? TypeDescriptor.GetProperties(typeof(ComputedStyle))[prop.Name]
					: null;
				return computedProperty != null
					? computedProperty.GetValue(computedStyle)
					: prop.GetValue(component);
			}
			else
			{
				// Other components reach their StyleDesigner through the IDesignerHost of their
				// site; a component without a site or host falls back to prop.GetValue.
				var cs = component?.Site?.GetService(typeof(IDesignerHost)) as IDesignerHost;
				var id = cs?.GetDesigner(component) as ReportComponentDesigner;
				var computedStyle = id?.StyleDesigner.ComputedStyle;
				var computedProperty = computedStyle != null
					? TypeDescriptor.GetProperties(typeof(ComputedStyle))[prop.Name]
					: null;

				return computedProperty != null
					? computedProperty.GetValue(computedStyle)
					: prop.GetValue(component);
			}

		}
	}
}
