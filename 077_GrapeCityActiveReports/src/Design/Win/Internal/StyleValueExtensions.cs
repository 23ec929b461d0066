/*
 * Extension helpers that resolve the style a report item uses and read one value from it for a
 * property grid. GetExternalStyle finds the item's parent style or style name through its property
 * descriptors and asks IStyleSheetService for that style. GetExternalStyleValue then reads the
 * matching property from that style by reflection. GetService and GetDefaultValue are shared
 * lookups used on these paths and by other converters.
 */
using System.ComponentModel.Design;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Rendering;
using GrapeCity.Enterprise.Data.Expressions;
using System.Linq;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	internal static class StyleValueExtensions
	{
		internal static object GetExternalStyleValue(this System.ComponentModel.TypeConverter converter, System.ComponentModel.ITypeDescriptorContext context, object value)
		{
			var style = converter.GetExternalStyle(context, value);
			if (style == null)
			{
				return null;
			}
			var parentPropertyName = string.Empty;
			var propertyName = string.Empty;
			// An IMappedStyleDesigner can redirect the lookup to another property name and an
			// optional parent property; otherwise the grid property's own name is used.
			var mappedStyleDesigner = value as IMappedStyleDesigner;
			if (mappedStyleDesigner != null)
			{
				parentPropertyName = mappedStyleDesigner.GetParentPropertyName(context.PropertyDescriptor);
				propertyName = mappedStyleDesigner.GetPropertyName(context.PropertyDescriptor);
			}
			if (string.IsNullOrEmpty(propertyName))
			{
				propertyName = context.PropertyDescriptor.Name;
			}
			if (string.IsNullOrEmpty(parentPropertyName))
			{
				// Without a parent, a style that lacks the property yields null.
				return style.GetType().GetProperty(propertyName)?.GetValue(style);
			}
			// With parent name P and property name Q, the result is style.P.Q, both read by
			// reflection.
			var parentProp = style.GetType().GetProperty(parentPropertyName);
			var parentValue = parentProp.GetValue(style);
			return parentValue.GetType().GetProperty(propertyName).GetValue(parentValue);
		}

		internal static Style GetExternalStyle(this System.ComponentModel.TypeConverter converter, System.ComponentModel.ITypeDescriptorContext context, object value)
		{
			if (context == null || context.PropertyDescriptor == null || value == null)
			{
				return null;
			}
			var service = context.GetService<IStyleSheetService>();
			if (service == null)
			{
				// With no style sheet service, a default style is returned instead of null, so
				// values can still be read.
				return Style.CreateDefaultStyle(false);
			}
			var properties = GetPropertyDescriptors(context, value);
			if (properties == null)
			{
				return null;
			}

			var styleNameProp = properties.FirstOrDefault(k => k.Name == "StyleName");
			var parentProp = properties.FirstOrDefault(l => l.Name == "ParentStyle");
			var styleName = string.Empty;
			// A ParentStyle object takes precedence over the StyleName expression; if neither is
			// present, an empty name is passed to GetStyle.
			var parentStyle = parentProp == null ? null : (Style)parentProp.GetValue(value);
			if (parentStyle != null)
			{
				styleName = parentStyle.Name;
			}
			else if (styleNameProp != null)
			{
				var styleNameValue = styleNameProp.GetValue(value) as ExpressionInfo;
				styleName = styleNameValue == null ? string.Empty : styleNameValue.ToString();
			}

			return service.GetStyle(styleName);
		}

		internal static object GetDefaultValue(this System.ComponentModel.TypeConverter converter, System.ComponentModel.ITypeDescriptorContext context)
		{
			if (context?.PropertyDescriptor == null)
			{
				return null;
			}

			var attribute = (System.ComponentModel.DefaultValueAttribute)context.PropertyDescriptor.Attributes[typeof(System.ComponentModel.DefaultValueAttribute)];
			if (attribute != null)
			{
				return attribute.Value;
			}

			return null;
		}

		/// <summary>
		/// Lookup order: the context, then the context's container as IDesignerHost, then the site
		/// of the instance when it is a component; the first non-null service wins.
		/// </summary>
		internal static T GetService<T>(this System.ComponentModel.ITypeDescriptorContext context)
		{
			var result = (T)context.GetService(typeof(T));
			if (result != null)
			{
				return result;
			}

			var host = context.Container as IDesignerHost;
			if (host != null)
			{
				result = (T)host.GetService(typeof(T));
			}

			if (result != null)
			{
				return result;
			}

			var component = context.Instance as System.ComponentModel.IComponent;
			return component?.Site == null ? default(T) : (T)component.Site.GetService(typeof(T));
		}

		/// <summary>
		/// Descriptors come from the value's own ICustomTypeDescriptor, or else from the shadow
		/// properties of a ReportComponentDesigner. That designer is either the value itself or the
		/// one the host holds for the component; null is returned when none applies.
		/// </summary>
		private static System.ComponentModel.PropertyDescriptor[] GetPropertyDescriptors(System.ComponentModel.ITypeDescriptorContext context, object value)
		{
			if (value is System.ComponentModel.ICustomTypeDescriptor)
			{
				return (value as System.ComponentModel.ICustomTypeDescriptor).GetProperties().Cast<System.ComponentModel.PropertyDescriptor>().ToArray();
			}

			var designer = value as ReportComponentDesigner;
			if (designer != null)
			{
				return designer.ShadowProperties.PropertyDescriptors.ToArray();
			}

			var host = GetService<IDesignerHost>(context);
			if (host == null)
			{
				return null;
			}

			var component = value as System.ComponentModel.IComponent;
			designer = component == null ? null : host.GetDesigner(component) as ReportComponentDesigner;
			if (designer != null)
			{
				return designer.ShadowProperties.PropertyDescriptors.ToArray();
			}

			return null;
		}
	}
}
