/*
 * Wraps an existing PropertyDescriptor and changes how a designer property grid sees it: its own
 * display name, attributes merged from PropertyAttributeRegistry and the wrapped descriptor, an
 * optional read-only override, and switchable visibility. Reads and writes go to the wrapped
 * descriptor; when a DefaultValueAttribute is present it drives reset and serialization. Writes
 * can run inside a designer transaction and rethrow errors with a localized message. The
 * converter, editor and default value are resolved on first use and cached.
 */
namespace GrapeCity.ActiveReports.Design.DdrDesigner.Tools
{
	using System;
	using System.ComponentModel;
	using System.ComponentModel.Design;
	using System.Drawing.Design;
	using System.Linq;
	using GrapeCity.ActiveReports.Core.Rendering.Tools;
	using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
	using GrapeCity.ActiveReports.Design.Win.Internal;

	internal class ShadowProperty : PropertyDescriptor
	{
		private AttributeCollection _attributes;

		private readonly string _displayName;

		private bool? _hasDefaultValue;

		/// <summary>
		/// Filled from the DefaultValueAttribute on the first read of DefaultValue.
		/// </summary>
		private object _defaultValue;

		/// <summary>
		/// Null means the wrapped descriptor's read-only state is used.
		/// </summary>
		private bool? _customReadonly;

		private DefaultValueAttribute _defaultValueAttribute;

		private readonly bool _useTransaction;

		private TypeConverter _customConverter;

		private UITypeEditor _uiTypeEditor;

		public PropertyDescriptor Descriptor { get; private set; }

		/// <summary>
		/// Names the property after the wrapped descriptor; transactions stay off unless requested.
		/// </summary>
		public ShadowProperty(PropertyDescriptor descriptor, string displayName, bool useTransaction = false)
			: this(descriptor, descriptor.Name, displayName, InitializeAttributes(descriptor), useTransaction)
		{
		}

		protected ShadowProperty(PropertyDescriptor descriptor, string name, string displayName)
			: this(descriptor, name, displayName, InitializeAttributes(descriptor), false)
		{
		}

		internal ShadowProperty(PropertyDescriptor descriptor, string name, string displayName, Attribute[] attributes, bool useTransaction = false)
			: base(name, attributes)
		{
			Descriptor = descriptor;
			_displayName = displayName;
			_attributes = new AttributeCollection(attributes);
			_useTransaction = useTransaction;
		}

		private static Attribute[] InitializeAttributes(PropertyDescriptor descriptor)
		{
			string name = descriptor.Name;
			// The registry's attributes come first, followed by the wrapped descriptor's own.
			return PropertyAttributeRegistry.CreateAttributes(descriptor.ComponentType, name).Concat(descriptor.Attributes.Cast<Attribute>()).ToArray();
		}

		public override TypeConverter Converter
		{
			get
			{
				AttributeCollection attributes = Attributes;
				if (_customConverter == null)
				{
					// AttributeCollection returns the default TypeConverterAttribute when none is
					// present, and its type name is empty, so this case falls through to the
					// property type's converter.
					TypeConverterAttribute typeConverterAttribute = (TypeConverterAttribute)attributes[typeof(TypeConverterAttribute)];
					if (!string.IsNullOrEmpty(typeConverterAttribute.ConverterTypeName))
					{
						// Type.GetType returns null for a name it cannot resolve, which also leads
						// to the fallback.
						Type type = Type.GetType(typeConverterAttribute.ConverterTypeName);
						if (type != null && typeof(TypeConverter).IsAssignableFrom(type))
						{
							_customConverter = (TypeConverter)CreateInstance(type);
						}
					}
					if (_customConverter == null)
					{
						_customConverter = TypeDescriptor.GetConverter(PropertyType);
					}
				}
				return _customConverter;
			}
		}

		public override object GetEditor(Type editorBaseType)
		{
			// Only a UITypeEditor is cached; editors of any other base type are built anew on each
			// call.
			if (editorBaseType == typeof(UITypeEditor) && _uiTypeEditor != null)
			{
				return _uiTypeEditor;
			}
			object obj = null;
			AttributeCollection attributes = Attributes;
			for (int i = 0; i < attributes.Count; i++)
			{
				if (attributes[i] is EditorAttribute editorAttribute)
				{
					Type type = Type.GetType(editorAttribute.EditorBaseTypeName);
					if (editorBaseType == type)
					{
						Type type2 = Type.GetType(editorAttribute.EditorTypeName);
						if (type2 != null)
						{
							obj = CreateInstance(type2);
							// The cache is set only while it is empty, so the first UITypeEditor
							// created is the one reused.
							if (_uiTypeEditor != null)
							{
								break;
							}
							_uiTypeEditor = obj as UITypeEditor;
							break;
						}
					}
				}
			}
			return obj ?? base.GetEditor(editorBaseType);
		}

		public void SetReadonly(bool? value)
		{
			_customReadonly = value;
		}

		public void SetVisibility(bool visible)
		{
			_attributes = SetVisibility(_attributes, visible);
		}

		private static AttributeCollection SetVisibility(AttributeCollection attributes, bool visible)
		{
			// Removes any BrowsableAttribute and appends one carrying the new flag, so exactly one
			// remains.
			return new AttributeCollection(attributes.Cast<Attribute>().Where((Attribute a) => !(a is BrowsableAttribute)).Concat(new BrowsableAttribute[1]
			{
				new BrowsableAttribute(visible)
			}).ToArray());
		}

