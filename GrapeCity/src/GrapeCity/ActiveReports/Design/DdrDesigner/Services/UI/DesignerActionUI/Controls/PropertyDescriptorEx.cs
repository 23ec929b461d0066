/*
 * Wraps an existing property descriptor so it can carry its own attribute set and, if those
 * attributes name a different type converter, use that converter instead. All reads, writes,
 * resets and serialization checks go to the wrapped descriptor. Only the converter is decided
 * once, in the constructor.
 */
using System;
using System.Linq;
using System.ComponentModel;
using System.Drawing.Design;
using System.Reflection;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls
{
    internal sealed class PropertyDescriptorEx : PropertyDescriptor
    {
        private readonly PropertyDescriptor _propertyDescriptor;
        private readonly TypeConverter _converter;

        /// <summary>
        /// The base descriptor takes the name of pd but the attributes in attrs, so attributes come
        /// only from the caller.
        /// </summary>
        public PropertyDescriptorEx(PropertyDescriptor pd, Attribute[] attrs) : base(pd.Name, attrs)
        {          
            var converter = pd.Converter;

            // The first TypeConverterAttribute in attrs wins. A replacement converter is built
            // only when pd has no converter or its converter's type name does not equal the
            // attribute's ConverterTypeName.
            var converterAttr = attrs.OfType<TypeConverterAttribute>().FirstOrDefault();
            if (converterAttr != null && 
                (converter == null || converter.GetType().Name != converterAttr.ConverterTypeName))
            {
                // Any failure leaves the converter from pd in place. A type name that does not
                // resolve makes t null, and the resulting exception is swallowed here.
                try
                {
                    var t = System.Type.GetType(converterAttr.ConverterTypeName);
                    // A parameterless constructor is preferred. Otherwise the converter is given
                    // the property type, as converters such as EnumConverter need.
                    if (t.GetConstructor(new System.Type[] {}) != null)
                        converter = (TypeConverter) Activator.CreateInstance(t);
                    else
                        converter = (TypeConverter) Activator.CreateInstance(t, pd.PropertyType);
                }
                catch (Exception)
                {
                }                
            }

            _propertyDescriptor = pd;
            _converter = converter;
        }
        
        public override bool CanResetValue(object component)
        {
            return _propertyDescriptor.CanResetValue(component);
        }

        public override object GetValue(object component)
        {
            return _propertyDescriptor.GetValue(component);
        }

        public override void ResetValue(object component)
        {
            _propertyDescriptor.ResetValue(component);
        }

        public override void SetValue(object component, object value)
        {
            _propertyDescriptor.SetValue(component, value);
        }

        public override bool ShouldSerializeValue(object component)
        {
            return _propertyDescriptor.ShouldSerializeValue(component);
        }

        public override Type ComponentType
        {
            get { return _propertyDescriptor.ComponentType; }
        }

        public override bool IsReadOnly
        {
            get { return _propertyDescriptor.IsReadOnly; }
        }

        public override Type PropertyType
        {
            get { return _propertyDescriptor.PropertyType; }
        }

        public override TypeConverter Converter
        {
            get { return _converter; }
        }

        /// <summary>
        /// True when the wrapped descriptor is an ObservableShadowProperty, which the Member
        /// property can expose to callers.
        /// </summary>
        public bool IsObservable
        {
            get { return _propertyDescriptor is Designers.ObservableShadowProperty; }
        }

        public MemberDescriptor Member
        {
            get { return _propertyDescriptor; }
        }
    }
}
