/*
 * A property descriptor that stores the value itself, so each CustomProperties entry is one of
 * these objects and the component argument of GetValue and SetValue is ignored. SetValue enforces
 * the declared type and then the optional validator before storing; a stored IGraphItem value is
 * attached to this descriptor, while any other value raises the parent bag's dirty flag. The
 * nested Converter lets a property grid edit any declared type by delegating to that type's own
 * converter, using a "(null)" text for null and a drop-down that starts with null.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing.Design;
using System.Globalization;
using System.Linq.Expressions;

namespace GrapeCity.ActiveReports.Chart.Internal
{
    internal sealed class CustomPropertyDescriptor : PropertyDescriptor, IGraphItem, ICloneable
    {
        private readonly Type _propertyType;
        private object _value;
        private ICustomPropertyValueValidator _validator;

        private IGraphItem _parent;
        private bool _isAttachable = true;

        /// <summary>
        /// Every descriptor gets the nested Converter, a null default and RefreshProperties.All, so
        /// the grid requeries all entries after an edit.
        /// </summary>
        public CustomPropertyDescriptor(string name, Type type, ICustomPropertyValueValidator validator)
            : base(name, new Attribute[]
                   {
                       new TypeConverterAttribute(typeof(Converter)),
                       new DefaultValueAttribute((string)null),
                       new RefreshPropertiesAttribute(RefreshProperties.All)
                   }
            )
        {
            _propertyType = type;
            _validator = validator;
        }

        public override Type PropertyType
        {
            get { return _propertyType; }
        }

        public override bool IsReadOnly
        {
            get { return false; }
        }

        public override Type ComponentType
        {
            get { return typeof(CustomProperties); }
        }

        public override string Category
        {
            get { return "Misc"; }
        }

        public override string Description
        {
            get { return String.Empty; }
        }

        public ICustomPropertyValueValidator Validator
        {
            get { return _validator; }
            set { _validator = value; }
        }

        public override bool CanResetValue(object component)
        {
            return true;
        }

        /// <summary>
        /// The value belongs to this descriptor, not to the component passed in, so two bags must
        /// not share a descriptor.
        /// </summary>
        public override object GetValue(object component)
        {
            return _value;
        }

        public override void ResetValue(object component)
        {
            _value = null;
        }

        /// <summary>
        /// Null skips both checks and is always accepted. For an Object-typed entry any value
        /// passes; for an Int32 entry a string throws InvalidCastException before the validator
        /// runs. The value is stored only if Validate returns normally.
        /// </summary>
        public override void SetValue(object component, object value)
        {
            if (value != null && !_propertyType.IsAssignableFrom(value.GetType()))
            {
                throw new InvalidCastException(
                    String.Format(
                        CultureInfo.CurrentCulture,
                        "Property of type {0} can't be assigned with value of type {1}", _propertyType, value.GetType()
                    )
                );
            }
            if (_validator != null && value != null)
            {
                _validator.Validate(value);
            }
            _value = value;

            // A graph-item value gets this descriptor as its parent, so it can report through
            // here; plain values instead flag the parent bag directly.
            IGraphItem item = value as IGraphItem;
            if (item != null)
            {
                item.AttachParent(this);
            }
            else
            {
                // Has an effect only when a parent is attached.
                IsDirty = true;
            }
        }

        /// <summary>
        /// Always true, so designers serialize every entry, null ones included.
        /// </summary>
        public override bool ShouldSerializeValue(object component)
        {
            return true;
        }

        /// <summary>
        /// Shallow-copies the descriptor, keeping name, type, validator and attachable flag,
        /// detaches it, and stores a clone of the value when it is ICloneable, otherwise the same
        /// reference. Storing through SetValue reruns the type check and validator and attaches a
        /// graph-item value to the copy; the caller attaches the copy to a parent, as
        /// CustomProperties.Clone does.
        /// </summary>
        public object Clone()
        {
            CustomPropertyDescriptor pd = (CustomPropertyDescriptor)MemberwiseClone();
            // Cleared before SetValue so storing the value does not raise the source bag's dirty
            // flag.
            pd._parent = null;

            object o = null;
            ICloneable c = _value as ICloneable;
            if (c != null)
            {
                o = c.Clone();
            }
            else
            {
                o = _value;
            }

            pd.SetValue(null, o);

            return pd;
        }

        // IGraphItem

        public bool IsDirty
        {
            get
            {
                // Mirrors the parent's flag; a descriptor without a parent always reads clean.
                return _parent != null && _parent.IsDirty;
            }
            set
            {
                // Only raising is forwarded; setting false changes nothing.
                if (value && _parent != null)
                {
                    _parent.IsDirty = true;
                }
            }
        }

        public bool IsAttachable
        {
            get { return _isAttachable; }
            set { _isAttachable = value; }
        }

        public void AttachParent(IGraphItem parent)
        {
            // When not attachable, the current parent stays and no dirty flag is raised.
            if (!_isAttachable)
            {
                return;
            }

            _parent = parent;
            IsDirty = true;
        }

        public IGraphItem Parent
        {
            get { return _parent; }
        }

        /// <summary>
        /// Per-entry converter: reads the declared type from context.PropertyDescriptor and
        /// forwards to that type's converter, adding the "(null)" text in both directions.
        /// </summary>
        public sealed class Converter : TypeConverter
        {
            public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
            {
                // Without a context the declared type is unknown, so the base converter handles
                // the call.
                if (context == null)
                {
                    return base.ConvertTo(context, culture, value, destinationType);
                }

                if (destinationType == typeof(string) && value == null)
                {
                    return CustomProperties.NullValue;
                }

                // A value that already is the "(null)" text is returned as is rather than sent to
                // the declared type's converter.
                if (destinationType == typeof(string) && CustomProperties.NullValue == value as string)
                {
                    return CustomProperties.NullValue;
                }

                return TypeDescriptor.GetConverter(context.PropertyDescriptor.PropertyType).ConvertTo(context, culture, value, destinationType);
            }

            public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
            {
                if (sourceType == typeof(string))
                {
                    return true;
                }
                return base.CanConvertFrom(context, sourceType);
            }

            public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
            {
                // Requires a context carrying the descriptor; a value already of the declared type
                // passes through unchanged.
                PropertyDescriptor pd = context.PropertyDescriptor;
                if (value != null && value.GetType() == pd.PropertyType)
                {
                    return value;
                }
                // Example: for an Int32 entry, "(null)" yields null and "12" goes to
                // Int32Converter, giving 12. For a String entry the earlier type test already
                // matches, so "(null)" stays literal text.
                if (value as string == CustomProperties.NullValue)
                {
                    return null;
                }
                return TypeDescriptor.GetConverter(pd.PropertyType).ConvertFrom(context, culture, value);
            }

            /// <summary>
            /// Builds the drop-down: null first, then the declared type's own standard values when
            /// it has any; otherwise one sample, either the validator's GetAnyValidValue converted
            /// to the declared type or, without a validator, a default instance for types other
            /// than String, Int32, Single and Double. For an enum entry this lists null and then
            /// every member.
            /// </summary>
            public override StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
            {
                PropertyDescriptor pd = context.PropertyDescriptor;
                TypeConverter tc = TypeDescriptor.GetConverter(pd.PropertyType);

                var bag = new ArrayList();
                bag.Add(null);

                if (tc.GetStandardValuesSupported(context))
                {
                    bag.AddRange(tc.GetStandardValues(context));
                }
                else
                {
                    CustomPropertyDescriptor gpd = (CustomPropertyDescriptor)pd;

                    if (gpd._validator == null)
                    {
                        if (pd.PropertyType != typeof(string) &&
                            pd.PropertyType != typeof(int) &&
                            pd.PropertyType != typeof(float) &&
                            pd.PropertyType != typeof(double))
                        {
                            bag.Add(Activator.CreateInstance(pd.PropertyType));
                        }
                    }
                    else
                    {
                        bag.Add(Convert.ChangeType(gpd._validator.GetAnyValidValue(), pd.PropertyType, CultureInfo.InvariantCulture));
                    }
                }

                return new StandardValuesCollection(bag.ToArray());
            }

            /// <summary>
            /// Not exclusive, so the grid still accepts typed text outside the list.
            /// </summary>
            public override bool GetStandardValuesExclusive(ITypeDescriptorContext context)
            {
                return false;
            }

            public override bool GetStandardValuesSupported(ITypeDescriptorContext context)
            {
                return true;
            }

            /// <summary>
            /// Null has no sub-properties; otherwise expansion follows the declared type's
            /// converter.
            /// </summary>
            public override PropertyDescriptorCollection GetProperties(ITypeDescriptorContext context, object value, Attribute[] attributes)
            {
                if (value == null)
                {
                    return null;
                }
                return TypeDescriptor.GetConverter(context.PropertyDescriptor.PropertyType).GetProperties(context, value, attributes);

            }

            public override bool GetPropertiesSupported(ITypeDescriptorContext context)
            {
                return TypeDescriptor.GetConverter(context.PropertyDescriptor.PropertyType).GetPropertiesSupported(context);
            }
        }
    } 
}
