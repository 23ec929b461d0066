/*
 * Describes one designer property whose value lives in a report item's custom property collection
 * under a separate stored name, so a property grid can show and edit it like an ordinary property.
 * GetValue and SetValue both find the report item, either directly or through a CompoundType, then
 * look up the entry by the stored name. Only values that differ from the default are kept: setting
 * the default removes the entry, and a missing entry reads back as DefaultValue. The converter and
 * the default are resolved from the attributes on first use and then cached, and edits are
 * announced through IComponentChangeService when the item is sited.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Design;

namespace GrapeCity.ActiveReports.Dashboard.Design.Properties
{
    internal class CustomProperty : PropertyDescriptor
    {
        #region Fields

        private readonly string _customPropertyName;
        private readonly Type _propertyType;
        /// <summary>
        /// Cached result of converting the DefaultValueAttribute. A null result is not cached, so
        /// it is recomputed on every read.
        /// </summary>
        private object _defaultValue;
        /// <summary>
        /// Built once, on the first Converter read. Later changes to Attributes are not picked up.
        /// </summary>
        private TypeConverter _customConverter;

        #endregion

        #region Constructors

        /// <summary>
        /// This constructor leaves the stored name null. Create goes through the four-argument
        /// constructor, which sets it.
        /// </summary>
        protected CustomProperty(string designerPropertyName, Attribute[] attributes, Type propertyType)
            : base(designerPropertyName, attributes)
        {
            if (propertyType == null)
            {
                throw new ArgumentNullException(nameof(propertyType));
            }
            this._propertyType = propertyType;
        }

        protected CustomProperty(string designerPropertyName, Attribute[] attributes, string customPropertyName, Type propertyType)
            : this(designerPropertyName, attributes, propertyType)
        {
            if (customPropertyName == null)
            {
                throw new ArgumentNullException(nameof(customPropertyName));
            }
            this._customPropertyName = customPropertyName;
        }

        /// <summary>
        /// designerPropertyName becomes Name, which is the grid name and the key used by
        /// CustomPropertyCollection. customPropertyName is the key in the report item's own custom
        /// properties.
        /// </summary>
        public static CustomProperty Create(string designerPropertyName, string customPropertyName, Type propertyType, params Attribute[] attributes)
        {
            return new CustomProperty(designerPropertyName, attributes, customPropertyName, propertyType);
        }
        #endregion

        #region Properties

        public object DefaultValue
        {
            get
            {
                if (_defaultValue == null)
                {
                    var defaultValueAttribute = Attributes[typeof(DefaultValueAttribute)] as DefaultValueAttribute;
                    // Without a DefaultValueAttribute the default stays null, so CanResetValue
                    // returns false and ShouldSerializeValue returns true.
                    if (defaultValueAttribute != null)
                    {
                        // Converts the attribute's raw value, such as the string "Black", through
                        // Converter, so the default has the property's own value type.
                        _defaultValue = Converter.ConvertFrom(defaultValueAttribute.Value);
                    }
                }
                return _defaultValue;
            }
        }

        #endregion

        #region Base class overrides

        /// <summary>
        /// Gets the converter specified for the property through the AttributesCollection.
        /// Note that the code looks for the TypeConverterAttribute
        /// applied to the property. If there are no custom attributes
        /// found, we will create one with the use of the types
        /// TypeDescriptor (the property descriptor).
        /// </summary>
        public override TypeConverter Converter
        {
            get
            {
                var attributes = Attributes;
                if (_customConverter == null)
                {
                    // create the type converter
                    var converter = (TypeConverterAttribute)attributes[typeof(TypeConverterAttribute)];
                    // When no TypeConverterAttribute was applied, the AttributeCollection indexer
                    // yields the default attribute, whose ConverterTypeName is empty, so that case
                    // falls through to TypeDescriptor.GetConverter.
                    if (!string.IsNullOrEmpty(converter.ConverterTypeName))
                    {
                        // A name that does not resolve, or a type that is not a TypeConverter,
                        // also ends in the fallback below.
                        var converterType = Type.GetType(converter.ConverterTypeName);
                        if (converterType != null && typeof(TypeConverter).IsAssignableFrom(converterType))
                        {
                            _customConverter = (TypeConverter)CreateInstance(converterType);
                        }
                    }

                    // no attribute, we retrieve the default type converter
                    if (_customConverter == null)
                    {
                        _customConverter =
                            TypeDescriptor.GetConverter(PropertyType);
                    }
                }

                return _customConverter;
            }
        }

        /// <summary>
        /// Search for the editor as it was specified in the attributes
        /// of the property.
        /// </summary>
        public override object GetEditor(Type editorBaseType)
        {
            object editor = null;
            var attributes = Attributes;
            // Takes the first EditorAttribute whose base type equals editorBaseType and whose
            // editor type resolves. A new editor instance is created on every call; nothing is
            // cached.
            for (var i = 0; i < attributes.Count; i++)
            {
                if (attributes[i] is EditorAttribute editorAttr)
                {
                    var baseType = Type.GetType(editorAttr.EditorBaseTypeName);
                    if (editorBaseType == baseType)
                    {
                        var type = Type.GetType(editorAttr.EditorTypeName);
                        if (type != null)
                        {
                            editor = CreateInstance(type);
                            break;
                        }
                    }
                }
            }
            return editor ?? base.GetEditor(editorBaseType);
        }

        /// <summary>
        /// Determines if the property can be reset to it's default value.
        /// </summary>
        public override bool CanResetValue(object component)
        {
            return DefaultValue != null;
        }

        public override void ResetValue(object component)
        {
            SetValue(component, DefaultValue);
        }

        /// <summary>
        /// Gets the value from the custom property pool. Will get default value when the value is not present in the pool.
        /// </summary>
        public override object GetValue(object component)
        {
            // Accepts a CustomReportItem, or a CompoundType whose CustomReportItem is used.
            // Anything else, null included, throws ArgumentException.
            var reportItem = component as PageReportModel.CustomReportItem;
            if (reportItem == null)
            {
                var compoundType = component as CompoundType;
                if (compoundType != null)
                {
                    reportItem = compoundType.CustomReportItem;
                }
            }
            if (reportItem == null)
            {
                throw new ArgumentException("Invalid component type expected CustomReportItem!");
            }
            var customPropertyCollection = reportItem.CustomProperties;
            if (customPropertyCollection == null)
            {
                throw new ArgumentException("Custom property collection is null!");
            }

            // Looked up by the stored name, not the designer name.
            var customProperty = customPropertyCollection[_customPropertyName];
            if (customProperty == null)
            {
                // An absent entry means the value was never set or was reset to the default, so
                // the default is reported.
                return DefaultValue;
            }

            // ExpressionInfo properties return the stored expression object itself. Other types
            // parse its Expression text with Converter; for example, a Boolean property with the
            // default BooleanConverter turns stored "True" into true.
            if (PropertyType == typeof(Enterprise.Data.Expressions.ExpressionInfo))
            {
                return customProperty.Value;
            }
            else
            {
                return Converter.ConvertFromString(customProperty.Value.Expression);
            }
        }

        /// <summary>
        /// Sets the value in the custom property pool. Clears the custom property(resets to default value) if the value parameter is set to null.
        /// </summary>
        public override void SetValue(object component, object value)
        {
            var reportItem = component as PageReportModel.CustomReportItem;
            if (reportItem == null)
            {
                var compoundType = component as CompoundType;
                if (compoundType != null)
                {
                    reportItem = compoundType.CustomReportItem;
                }
            }
            if (reportItem == null)
            {
                throw new ArgumentException("Invalid component type expected CustomReportItem!");
            }
            var customPropertyCollection = reportItem.CustomProperties;
            if (customPropertyCollection == null)
            {
                throw new ArgumentException("Custom property collection is null!");
            }

            // The change service is told before and after the edit so the designer can track it.
            // With no site, or no service, the value changes without notification.
            var site = MemberDescriptor.GetSite(reportItem);
            IComponentChangeService cs = null;
            if (site != null)
            {
                cs = (IComponentChangeService)site.GetService(typeof(IComponentChangeService));
            }
            if (cs != null)
            {
                cs.OnComponentChanging(reportItem, this);
            }

            var result = customPropertyCollection[_customPropertyName];
            // Read before any mutation so the changed notification carries the real previous
            // value, which is the default when no entry exists.
            var oldValue = GetValue(component);

            // Values that are not ExpressionInfo are turned into their Converter string form and
            // wrapped as an expression, which is the text GetValue later parses back.
            var v = value as Enterprise.Data.Expressions.ExpressionInfo ?? Enterprise.Data.Expressions.ExpressionInfo.FromString(Converter.ConvertToString(value));
            // Compares the original value, not v. A value equal to the default removes the entry,
            // which keeps defaults out of the collection.
            if (object.Equals(value, DefaultValue))
            {
                if (result != null)
                {
                    customPropertyCollection.Remove(result);
                }
            }
            else
            {
                if (result == null)
                {
                    customPropertyCollection.Add(new PageReportModel.CustomPropertyDefinition(_customPropertyName, v));
                }
                else
                {
                    result.Value = v;
                }
            }
            // Raises this descriptor's own ValueChanged handlers for the report item before the
            // change service's completion notice.
            OnValueChanged(reportItem, EventArgs.Empty);
            if (cs != null)
            {
                cs.OnComponentChanged(reportItem, this, oldValue, value);
            }
        }

        public override bool ShouldSerializeValue(object component)
        {
            // True when there is no default, or when the current value (the stored one, or the
            // default when no entry exists) differs from it.
            return (DefaultValue == null || !object.Equals(DefaultValue, GetValue(component)));
        }

        /// <summary>
        /// GetValue and SetValue also accept CompoundType instances, although the declared
        /// component type is CustomReportItem.
        /// </summary>
        public override Type ComponentType => typeof(PageReportModel.CustomReportItem);

        public override Type PropertyType => _propertyType;

        public override bool IsReadOnly => false;

        #endregion
    }
}
