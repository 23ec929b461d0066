// The same extensions stand as 077's StyleValueExtensions (StyleValueExtensions.cs, a copy with the same members) and ExternalStyleResolver: their callers use this class.
global using StyleValueExtensions = GrapeCity.ActiveReports.Design.Win.Internal.StyleConverterExtensions;
global using ExternalStyleResolver = GrapeCity.ActiveReports.Design.Win.Internal.StyleConverterExtensions;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Linq;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers;
using GrapeCity.ActiveReports.Rendering;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.Enterprise.Data.Expressions;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
    /// <summary>
    /// Helpers for type converters that read values from a report style sheet, using services found
    /// through the descriptor context.
    /// </summary>
    internal static class StyleConverterExtensions
    {
        /// <summary>
        /// Reads a property of the resolved style by reflection. The names come from an
        /// IMappedStyleDesigner component, or from the descriptor's own name. With a parent name P
        /// and property name N it reads style.P.N, and with no parent it reads style.N.
        /// </summary>
        internal static object GetExternalStyleValue(this TypeConverter converter, ITypeDescriptorContext context, object component)
        {
            var style = converter.GetExternalStyle(context, component);
            if (style == null)
            {
                return null;
            }

            string parentPropertyName = string.Empty;
            string propertyName = string.Empty;
            var mappedStyleDesigner = component as IMappedStyleDesigner;
            if (mappedStyleDesigner != null)
            {
                parentPropertyName = mappedStyleDesigner.GetParentPropertyName(context.PropertyDescriptor);
                propertyName = mappedStyleDesigner.GetPropertyName(context.PropertyDescriptor);
            }
            // A mapped designer that gives no property name falls back to the descriptor's own
            // name.
            if(string.IsNullOrEmpty(propertyName))
            {
                propertyName = context.PropertyDescriptor.Name;
            }

            if (string.IsNullOrEmpty(parentPropertyName))
            {
                // Without a parent name, a property missing on the style yields null through the
                // null-conditional.
                return style.GetType().GetProperty(propertyName)?.GetValue(style, null);
            }

            var parent = style.GetType().GetProperty(parentPropertyName).GetValue(style, null);
            return parent.GetType().GetProperty(propertyName).GetValue(parent, null);
        }

        /// <summary>
        /// Returns null when context, descriptor or component is missing. It returns a fresh
        /// default style when no IStyleSheetService is reachable. Otherwise it asks the service for
        /// the style named by the component's ParentStyle or StyleName property.
        /// </summary>
        internal static Style GetExternalStyle(this TypeConverter converter, ITypeDescriptorContext context, object component)
        {
            if (context == null || context.PropertyDescriptor == null || component == null)
            {
                return null;
            }

            var styleSheetService = GetService<IStyleSheetService>(context);
            if (styleSheetService == null)
            {
                return Style.CreateDefaultStyle(false);
            }

            // Null here means no descriptors could be found for the component, so no style name
            // can be read.
            var propertyDescriptors = GetPropertyDescriptors(context, component);
            if (propertyDescriptors == null)
            {
                return null;
            }

            var styleName = propertyDescriptors.FirstOrDefault(by => by.Name == nameof(Style.StyleName));
            var parentStyle = propertyDescriptors.FirstOrDefault(by => by.Name == nameof(Style.ParentStyle));
            string parentStyleName = string.Empty;
            // A ParentStyle value's name wins over the StyleName expression; when neither yields a
            // name, the empty string is passed to GetStyle.
            var parentStyleValue = parentStyle == null ? null : (Style)parentStyle.GetValue(component);
            if (parentStyleValue != null)
            {
                parentStyleName = parentStyleValue.Name;
            }
            else if (styleName != null)
            {
                ExpressionInfo exp = styleName.GetValue(component) as ExpressionInfo;
                parentStyleName = exp == null ? string.Empty : exp.ToString();
            }
            return styleSheetService.GetStyle(parentStyleName);
        }

        /// <summary>
        /// Gives the DefaultValueAttribute value, or null when there is no context, descriptor or
        /// attribute, so null cannot tell "no default" from a default of null.
        /// </summary>
        internal static object GetDefaultValue(this TypeConverter converter, ITypeDescriptorContext context)
        {
            if (context == null || context.PropertyDescriptor == null)
            {
                return null;
            }
            var defAttr = (DefaultValueAttribute)context.PropertyDescriptor.Attributes[typeof(DefaultValueAttribute)];
            if (defAttr != null)
            {
                return defAttr.Value;
            }
            return null;
        }

        /// <summary>
        /// Looks in three places in order: the context itself, the context's container when it is
        /// an IDesignerHost, and the site of the instance when it is a sited IComponent. It returns
        /// default(T) when none has the service.
        /// </summary>
        internal static T GetService<T>(this ITypeDescriptorContext context)
        {
            T service = (T)context.GetService(typeof(T));
            if (service != null)
            {
                return service;
            }
            var host = context.Container as IDesignerHost;
            if (host != null)
            {
                service = (T)host.GetService(typeof(T));
            }
            if (service != null)
            {
                return service;
            }
            var component = context.Instance as IComponent;
            if (component == null || component.Site == null)
            {
                return default(T);
            }
            return (T)component.Site.GetService(typeof(T));
        }

        /// <summary>
        /// Descriptors come, in order of preference, from an ICustomTypeDescriptor, from a
        /// ReportComponentDesigner's shadow properties, or from the designer that the host holds
        /// for the component; null when none applies.
        /// </summary>
        private static PropertyDescriptor[] GetPropertyDescriptors(ITypeDescriptorContext context, object component)
        {
            var ctd = component as ICustomTypeDescriptor;
            if (ctd != null)
            {
                return ctd.GetProperties().Cast<PropertyDescriptor>().ToArray();
            }
            var activeReportsControl = component as ReportComponentDesigner;
            if (activeReportsControl != null)
            {
                return activeReportsControl.ShadowProperties.PropertyDescriptors.ToArray();
            }
            // Uses the same three-step service lookup as GetService above.
            var host = GetService<IDesignerHost>(context);
            if (host == null)
            {
                return null;
            }
            var comp = component as IComponent;
            activeReportsControl = comp == null ? null : host.GetDesigner(comp) as ReportComponentDesigner;
            if (activeReportsControl != null)
            {
                return activeReportsControl.ShadowProperties.PropertyDescriptors.ToArray();
            }
            return null;
        }
    }
}
