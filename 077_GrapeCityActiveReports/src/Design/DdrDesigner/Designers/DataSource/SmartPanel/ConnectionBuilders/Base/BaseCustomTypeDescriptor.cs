/*
 * Presents a connection builder's advanced settings to a property grid through
 * ICustomTypeDescriptor. Metadata queries go to TypeDescriptor on this instance. The property list
 * instead comes from GetAdvancedProperties, which subclasses override. On the first GetProperties
 * call, each AdvancedPropertyInfo is wrapped in a nested descriptor that stores its own value.
 * Each descriptor is wired to the abstract AdvancedConnectionPropertyValueChanged, so every edit
 * in the grid reaches the subclass.
 */
using System;
using System.ComponentModel;
using System.Data.Common;
using System.Data.SqlClient;
using System.Reflection;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DataSource.SmartPanel.ConnectionBuilders.Base
{
	internal abstract class BaseCustomTypeDescriptor : ICustomTypeDescriptor
	{
		/// <summary>
		/// Null until the first GetProperties call; after that the same collection is returned each
		/// time.
		/// </summary>
		private PropertyDescriptorCollection _properties;

		protected abstract void AdvancedConnectionPropertyValueChanged(object sender, EventArgs e);

		public AttributeCollection GetAttributes()
		{
			return TypeDescriptor.GetAttributes(this, true);
		}

		public string GetClassName()
		{
			return TypeDescriptor.GetClassName(this, true);
		}

		public string GetComponentName()
		{
			return TypeDescriptor.GetComponentName(this, true);
		}

		public TypeConverter GetConverter()
		{
			return TypeDescriptor.GetConverter(this, true);
		}

		public EventDescriptor GetDefaultEvent()
		{
			return TypeDescriptor.GetDefaultEvent(this, true);
		}

		public PropertyDescriptor GetDefaultProperty()
		{
			var coll = GetProperties();
			// The first advanced property is the default, or null when there are none.
			return (coll.Count > 0) ? coll[0] : null;
		}

		public object GetEditor(Type editorBaseType)
		{
			return TypeDescriptor.GetEditor(this, editorBaseType, true);
		}

		public EventDescriptorCollection GetEvents()
		{
			return TypeDescriptor.GetEvents(this, true);
		}

		public EventDescriptorCollection GetEvents(Attribute[] attributes)
		{
			return TypeDescriptor.GetEvents(this, attributes, true);
		}

		public PropertyDescriptorCollection GetProperties()
		{
			if (_properties == null)
				LoadAdvancedProperties();

			return _properties;
		}

		public PropertyDescriptorCollection GetProperties(Attribute[] attributes)
		{
			// The attribute filter is ignored; the whole cached collection is returned.
			return GetProperties();
		}

		public object GetPropertyOwner(PropertyDescriptor pd)
		{
			return this;
		}

		public virtual AdvancedPropertyInfo[] GetAdvancedProperties()
		{
			return new AdvancedPropertyInfo[] { };
		}

		/// <summary>
		/// Replaces any earlier collection. The descriptors then hold fresh copies of the initial
		/// values, and the old descriptors keep their subscriptions.
		/// </summary>
		protected void LoadAdvancedProperties()
		{
			_properties = new PropertyDescriptorCollection(new PropertyDescriptor[] { });

			var props = GetAdvancedProperties();
			for (var i = 0; i < props.Length; i++)
			{
				var property = new AdvancedConnectionPropertyDescriptor(props[i].Name, props[i].Value, props[i].Description, props[i].Type);
				property.AddValueChanged(this, AdvancedConnectionPropertyValueChanged);
				_properties.Add(property);
			}
		}

		/// <summary>
		/// Stores the value inside the descriptor rather than in the component. The component
		/// argument of GetValue and SetValue is ignored.
		/// </summary>
		private class AdvancedConnectionPropertyDescriptor : PropertyDescriptor
		{
			private object _value;
			private readonly object _defaultValue;
			private readonly Type _type;
			private readonly string _description;

			public AdvancedConnectionPropertyDescriptor(string name, object value, string description, Type type) : base(name, new Attribute[] { })
			{
				_value = value;
				_defaultValue = value;
				_type = type;
				_description = description;
			}

			public override Type ComponentType => typeof(IConnectionBuilder);

			public override bool IsReadOnly => false;

			public override Type PropertyType => _type;

			public override bool CanResetValue(object component)
			{
				// Resetting is possible only when the current value differs from the initial
				// value. When both are null, nothing is reset.
				return _defaultValue != null ? !_defaultValue.Equals(_value) : _value != null;
			}

			public override object GetValue(object component)
			{
				return _value;
			}

			public override void SetValue(object component, object value)
			{
				// This compares object references, so an equal value in a different instance still
				// counts as a change and raises ValueChanged.
				if (value == _value)
					return;

				_value = value;
				OnValueChanged(this, EventArgs.Empty);
			}

			public override string Description => _description;

			/// <summary>
			/// Restores the initial value without raising ValueChanged.
			/// </summary>
			public override void ResetValue(object component)
			{
				if (_defaultValue != _value)
					_value = _defaultValue;
			}

			public override bool ShouldSerializeValue(object component)
			{
				return _defaultValue != null ? !_defaultValue.Equals(_value) : _value != null;
			}

			public override string Category => Resources.DataSourceSmartPanel.AdvancedSettings;

			protected override void OnValueChanged(object component, EventArgs e)
			{
				ValueChanged?.Invoke(component, e);
			}

			public override void AddValueChanged(object component, EventHandler handler)
			{
				ValueChanged += handler;
			}

			public override void RemoveValueChanged(object component, EventHandler handler)
			{
				ValueChanged -= handler;
			}

			private event EventHandler ValueChanged;
		}
	}
}