		public override bool Equals(object obj)
		{
			if (!(obj is ShadowProperty shadowProperty))
			{
				return false;
			}
			if (_displayName != shadowProperty._displayName)
			{
				return false;
			}
			bool? customReadonly = _customReadonly;
			bool? customReadonly2 = shadowProperty._customReadonly;
			// A null override and a false override count as different here, even though both can
			// give the same IsReadOnly.
			if (customReadonly.GetValueOrDefault() != customReadonly2.GetValueOrDefault() || customReadonly.HasValue != customReadonly2.HasValue)
			{
				return false;
			}
			return base.Equals(obj);
		}

		public override AttributeCollection Attributes
		{
			get
			{
				// The condition is evaluated on every read, so visibility can change without
				// rebuilding the descriptor.
				if (_attributes[typeof(ConditionalBrowsableAttribitue)] is ConditionalBrowsableAttribitue conditionalBrowsableAttribitue)
				{
					return SetVisibility(_attributes, conditionalBrowsableAttribitue.Condition());
				}
				return _attributes;
			}
		}

		public override string DisplayName => _displayName;

		public override bool IsReadOnly => _customReadonly ?? Descriptor.IsReadOnly;

		public override bool CanResetValue(object component)
		{
			if (HasDefaultValue)
			{
				// With a default, reset is offered only when the current value differs; for
				// example, a default of 0 and a value of 0 leave nothing to reset.
				return !object.Equals(DefaultValue, GetValue(component));
			}
			return Descriptor.CanResetValue(component);
		}

		public override void SetValue(object component, object value)
		{
			// Null always passes this check; a value of the wrong type is dropped without an
			// error.
			if (value != null && !Descriptor.PropertyType.IsInstanceOfType(value))
			{
				return;
			}
			// A transaction is created only when requested and when the component is sited in a
			// designer host.
			DesignerTransaction designerTransaction = (_useTransaction ? CreateTransaction(component as IComponent) : null);
			try
			{
				Descriptor.SetValue(component, value);
			}
			catch (Exception ex)
			{
				designerTransaction?.Cancel();
				string localizedErrorMessage = GetLocalizedErrorMessage(component, ex);
				// The original exception is rethrown when the provider returns the same text, null
				// or an empty string; otherwise it is wrapped under the localized text.
				if (localizedErrorMessage == ex.Message)
				{
					throw;
				}
				if (!string.IsNullOrEmpty(localizedErrorMessage))
				{
					throw new Exception(localizedErrorMessage, ex);
				}
				throw;
			}
			// Commit runs only on success. When the setter throws, the transaction is cancelled.
			designerTransaction?.Commit();
		}

		private string GetLocalizedErrorMessage(object component, Exception exception)
		{
			IComponent component2 = component as IComponent;
			if (component2 != null && component2.Site != null)
			{
				// Requires the site to supply a designer host, which must in turn supply an
				// IErrorMessageProvider.
				return ((component2.Site.GetService(typeof(IDesignerHost)) as IDesignerHost).GetService(typeof(IErrorMessageProvider)) as IErrorMessageProvider).GetErrorMessage(exception);
			}
			return null;
		}

		public override object GetValue(object component)
		{
			return Descriptor.GetValue(component);
		}

		public override Type ComponentType => Descriptor.ComponentType;

		public override Type PropertyType => Descriptor.PropertyType;

		public override bool ShouldSerializeValue(object component)
		{
			if (HasDefaultValue)
			{
				// Uses the same comparison as CanResetValue, so a value equal to the default is
				// not serialized.
				return !object.Equals(GetValue(component), DefaultValue);
			}
			return Descriptor.ShouldSerializeValue(component);
		}

		private bool HasDefaultValue
		{
			get
			{
				if (_hasDefaultValue.HasValue)
				{
					return _hasDefaultValue.Value;
				}
				// The lookup runs once; later attribute changes, such as visibility, do not affect
				// the cached answer.
				_defaultValueAttribute = Attributes[typeof(DefaultValueAttribute)] as DefaultValueAttribute;
				_hasDefaultValue = _defaultValueAttribute != null;
				return _hasDefaultValue.Value;
			}
		}

		private object DefaultValue
		{
			get
			{
				if (!HasDefaultValue)
				{
					return null;
				}
				if (_defaultValue != null)
				{
					return _defaultValue;
				}
				if (_defaultValueAttribute != null)
				{
					// A null default is not cached, so it is read from the attribute again on
					// every call.
					_defaultValue = _defaultValueAttribute.Value;
					return _defaultValue;
				}
				throw new Exception("Default value not calculated");
			}
		}

		public override void ResetValue(object component)
		{
			if (HasDefaultValue)
			{
				// Reset writes the default straight through the wrapped descriptor, with no type
				// check and no transaction.
				Descriptor.SetValue(component, DefaultValue);
			}
			else
			{
				Descriptor.ResetValue(component);
			}
		}

		internal static DesignerTransaction CreateTransaction(IComponent component)
		{
			IDesignerHost designerHost = ((component != null && component.Site != null) ? component.Site.GetService(typeof(IDesignerHost)) as IDesignerHost : null);
			if (designerHost == null)
			{
				return null;
			}
			return designerHost.CreateTransaction();
		}
	}
}
