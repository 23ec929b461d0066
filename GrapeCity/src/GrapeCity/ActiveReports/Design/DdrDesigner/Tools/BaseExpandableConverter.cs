using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.Enterprise.Data.Expressions;
using GrapeCity.ActiveReports.Design.Win.Internal;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Tools
{
    /// <summary>
    /// Base class for complex type converters that require 
    /// grand converter object construction.
    /// </summary>
    /// <remarks>
    ///     1) ConvertFrom accepts the value, cracks it and makes it available for option 2).
    /// 2.1] GetProperties (property grid) creates sub-pros.
    /// 2.2] CreateInstance makes a new value out of the updated pros of the obj (value changed).
    /// </remarks>
    public abstract class BaseExpandableConverter : ExpandableObjectConverter
    {
        /// <summary>
        /// Returns array of string representatives of values in the list.
        /// </summary>
        /// <param name="value">Value that contains a list.</param>
        /// <param name="culture">the CultureInfo to use as the current culture.</param>
        internal static string[] GetValuesFromList(string value, CultureInfo culture)
        {
            if (culture == null)
            {
                culture = CultureInfo.CurrentUICulture;
            }

            // Splits on the first character of the culture's list separator, but keeps
            // parenthesized groups whole. Balancing groups track nesting depth, so "1pt, Max(2pt,
            // 3pt)" gives two items.
            var rex = new Regex(string.Format(@"(?<=({0}|^))(?>[^(){0}]+ |\((?> [^()]+ | \( (?<pnths>) | \) (?<-pnths>) )* (?(pnths)(?!))\))*", culture.TextInfo.ListSeparator[0]), RegexOptions.Compiled | RegexOptions.IgnoreCase | RegexOptions.ExplicitCapture | RegexOptions.IgnorePatternWhitespace);
            string[] array = null;
            // Null or empty input gives an empty array, never null.
            if (value != null && value != string.Empty)
            {
                var matches = rex.Matches(value);
                array = new string[matches.Count];
                for (int i = 0; i < matches.Count; i++)
                {
                    array[i] = matches[i].Value.Trim();
                }
            }
            else
            {
                array = new string[] { };
            }
            return array;
        }

        /// <exclude/>
        public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
        {
            if (sourceType == typeof(string))
            {
                return true;
            }
            return base.CanConvertFrom(context, sourceType);
        }

        /// <exclude/>
        public override bool GetPropertiesSupported(ITypeDescriptorContext context)
        {
            return true;
        }

        /// <exclude/>
        public override bool GetCreateInstanceSupported(ITypeDescriptorContext context)
        {
            return true;
        }

        /// <summary>
        /// Returns the collection of sub-properties that represent the properties of the object.
        /// </summary>
        /// <param name="context">An optional context object that can be used to obtain further information about the conversion..</param>
        /// <param name="propertySortOrder">The priority of properties to be sorted in GRID</param>
        /// <param name="value">The value of the object for which to get the properties.</param>
        /// <param name="attributes">An array of type Attribute that will be used as a filter.</param>
        /// <returns>The properties that can be set on an object.</returns>
        public PropertyDescriptorCollection GetProperties(ITypeDescriptorContext context, object value, Attribute[] attributes, string[] propertySortOrder)
        {
            // Sub-properties are wrapped in shadow properties so their attributes can come from
            // the owning designer or be localized.
            PropertyDescriptorCollection coll = base.GetProperties(context, value, attributes);
            if (coll == null || coll.Count <= 0)
            {
                return coll;
            }

            var propName = string.Empty;
            if (context != null && context.PropertyDescriptor != null)
            {
                propName = context.PropertyDescriptor.Name;
            }

            var shadowProperties = new System.Collections.ArrayList(coll.Count);
            foreach (PropertyDescriptor pd in coll)
            {
                // Attributes from the designer's shadow property take precedence; a null result
                // means there is none, so the registry and declared attributes are used.
                var attrs = context == null ? null : GetShadowPropertyAttributes(context.Instance, propName, pd.Name);
                if (attrs == null)
                {
                    var localizedAttributes = new System.Collections.Generic.List<Attribute>();
                    foreach (var attr in PropertyAttributeRegistry.CreateAttributes(pd.ComponentType, pd.Name).Concat(pd.Attributes.Cast<Attribute>()).ToArray())
                    {
                        if (attr is DescriptionAttribute)
                        {
                            // The description text is used as a resource key; a missing key gives
                            // a null description.
                            var key = ((DescriptionAttribute)attr).Description;
                            var loc = CommonResources.ResourceManager.GetString(key);
                            localizedAttributes.Add(new DescriptionAttribute(loc));
                        }
                        else
                        {
                            localizedAttributes.Add(attr);
                        }
                    }

                    shadowProperties.Add(new ShadowProperty(pd, pd.Name, pd.Name, localizedAttributes.ToArray(), false));
                }
                else
                {
                    shadowProperties.Add(new ShadowProperty(pd, pd.Name, pd.Name, attrs, false));
                }
            }

            coll = new PropertyDescriptorCollection((PropertyDescriptor[])shadowProperties.ToArray(typeof(PropertyDescriptor)));
            // Names in the sort order come first in that order; any others follow alphabetically.
            coll = coll.Sort(propertySortOrder);
            return coll;
        }

        /// <summary>
        /// Caches the designer of the last instance looked up, since the grid asks for the same
        /// component repeatedly.
        /// </summary>
        private ReportComponentDesigner GetDesigner(object instance)
        {
            if (_lastEvaluatedObject == instance)
                return _designer;
            var comp = instance as IComponent;
            if (comp == null || comp.Site == null)
                return null;
            var host = comp.Site.GetService(typeof(IDesignerHost)) as IDesignerHost;
            if (host == null)
                return null;
            var designer = host.GetDesigner(comp) as ReportComponentDesigner;
            // Only a successful lookup is cached, so a failed one is retried next time.
            if (designer != null)
            {
                _designer = designer;
                _lastEvaluatedObject = comp;
            }
            return designer;
        }

        private object _lastEvaluatedObject;
        private ReportComponentDesigner _designer;
        private void GetShadowProperty(object instance, string name, out ShadowProperty prop, out object owner)
        {
            prop = null;
            owner = null;
            if (instance == null || string.IsNullOrEmpty(name))
                return;
            // Item designers expose their own descriptors and choose the owner for each property;
            // other components go through the host's designer.
            if (instance is ItemDesignerBase)
            {
                var itemDesigner = instance as ItemDesignerBase;
                var descriptors = itemDesigner.GetProperties();
                prop = descriptors[name] as ShadowProperty;
                owner = itemDesigner.GetPropertyOwner(prop);
            }
            else
            {
                var designer = GetDesigner(instance);
                if (designer == null)
                    return;
                prop = designer.ShadowProperties[name] as ShadowProperty;
                owner = designer;
            }
        }

        private ShadowProperty GetShadowProperty(object instance, string name)
        {
            object dummy;
            ShadowProperty result;
            GetShadowProperty(instance, name, out result, out dummy);

            return result;
        }

        private object GetInstance(object instance, string name)
        {
            object owner;
            ShadowProperty prop;
            GetShadowProperty(instance, name, out prop, out owner);
            if (prop == null || owner == null)
                return null;

            return prop.GetValue(owner);
        }

        /// <summary>
        /// When the edited property has a name, its value is resolved first, and the sub-property
        /// is looked up on that value.
        /// </summary>
        private Attribute[] GetShadowPropertyAttributes(object instance, string shadowName, string name)
        {
            if (!String.IsNullOrEmpty(shadowName))
            {
                instance = GetInstance(instance, shadowName);
            }
            var p = GetShadowProperty(instance, name);
            return p != null ? p.Attributes.Cast<Attribute>().ToArray() : null;
        }
    }
}
