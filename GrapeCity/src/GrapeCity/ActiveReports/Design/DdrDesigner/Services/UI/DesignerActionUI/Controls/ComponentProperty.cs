using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing.Design;
using System.Linq;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.Infrastructure;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools.ComponentUpdate;
using GrapeCity.ActiveReports.Design.Win.Internal;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls
{
	/// <summary>
	/// Represents a wrapper for the <see cref="PropertyDescriptorEx"/> of the componen property. The class provides an ability to update component properties.
	/// </summary>
	internal sealed class ComponentProperty
	{
		private readonly PropertyDescriptorEx _property;
		private readonly UITypeEditor _editor;
		private object _component;
		private ArrayList _additionalComponentsToNotify;
		private readonly ComponentProperty _parentProperty;

		private ComponentProperty(PropertyDescriptor property, object component, Type editorType, ComponentProperty parentProperty)
		{
			_property = null;
			_component = component;

			// An explicit editor type wins only if it derives from UITypeEditor; otherwise the
			// descriptor's editor is used.
			if (editorType != null && editorType.IsSubclassOf(typeof(UITypeEditor)))
				_editor = (UITypeEditor)System.Activator.CreateInstance(editorType);
			else
				_editor = property.GetEditor(typeof(UITypeEditor)) as UITypeEditor;

			_additionalComponentsToNotify = null;

			// Registry attributes come before the descriptor's own, so FirstOrDefault prefers a
			// registry EditorAttribute or ForceConvertAttribute.
			var lookupAttributes = PropertyAttributeRegistry.CreateAttributes(component.GetType(), property.Name).Concat(property.Attributes.Cast<Attribute>()).ToArray();

			var editorAttribute = lookupAttributes.OfType<EditorAttribute>().FirstOrDefault();
			if (_editor == null && editorAttribute != null)
			{
				_editor = (UITypeEditor)System.Activator.CreateInstance(Type.GetType(editorAttribute.EditorTypeName));
			}

			var convertAttribute = lookupAttributes.OfType<ForceConvertAttribute>().FirstOrDefault();
			if (convertAttribute != null)
			{
				ForceConvert = convertAttribute.ForceConvert;
			}

			_property = new PropertyDescriptorEx(property, lookupAttributes);
			_parentProperty = parentProperty;
		}

		public static ComponentProperty Create(object component, string propertyName, Type editorType, ComponentProperty parentProperty)
		{
			if (component == null)
				throw new ArgumentNullException(nameof(component));
			if (string.IsNullOrEmpty(propertyName))
				throw new ArgumentNullException(nameof(propertyName));

			var properties = TypeDescriptor.GetProperties(component);

			// Instance properties are tried first; the type's static descriptor set is the
			// fallback.
			var propDesc = properties[propertyName];
			if (propDesc == null)
			{
				properties = TypeDescriptor.GetProperties(component.GetType());
				propDesc = properties[propertyName];
				if (propDesc == null)
					throw new ArgumentException("Property '" + propertyName + "' does not exist.");
			}

			return new ComponentProperty(propDesc, component, editorType, parentProperty);
		}

		public static ComponentProperty Create(object component, string propertyName, Type editorType)
		{
			return Create(component, propertyName, editorType, null);
		}
		public static ComponentProperty Create(object component, string propertyName)
		{
			return Create(component, propertyName, null, null);
		}

		/// <summary>
		/// For a property descriptor already in hand (a compound value's sub-property), edited on the given component.
		/// </summary>
		public static ComponentProperty Create(PropertyDescriptor property, object component)
		{
			return new ComponentProperty(property, component, null, null);
		}

		/// <summary>
		/// Gets the property descriptor.
		/// </summary>
		[Obsolete("Use SetValue or GetValue instead of accessing the property descriptor directly. Alternatively, encapsulate the required property of the PropertyDescriptor on this class.")]
		public PropertyDescriptorEx Property => _property;

		/// <summary>
		/// Gets the type of the property.
		/// </summary>
		public Type PropertyType => _property.PropertyType;

		/// <summary>
		/// Gets the component that the property belongs to.
		/// </summary>
		public object Component => _component;

		/// <summary>
		/// Gets the type converter of the property.
		/// </summary>
		public TypeConverter TypeConverter => _property.Converter;

		/// <summary>
		/// Type editor which edit this property
		/// </summary>
		public UITypeEditor UITypeEditor => _editor;

		/// <summary>
		/// true if property display value should always be reconverted, false if it is possible to perform additional display optimization methods
		/// </summary>
		public bool ForceConvert { get; private set; }

		/// <summary>
		/// Sets a new value on the currently managed component property.
		/// </summary>
		/// <param name="value">New value for the property.</param>
		public void SetValue(object value)
		{
			// Updaters for linked components are created before the change and committed after it.
			var updates = BeginComponentUpdateNotifications();

			// A read-only sub-property cannot be set directly, so the parent value is rebuilt
			// through its converter with this one property replaced.
			if (_property.IsReadOnly && _parentProperty != null && _parentProperty.TypeConverter.GetCreateInstanceSupported())
			{
				// The component is refreshed to the parent's current value so the other properties
				// are read from live data.
				_component = _parentProperty.GetValue();

				var parentProperties = _parentProperty.PropertyType.GetProperties();
				var propValues = new Hashtable();
				foreach (var parentProperty in parentProperties)
					propValues[parentProperty.Name] = parentProperty.GetValue(Component, null);
				propValues[_property.Name] = value;
				var newValue = _parentProperty.TypeConverter.CreateInstance(propValues);

				// Setting the parent recurses, so nested read-only values are rebuilt upward until
				// a writable level is reached.
				_parentProperty.SetValue(newValue);
			}
			else
			{
				_property.SetValue(Component, value);
			}

			foreach (var el in updates) el.Commit();
		}

		/// <summary>
		/// Gets the currently managed property.
		/// </summary>
		public object GetValue()
		{
			if (_property == null)
				return null;

			return _property.GetValue(Component);
		}

		/// <summary>
		/// Adds a notification on changes for a specified component.
		/// </summary>
		/// <param name="component">Component of notification changes.</param>
		/// <param name="property">Property of a <paramref name="component"/> for notification changes.</param>
		public void AddComponentUpdateNotification(IComponent component, PropertyDescriptor property)
		{
			// The linked property is wrapped so its updater can be made later; the component must
			// be an IComponent or SetValue throws.
			var cp = new ComponentProperty(property, component, null, null);
			if (_additionalComponentsToNotify == null)
			{
				_additionalComponentsToNotify = new ArrayList();
			}

			_additionalComponentsToNotify.Add(cp);
		}

		private IEnumerable<ComponentUpdate> BeginComponentUpdateNotifications()
		{
			if (_additionalComponentsToNotify == null)
			{
				return new ComponentUpdate[0];
			}

			var count = _additionalComponentsToNotify.Count;
			var updates = new ComponentUpdate[count];
			for (var i = 0; i < count; i++)
			{
				var cp = (ComponentProperty)_additionalComponentsToNotify[i];
				updates[i] = cp.CreateComponentUpdater();
			}
			return updates;
		}

		private ComponentUpdate CreateComponentUpdater()
		{
			var component = Component as IComponent;
			if (component == null)
			{
				throw new InvalidOperationException("ComponentUpdate can only be used with IComponent objects.");
			}

			return new ComponentUpdate(component, _property);
		}
	}
}
