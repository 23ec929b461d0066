using System;
using System.ComponentModel;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DataSource.SmartPanel.ConnectionBuilders.Base
{
    /// <summary>
    /// Base connection builder you should inherit with your custom builder.
    /// </summary>
    internal abstract class BaseCustomTypeDescriptor : ICustomTypeDescriptor
    {
        /// <summary>
        /// Built on the first GetProperties call and then reused for the life of the object.
        /// </summary>
        private PropertyDescriptorCollection _properties;

        /// <summary>
        /// Handles property value changing.
        /// </summary>
        /// <param name="sender">Property descriptor.</param>
        /// <param name="e">Event arguments.</param>
        protected abstract void AdvancedConnectionPropertyValueChanged(object sender, EventArgs e);

        #region ICustomTypeDescriptor Members

        /// <summary>
        /// Returns a collection of attributes.
        /// </summary>
        /// <returns>The collection of attributes.</returns>
        public AttributeCollection GetAttributes() => TypeDescriptor.GetAttributes(this, true);

        /// <summary>
        /// Returns name of class.
        /// </summary>
        /// <returns>The class name.</returns>
        public string GetClassName() => TypeDescriptor.GetClassName(this, true);

        /// <summary>
        /// Returns name of component.
        /// </summary>
        /// <returns>The component name.</returns>
        public string GetComponentName() => TypeDescriptor.GetComponentName(this, true);

        /// <summary>
        /// Returns converter of type.
        /// </summary>
        /// <returns>The converter.</returns>
        public TypeConverter GetConverter() => TypeDescriptor.GetConverter(this, true);

        /// <summary>
        /// Gets a default events.
        /// </summary>
        /// <returns>The default event.</returns>
        public EventDescriptor GetDefaultEvent() => TypeDescriptor.GetDefaultEvent(this, true);

        /// <summary>
        /// Gets a default property.
        /// </summary>
        /// <returns>The default property.</returns>
        public PropertyDescriptor GetDefaultProperty()
        {
            // The first advanced property serves as the default one. With no advanced properties
            // the result is null.
            var properties = GetProperties();
            if (properties.Count > 0)
                return properties[0];
            return null;
        }

        /// <summary>
        /// Gets editor of type.
        /// </summary>
        /// <param name="editorBaseType">Editor base type.</param>
        /// <returns>The editor.</returns>
        public object GetEditor(Type editorBaseType) => TypeDescriptor.GetEditor(this, editorBaseType, true);

        /// <summary>
        /// Returns a collection of events for a type.
        /// </summary>
        /// <returns>The events.</returns>
        public EventDescriptorCollection GetEvents() => TypeDescriptor.GetEvents(this, true);

        /// <summary>
        /// Returns a collection of events for a type.
        /// </summary>
        /// <param name="attributes">Attributes array.</param>
        /// <returns>The events.</returns>
        public EventDescriptorCollection GetEvents(Attribute[] attributes) => TypeDescriptor.GetEvents(this, attributes, true);

        /// <summary>
        /// Returns a collection of properties.
        /// </summary>
        /// <returns>The properties.</returns>
        public PropertyDescriptorCollection GetProperties()
        {
            // Lazy load, so GetAdvancedProperties runs only once per instance.
            if (_properties == null)
            {
                LoadAdvancedProperties();
            }
            return _properties;
        }

        /// <summary>
        /// Returns a collection of properties for a type.
        /// </summary>
        /// <param name="attributes">Attributes array.</param>
        /// <returns>The properties.</returns>
        public PropertyDescriptorCollection GetProperties(Attribute[] attributes)
        {
            // The attribute filter is ignored, so the grid always gets the full advanced
            // collection.
            return GetProperties();
        }

        /// <summary>
        /// Returns object that owns property.
        /// </summary>
        /// <param name="pd">Property.</param>
        /// <returns>The owner.</returns>
        public object GetPropertyOwner(PropertyDescriptor pd) => this;

        #endregion

        #region Private/protected methods

        /// <summary>
        /// Returns a collection of advanced properties.
        /// </summary>
        /// <returns>The advanced properties.</returns>
        public virtual AdvancedPropertyInfo[] GetAdvancedProperties()
        {
            // Override this to expose settings. The default empty array gives an empty grid and a
            // null default property.
            return new AdvancedPropertyInfo[0];
        }

        /// <summary>
        /// Loads additional properties for datasource.
        /// </summary>
        protected void LoadAdvancedProperties()
        {
            _properties = new PropertyDescriptorCollection(new PropertyDescriptor[0]);
            // Each entry becomes its own descriptor, in array order, which is also the order in
            // the collection.
            AdvancedPropertyInfo[] advancedProperties = GetAdvancedProperties();
            for (int i = 0; i < advancedProperties.Length; i++)
            {
                var info = new AdvancedConnectionPropertyDescriptor(
                    advancedProperties[i].Name,
                    advancedProperties[i].Value,
                    advancedProperties[i].Description,
                    advancedProperties[i].Type);
                // Every descriptor reports edits back to this object through the abstract handler.
                info.AddValueChanged(this, AdvancedConnectionPropertyValueChanged);
                _properties.Add(info);
            }
        }

        #endregion

        #region Nested type: AdvancedConnectionPropertyDescriptor

        /// <summary>
        /// Encapsulates information related to a datasource property
        /// </summary>
        private class AdvancedConnectionPropertyDescriptor : PropertyDescriptor
        {
            /// <summary>
            /// Creates new instance of AdvancedConnectionPropertyDescriptor
            /// </summary>
            public AdvancedConnectionPropertyDescriptor(string name, object value, string description, Type type)
                : base(name, new Attribute[]
                {
                })
            {
                // The initial value also becomes the default, so a reset returns to the value
                // given in AdvancedPropertyInfo.
                _value = value;
                _defaultValue = value;
                _type = type;
                _description = description;
            }

            #region PropertyDescriptor Members

            /// <summary>
            /// Gets type of property component.
            /// </summary>
            public override Type ComponentType => typeof(IConnectionBuilder);

            /// <summary>
            /// Gets indication that property is read only
            /// </summary>
            public override bool IsReadOnly => false;

            /// <summary>
            /// Gets type of property
            /// </summary>
            public override Type PropertyType => _type;

            /// <summary>
            /// Определяет, зафиксировал ли значение компонент с помощью метода ResetValue(Object).
            /// Determines whether the value was fixed by component using ResetValue(Object) method.
            /// </summary>
            /// <param name="component">Компонент, для которого нужно проверить, возможен ли обратный переход. Component that could be checked for rollback.</param>
            /// <returns>Возвращает значение true, если значение компонента можно сбросить; в противном случае — false. ReturnsTrue if component value can be fixed. Otherwise — false.</returns>
            public override bool CanResetValue(object component)
            {
                // With a null default, the property is resettable as soon as it holds any value.
                // Otherwise Equals is used, so boxed values such as 5 and 5 count as equal and are
                // not resettable.
                if (_defaultValue == null)
                    return _value != null;
                return !_defaultValue.Equals(_value);
            }

            /// <summary>
            /// Gets the value of the property.
            /// </summary>
            /// <param name="component">The component</param>
            /// <returns>The value.</returns>
            public override object GetValue(object component)
            {
                // The value lives in the descriptor, not in the component; the component argument
                // is not read.
                return _value;
            }

            /// <summary>
            /// Устанавливает значение компонента, атрибуты которого описаны текущим объектом PropertyDescriptor.
            /// Sets component value which attributes are described by PropertyDescriptor.
            /// </summary>
            /// <param name="component">Компонент, значение свойства которого требуется задать. Component which property value should be set.</param>
            /// <param name="value">Новое значение свойства. New property value.</param>
            public override void SetValue(object component, object value)
            {
                // != on object compares references here, so ValueChanged is raised whenever a
                // different instance is assigned.
                if (value != _value)
                {
                    _value = value;
                    OnValueChanged(this, EventArgs.Empty);
                }
            }

            /// <summary>
            /// Gets description property.
            /// </summary>
            public override string Description => _description;

            /// <summary>
            /// Восстанавливает свойство по умолчанию, тип！ которого описан текущим объектом PropertyDescriptor, в исходное значение для указанного компонента.
            /// Restores property type by default described by current PropertyDescriptor object into source value for specified component.
            /// </summary>
            /// <param name="component">Компонент, свойство которого следует задать по умолчанию. Component which property should be set by default.</param>
            public override void ResetValue(object component)
            {
                // A reset restores the default directly and raises ValueChanged.
                if (_defaultValue != _value)
                {
                    _value = _defaultValue;
                    OnValueChanged(this, EventArgs.Empty);
                }
            }

            /// <summary>
            /// Определяет, зафиксировал ли значение компонент с помощью метода ResetValue(Object).
            /// Determines whether the value was fixed by component using ResetValue(Object) method.
            /// </summary>
            /// <param name="component">Компонент, для которого нужно проверить, возможен ли обратный переход. Component that could be checked for rollback.</param>
            /// <returns>Возвращает значение true, если значение компонента можно сбросить; в противном случае — false. ReturnsTrue if component value can be fixed. Otherwise — false.</returns>
            public override bool ShouldSerializeValue(object component)
            {
                // This follows the same rule as CanResetValue, so only values that differ from the
                // default are serialized.
                if (_defaultValue == null)
                    return _value != null;
                return !_defaultValue.Equals(_value);
            }

            /// <summary>
            /// Gets property category.
            /// </summary>
            public override String Category => Resources.SmartPanels.DataSource.AdvancedSettings;

            /// <summary>
            /// Вызывает обработчик события ValueChanged для компонента.
            /// Raise ValueChanged event for the component.
            /// </summary>
            /// <param name="component">Компонент, для которого вызывается обработчик события ValueChanged. Component for which ValueChanged event is raised.</param>
            /// <param name="e">Аргументы события. Event arguments.</param>
            protected override void OnValueChanged(object component, EventArgs e)
            {
                // When no handler is registered, the event is simply not raised.
                _valueChangedHandler?.Invoke(component, e);
            }

            /// <summary>
            /// Регистрация обработчика события ValueChanged.
            /// Registers ValueChanged event handler.
            /// </summary>
            /// <param name="component">Компонент, свойство которого описано текущим объектом PropertyDescriptor. Component which attribute of is described by PropertyDescriptor.</param>
            /// <param name="handler">Вызываемый метод. Called method.</param>
            public override void AddValueChanged(object component, EventHandler handler)
            {
                // Handlers are stored on the descriptor whatever component is passed in.
                ValueChanged += handler;
            }

            /// <summary>
            /// Отмена регистрации обработчика события ValueChanged.
            /// Unregisters ValueChanged event handler.
            /// </summary>
            /// <param name="component">Компонент, свойство которого описано текущим объектом PropertyDescriptor. Component which attribute of is described by PropertyDescriptor.</param>
            /// <param name="handler">Вызываемый метод. Called method.</param>
            public override void RemoveValueChanged(object component, EventHandler handler)
            {
                ValueChanged -= handler;
            }

            #endregion

            #region Fields

            private object _value;
            private object _defaultValue;
            private Type _type;
            private string _description;
            private event EventHandler _valueChangedHandler;

            /// <summary>
            /// Событие, которое возникает при изменении свойства.
            /// Encapsulates property change events.
            /// </summary>
            private event EventHandler ValueChanged
            {
                add => _valueChangedHandler += value;
                remove => _valueChangedHandler -= value;
            }

            #endregion
        }

        #endregion
    }

    /// <summary>
    /// Structure contains information about custom specific extended properties of connection string builder
    /// </summary>
    internal struct AdvancedPropertyInfo
    {
        private readonly string _name;
        private readonly object _value;
        private readonly string _description;
        private readonly Type _type;

        /// <summary>
        /// This struct is an immutable carrier. Its default instance has a null name and type.
        /// </summary>
        internal AdvancedPropertyInfo(string name, object value, string description, Type type)
        {
            _name = name;
            _value = value;
            _description = description;
            _type = type;
        }

        /// <summary>
        /// Gets name of extended type.
        /// </summary>
        internal string Name => _name;

        /// <summary>
        /// Gets value of extended type.
        /// </summary>
        internal object Value => _value;

        /// <summary>
        /// Gets description of extended type.
        /// </summary>
        internal string Description => _description;

        /// <summary>
        /// Gets type of extended type.
        /// </summary>
        internal Type Type => _type;
    }
}
