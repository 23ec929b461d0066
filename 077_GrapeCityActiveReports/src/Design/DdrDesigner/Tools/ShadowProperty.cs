/*
 * Wraps another property descriptor to change how it appears and behaves in a property grid, while
 * reads and writes go to the wrapped descriptor. It can override the display name, the read-only
 * state and the visibility. It puts attributes from AttributeFactory ahead of the wrapped
 * descriptor's own, and resolves the converter and editors from the combined attributes. A
 * DefaultValueAttribute, when present, drives reset and serialization instead of the wrapped
 * descriptor. Writes can run inside a designer transaction and rethrow failures with a localized
 * message.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing.Design;
using System.Linq;
using GrapeCity.ActiveReports.Core.Rendering.Tools;
using GrapeCity.ActiveReports.Design.Win.Internal;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Tools
{
	internal class ShadowProperty : PropertyDescriptor
	{
		private AttributeCollection _attributes;

		private readonly string _displayName;

		/// <summary>
		/// Stays null until HasDefaultValue first runs, then caches whether a DefaultValueAttribute
		/// exists.
		/// </summary>
		private bool? _hasDefaultValue;

		private object _defaultValue;

		/// <summary>
		/// When set, this overrides the wrapped descriptor's read-only state. Null defers to the
		/// wrapped descriptor.
		/// </summary>
		private bool? _customReadonly;

		private DefaultValueAttribute _defaultValueAttribute;

		private readonly bool _useTransaction;

		/// <summary>
		/// Resolved on first access to Converter and reused afterwards.
		/// </summary>
		private TypeConverter _customConverter;

		private UITypeEditor _uiTypeEditor;

		public PropertyDescriptor Descriptor { get; private set; }

		public ShadowProperty(PropertyDescriptor descriptor, string displayName, bool useTransaction = false)
			: this(descriptor, descriptor.Name, displayName, InitializeAttributes(descriptor), useTransaction)
		{
		}

		protected ShadowProperty(PropertyDescriptor descriptor, string name, string displayName)
			: this(descriptor, name, displayName, InitializeAttributes(descriptor))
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
			return AttributeFactory.CreateAttributes(descriptor.ComponentType, name).Concat(descriptor.Attributes.Cast<Attribute>()).ToArray();
		}

		public override TypeConverter Converter
		{
			get
			{
				AttributeCollection attributes = Attributes;
				if (_customConverter == null)
				{
					// The converter type named by the attribute is loaded by name. If it cannot be
					// loaded or is not a TypeConverter, the default converter for the property
					// type is used.
					if (attributes[typeof(TypeConverterAttribute)] is TypeConverterAttribute { ConverterTypeName: var converterTypeName } && !string.IsNullOrEmpty(converterTypeName))
					{
						Type type = Type.GetType(converterTypeName);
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
			// Only the UITypeEditor is cached. Other editor base types are resolved from the
			// attributes on every call.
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
							// A cached UI editor is never replaced. Otherwise the new instance is
							// cached only if it is a UITypeEditor.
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
			// When no EditorAttribute matches the requested base type, the base class lookup is
			// used.
			return obj ?? base.GetEditor(editorBaseType);
		}

		public void SetReadonly(bool? readOnly)
		{
			_customReadonly = readOnly;
		}

		public void SetVisibility(bool visible)
		{
			_attributes = SetVisibility(_attributes, visible);
		}

		private static AttributeCollection SetVisibility(AttributeCollection attributes, bool visible)
		{
			// Every BrowsableAttribute is removed and a single one with the requested value is
			// appended, so the result has exactly one visibility setting.
			return new AttributeCollection(attributes.Cast<Attribute>().Where((Attribute attribute) => !(attribute is BrowsableAttribute)).Concat(new BrowsableAttribute[1]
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
			// Two shadows are equal only if their display names and read-only overrides also
			// match, on top of the base comparison.
			if (_displayName != shadowProperty._displayName)
			{
				return false;
			}
			if (_customReadonly != shadowProperty._customReadonly)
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
			if (IsReadOnly)
			{
				return false;
			}
			if (HasDefaultValue)
			{
				// With a default value, the property can be reset exactly when its current value
				// differs from the default.
				return !object.Equals(DefaultValue, GetValue(component));
			}
			return Descriptor.CanResetValue(component);
		}

		public override void SetValue(object component, object value)
		{
			// A value of the wrong type is ignored without an error. Null still passes through.
			if (value != null && !Descriptor.PropertyType.IsInstanceOfType(value))
			{
				return;
			}
			DesignerTransaction designerTransaction = _useTransaction ? CreateTransaction(component as IComponent) : null;
			try
			{
				Descriptor.SetValue(component, value);
			}
			catch (Exception ex)
			{
				designerTransaction?.Cancel();
				string errorMessage = GetLocalizedErrorMessage(component, ex);
				// If the provider returns the same text, or null or empty text, the original
				// exception is rethrown unchanged. Only a different, non-empty message is wrapped
				// in a new exception.
				if (errorMessage == ex.Message)
				{
					throw;
				}
				if (!string.IsNullOrEmpty(errorMessage))
				{
					throw new Exception(errorMessage, ex);
				}
				throw;
			}
			// Commits only after a successful set; if the set throws, the transaction is cancelled.
			designerTransaction?.Commit();
		}

		private string GetLocalizedErrorMessage(object component, Exception exception)
		{
			if (component is IComponent sitedComponent && sitedComponent.Site != null)
			{
				IDesignerHost designerHost = sitedComponent.Site.GetService(typeof(IDesignerHost)) as IDesignerHost;
				return (designerHost.GetService(typeof(DdrDesigner.Services.UI.DesignerActionUI.Controls.IErrorMessageProvider)) as DdrDesigner.Services.UI.DesignerActionUI.Controls.IErrorMessageProvider).GetErrorMessage(exception);
			}
			// For an unsited component this returns null, which makes SetValue rethrow the
			// original exception.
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
				// With a default value, the property is serialized only when its value differs
				// from that default.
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
				// A null default is not cached, so the attribute is read again on each call.
				if (_defaultValue != null)
				{
					return _defaultValue;
				}
				if (_defaultValueAttribute != null)
				{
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
				// This writes directly through the wrapped descriptor, bypassing SetValue's type
				// check and transaction.
				Descriptor.SetValue(component, DefaultValue);
			}
			else
			{
				Descriptor.ResetValue(component);
			}
		}

		internal static DesignerTransaction CreateTransaction(IComponent component)
		{
			// Returns null when the component is unsited or has no host, and SetValue then runs
			// without a transaction.
			IDesignerHost designerHost = ((component != null && component.Site != null) ? component.Site.GetService<IDesignerHost>() : null);
			if (designerHost == null)
			{
				return null;
			}
			return designerHost.CreateTransaction();
		}
	}
}
