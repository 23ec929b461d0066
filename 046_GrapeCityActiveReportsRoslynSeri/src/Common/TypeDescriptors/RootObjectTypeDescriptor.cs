/*
 * Wraps the root component's descriptor so it can choose which serialization manager the CodeDom
 * attribute names and can add the design-time Localizable and Language properties. GetAttributes
 * swaps any existing CodeDomSerializationManagerAttribute for one built from the given type.
 * GetProperties appends the two localization descriptors after the base properties.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace GrapeCity.ActiveReports.RoslynSerializer.Common.TypeDescriptors
{
    internal class RootObjectTypeDescriptor : CustomTypeDescriptor
    {
        private Type _serializationManagerType;
        private readonly CodeDomSerializationManagerAttribute _serializationManagerAttribute;

        public RootObjectTypeDescriptor(ICustomTypeDescriptor baseDescriptor, Type serializationManagerType) : base(baseDescriptor)
        {
            _serializationManagerType = serializationManagerType;
            // Built once here, so every GetAttributes call adds the same attribute instance; null
            // when no manager type was supplied.
            _serializationManagerAttribute = _serializationManagerType != null ? new CodeDomSerializationManagerAttribute(_serializationManagerType) : null;
        }

        public override AttributeCollection GetAttributes()
        {
            var attrs = new List<Attribute>(base.GetAttributes().Cast<Attribute>());
            // With no manager type the base attributes pass through unchanged.
            if (_serializationManagerType != null)
            {
                // The matches are copied with ToList before removal, because removing from attrs
                // while enumerating it would throw.
                attrs //replacing CodeDomSerializationManagerAttribute
                    .Where(x => x is CodeDomSerializationManagerAttribute)
                    .ToList().ForEach(x => attrs.Remove(x));
                attrs.Add(_serializationManagerAttribute); 
            }

            return new AttributeCollection(attrs.ToArray());
        }

        public override PropertyDescriptorCollection GetProperties(Attribute[] attributes)
        {
            var originalDescriptors = base.GetProperties(attributes);
            // The capacity leaves room for the two descriptors added below.
            var propList = new List<PropertyDescriptor>(originalDescriptors.Count + 2);
            propList.AddRange(originalDescriptors.Cast<PropertyDescriptor>());
            // Fresh descriptors are made on every call; they keep no per-component values, which
            // come from the localization service.
            var localizablePropDescriptor = new LocalizablePropertyDescriptor();
            var languagePropDescriptor = new LanguagePropertyDescriptor();
            propList.Add(localizablePropDescriptor);
            propList.Add(languagePropDescriptor);

            return new PropertyDescriptorCollection(propList.ToArray());
        }
    }
}
