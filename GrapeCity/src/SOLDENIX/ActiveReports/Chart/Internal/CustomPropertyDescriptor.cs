/*
 * Describes one named, typed entry of a CustomProperties bag and also stores that entry's value,
 * so GetValue and SetValue ignore the component they are given. SetValue checks the type, runs the
 * optional validator and links the value or the descriptor into the IGraphItem parent chain, so a
 * change marks the owner dirty. The nested converter lets a property grid show and edit each entry
 * by handing work to the converter of the entry's declared type, with a null choice added. Clone
 * yields a detached copy that the owning collection must attach with AttachParent.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using GrapeCity.ActiveReports.Chart;

namespace GrapeCity.ActiveReports.Chart.Internal
{
    internal sealed class CustomPropertyDescriptor : PropertyDescriptor, IGraphItem, ICloneable
    {
        /// <summary>
        /// Fixed at construction; CustomProperties.DefineProperty replaces the whole descriptor
        /// when an entry's type changes instead of altering this one.
        /// </summary>
        private readonly Type _propertyType;
        /// <summary>
        /// The entry's value itself; each CustomProperties instance owns its own descriptors, which
        /// is why CustomProperties.Clone clones every descriptor.
        /// </summary>
        private object _value;
        private ICustomPropertyValueValidator _validator;
        private IGraphItem _parent;
        /// <summary>
        /// When false, AttachParent is ignored and the descriptor keeps its current parent.
        /// </summary>
        private bool _isAttachable = true;

        /// <summary>
        /// DefaultValue(null) means only null counts as the default, and RefreshProperties.All asks
        /// a designer to requery all properties after an edit.
        /// </summary>
        public CustomPropertyDescriptor(string name, Type type, ICustomPropertyValueValidator validator)
            : base(name, new Attribute[] {
                new TypeConverterAttribute(typeof(PropertyDescriptorConverter)),
                new DefaultValueAttribute(null),
                new RefreshPropertiesAttribute(RefreshProperties.All)})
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

        /// <summary>
        /// Groups every custom entry under one category in a property grid.
        /// </summary>
        public override string Category
        {
            get { return "CustomProperties"; }
        }

        public override string Description
        {
            get
            {
                return string.Empty;
            }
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
        /// The component argument is not used, because the value lives in this descriptor.
        /// </summary>
        public override object GetValue(object component)
        {
            return _value;
        }

        public override void ResetValue(object component)
        {
            _value = null;
        }

        public override void SetValue(object component, object value)
        {
            // Null always passes; any other value must be assignable to the declared type, so an
            // int into an object-typed entry is accepted while a string into an int-typed entry
            // throws here before the validator or the store runs.
            if (value != null && _propertyType.IsAssignableFrom(value.GetType()) == false)
            {
                throw new InvalidCastException(string.Format(CultureInfo.CurrentCulture, "Cannot cast '{1}' to '{0}'.", _propertyType.ToString(), value.GetType().ToString()));
            }
            // The validator only sees non-null values, so null can always be stored.
            if (_validator != null)
            { if (value != null) _validator.Validate(value); }
            _value = value;
            var item = value as IGraphItem;
            // A graph-item value is attached with this descriptor as its parent; any other value
            // sets IsDirty, which forwards the change to the owner.
            if (item != null) item.AttachParent(this); else ((IGraphItem)this).IsDirty = true;
        }

        /// <summary>
        /// Always true, so every entry is written regardless of the DefaultValue attribute.
        /// </summary>
        public override bool ShouldSerializeValue(object component)
        {
            return true;
        }

        #region PropertyDescriptorConverter

        /// <summary>
        /// Reached through the TypeConverter attribute set in the constructor; most members read
        /// context.PropertyDescriptor to find the declared type, so they need a context.
        /// </summary>
        public sealed class PropertyDescriptorConverter : TypeConverter
        {
            /// <summary>
            /// Converts the specified value object to the specified type.
            /// </summary>
            /// <param name="context">An <see cref="ITypeDescriptorContext"/> that provides a format context, which can be used to extract additional information about the environment from which this converter is invoked.</param>
            /// <param name="culture">Currently used culture.</param>
            /// <param name="value">Value that should be converted.</param>
            /// <param name="destinationType">The <see cref="Type"/> to convert the value parameter to.</param>
            /// <returns>An <see cref="Object"/> that represents the converted value.</returns>
            public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
            {
                // Without a context the declared type is unknown, so the base converter handles
                // the value.
                if (null != context)
                {
                    if (destinationType == typeof(string))
                    {
                        // A null value, or a string equal to this resource text, is shown as that
                        // text instead of going to the declared type's converter.
                        var nullText = ResourceStringTable.GetResourceString(20618);
                        if (value == null || nullText == value as string)
                        {
                            return nullText;
                        }
                    }
                    // Otherwise the declared type's converter formats the value, so a double entry
                    // is formatted by the double converter.
                    return TypeDescriptor.GetConverter(context.PropertyDescriptor.PropertyType).ConvertTo(context, culture, value, destinationType);
                }
                return base.ConvertTo(context, culture, value, destinationType);

            }

            /// <summary>
            /// Converts from the specified type.
            /// </summary>
            /// <param name="context">An <see cref="ITypeDescriptorContext"/> that provides a format context, which can be used to extract additional information about the environment from which this converter is invoked.</param>
            /// <param name="sourceType">The <see cref="Type"/> to convert the value parameter to.</param>
            /// <returns>A <see cref="Boolean"/> value. <see langword="true"/> if this converter can perform the conversion; otherwise, <see langword="false"/>.</returns>
            public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
            {
                if (sourceType == typeof(string))
                {
                    return true;
                }
                return base.CanConvertFrom(context, sourceType);
            }

            /// <summary>
            /// Converts the specified value object to the specified type.
            /// </summary>
            /// <param name="context">An <see cref="ITypeDescriptorContext"/> that provides a format context, which can be used to extract additional information about the environment from which this converter is invoked.</param>
            /// <param name="culture">Currently used culture.</param>
            /// <param name="value">Value that should be converted.</param>
            /// <returns>An <see cref="Object"/> that represents the converted value.</returns>
            public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
            {
                // context is dereferenced without a check, so this path requires a context.
                var descr = context.PropertyDescriptor;

                // Only an exact type match is returned unchanged; a subtype still goes through the
                // declared type's converter.
                if (value != null && value.GetType() == descr.PropertyType)
                {
                    return value;
                }
                // The NullValue text picked in the grid clears the entry.
                if (value as string == CustomProperties.NullValue)
                {
                    return null;
                }
                return TypeDescriptor.GetConverter(descr.PropertyType).ConvertFrom(context, culture, value);

            }

            public override TypeConverter.StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
            {
                var descr = context.PropertyDescriptor;
                var tc = TypeDescriptor.GetConverter(descr.PropertyType);
                var coll = new System.Collections.ArrayList();
                // A null choice always comes first so an entry can be cleared from the list.
                coll.Add(null);
                // For a bool entry this gives null, true, false from the boolean converter.
                if (tc.GetStandardValuesSupported(context))
                {
                    coll.AddRange(tc.GetStandardValues(context));

                }
                else
                {
                    var prop = (CustomPropertyDescriptor)descr;
                    if (prop.Validator != null)
                    {
                        // With a validator, one sample valid value is offered, converted to the
                        // declared type with the invariant culture; a failed conversion throws out
                        // of this method.
                        coll.Add(Convert.ChangeType(prop.Validator.GetAnyValidValue(), descr.PropertyType, System.Globalization.CultureInfo.InvariantCulture));
                    }
                    else
                    {
                        // For any type other than these four a default instance is offered, which
                        // needs a value type or a public parameterless constructor or Activator
                        // throws.
                        if (!descr.PropertyType.Equals(typeof(string)) &&
                                !descr.PropertyType.Equals(typeof(int)) &&
                                !descr.PropertyType.Equals(typeof(float)) &&
                                !descr.PropertyType.Equals(typeof(double)))
                            coll.Add(Activator.CreateInstance(descr.PropertyType));
                    }
                }
                return new TypeConverter.StandardValuesCollection(coll.ToArray());
            }

            public override bool GetStandardValuesExclusive(ITypeDescriptorContext context)
            {
                // Not exclusive, so the user may type a value that is not in the list.
                return false;
            }

            public override bool GetStandardValuesSupported(ITypeDescriptorContext context)
            {
                return true;
            }

            /// <summary>
            /// Expanding a non-null value is delegated to the declared type's converter.
            /// </summary>
            public override PropertyDescriptorCollection GetProperties(ITypeDescriptorContext context, object value, Attribute[] attributes)
            {
                if (value == null)
                    return null;
                return TypeDescriptor.GetConverter(context.PropertyDescriptor.PropertyType).GetProperties(context, value, attributes);
            }

            public override bool GetPropertiesSupported(ITypeDescriptorContext context)
            {
                return TypeDescriptor.GetConverter(context.PropertyDescriptor.PropertyType).GetPropertiesSupported(context);
            }

        }

        #endregion

        #region IGraphItem Members

        public bool IsDirty
        {
            get
            {
                // A descriptor with no parent never reports dirty; otherwise it reports its
                // parent's state.
                return (_parent != null && _parent.IsDirty);
            }
            set
            {
                // Only true is forwarded; setting false never clears the parent's flag.
                if (value == true && _parent != null)
                    _parent.IsDirty = true;
            }
        }

        public bool IsAttachable
        {
            get { return _isAttachable; }
            set { _isAttachable = value; }
        }

        public void AttachParent(IGraphItem parent)
        {
            if (!_isAttachable)
                return;
            _parent = parent;
            // Attaching counts as a change and marks the new parent dirty.
            IsDirty = true;
        }

        public IGraphItem Parent
        {
            get { return _parent; }
        }

        #endregion

        #region ICloneable Members

        public object Clone()
        {
            // MemberwiseClone shares the validator and, until replaced below, the value; the
            // parent is cleared so the copy stays detached until its new owner attaches it.
            var retVal = (CustomPropertyDescriptor)MemberwiseClone();
            retVal._parent = null;
            object valueClone = null;
            var value = _value as ICloneable;
            // ICloneable values are copied through their own Clone; other values are shared
            // between both descriptors.
            if (value != null)
                valueClone = value.Clone();
            else
                valueClone = _value;
            // SetValue reruns the type check and validator and attaches a graph-item copy to the
            // new descriptor; with no parent yet, marking dirty has no effect here.
            retVal.SetValue(null, valueClone);
            return retVal;
        }

        #endregion
    }
}
