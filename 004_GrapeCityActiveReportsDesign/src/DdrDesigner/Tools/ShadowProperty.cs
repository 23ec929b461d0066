/*
 * Wraps another PropertyDescriptor, passing value access and types through to it while supplying
 * its own display name, attributes, read-only flag, visibility, converter and editor. Its
 * attributes are the ones AttributeFactory creates for the property followed by the wrapped
 * descriptor's own. A DefaultValueAttribute among them decides reset and serialization in place of
 * the wrapped descriptor. Setting a value can run inside a designer transaction, and failures are
 * reworded through IErrorMessageProvider, or shown to the user instead of thrown while undo or
 * redo runs.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing.Design;
using System.Linq;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.Infrastructure;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using GrapeCity.ActiveReports.Design.Win.Internal;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Tools
{
	// Inside the namespace, so that GetService<T> is this one (null when missing) and not Win.Internal's.
	using GrapeCity.ActiveReports.Core.Rendering.Tools;
	internal class ShadowProperty : PropertyDescriptor
	{
		public PropertyDescriptor Descriptor { get; private set; }
		private AttributeCollection _attributes;
		private readonly string _displayName;
		private bool? _hasDefaultValue;
		private object _defaultValue;
		private bool? _customReadonly;
		private DefaultValueAttribute _defaultValueAttribute;
		private readonly bool _useTransaction;

		public ShadowProperty(PropertyDescriptor fromDescriptor, string displayName, bool useTransaction = false)
			: this(fromDescriptor, fromDescriptor.Name, displayName, InitializeAttributes(fromDescriptor), useTransaction)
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

		private static Attribute[] InitializeAttributes(PropertyDescriptor fromDescriptor)
		{
			var componentType = fromDescriptor.ComponentType;
			var name = fromDescriptor.Name;
			// Factory attributes come first, so a lookup by attribute type finds them ahead of the
			// wrapped descriptor's.
			return AttributeFactory.CreateAttributes(componentType, name).Concat(fromDescriptor.Attributes.Cast<Attribute>()).ToArray();
		}

		private TypeConverter _customConverter;

		public override TypeConverter Converter
		{
			get
			{
				var attributes = Attributes;
				// Resolved once and cached; later attribute changes don't alter the converter.
				if (_customConverter == null)
				{
					// When no TypeConverterAttribute is present the collection returns
					// TypeConverterAttribute.Default, whose type name is empty, so the check below
					// falls through to the property type's converter.
					var converterAttribute = (TypeConverterAttribute)attributes[typeof(TypeConverterAttribute)];
					if (!string.IsNullOrEmpty(converterAttribute.ConverterTypeName))
					{
						var converterType = Type.GetType(converterAttribute.ConverterTypeName);
						if (converterType != null && typeof(TypeConverter).IsAssignableFrom(converterType))
						{
							_customConverter = (TypeConverter)CreateInstance(converterType);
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

		private UITypeEditor _uiTypeEditor;

		public override object GetEditor(Type editorBaseType)
		{
			// Only the first UITypeEditor found is cached; requests for other editor base types
			// search the attributes each time.
			if (editorBaseType == typeof(UITypeEditor) && _uiTypeEditor != null)
			{
				return _uiTypeEditor;
			}

			object result = null;
			var attributes = Attributes;
			for (int i = 0; i < attributes.Count; i++)
			{
				if (attributes[i] is EditorAttribute editorAttribute)
				{
					var requiredEditorBaseType = Type.GetType(editorAttribute.EditorBaseTypeName);
					if (editorBaseType == requiredEditorBaseType)
					{
						var editorType = Type.GetType(editorAttribute.EditorTypeName);
						if (editorType != null)
						{
							result = CreateInstance(editorType);
							// With an editor already cached, this request is for another base
							// type, so its editor is returned without touching the cache.
							if (_uiTypeEditor != null)
							{
								break;
							}
							_uiTypeEditor = result as UITypeEditor;
							break;
						}
					}
				}
			}
			// With no matching EditorAttribute or a type name that doesn't resolve, the base
			// lookup decides.
			return result ?? base.GetEditor(editorBaseType);
		}

		public void SetReadonly(bool? setReadonly)
		{
			_customReadonly = setReadonly;
		}

		public void SetVisibility(bool visible)
		{
			_attributes = SetVisibility(_attributes, visible);
		}

		private static AttributeCollection SetVisibility(AttributeCollection attributes, bool visible)
		{
			// Any existing BrowsableAttribute is dropped before the new one is added, so the
			// collection holds a single one.
			return new AttributeCollection(attributes.Cast<Attribute>().Where(x => !(x is BrowsableAttribute))
				.Concat(new[] { new BrowsableAttribute(visible) }).ToArray());
		}

		public override bool Equals(object obj)
		{
			if (!(obj is ShadowProperty op))
			{
				return false;
			}
			// Two wrappers of the same property still differ when their display names or read-only
			// overrides differ.
			if (_displayName != op._displayName)
			{
				return false;
			}
			if (_customReadonly != op._customReadonly)
			{
				return false;
			}
			return base.Equals(obj);
		}

		public override int GetHashCode()
		{
			return 0;
		}

		public override AttributeCollection Attributes
		{
			get
			{
				// The condition is evaluated on each read, so visibility can change while the
				// stored attributes stay as they are.
				var condition = _attributes[typeof(ConditionalBrowsableAttribitue)] as ConditionalBrowsableAttribitue;
				if (condition != null)
				{
					return SetVisibility(_attributes, condition.Condition());
				}

				return _attributes;
			}
		}

		public override string DisplayName
		{
			get { return _displayName; }
		}

		/// <summary>
		/// A null override means the wrapped descriptor's read-only flag applies.
		/// </summary>
		public override bool IsReadOnly => _customReadonly ?? Descriptor.IsReadOnly;

		public override bool CanResetValue(object component)
		{
			if (IsReadOnly)
			{
				return false;
			}
			if (HasDefaultValue)
			{
				// With a default of 10 and a current value of 10, reset is not offered; with 12 it
				// is.
				return !Equals(DefaultValue, GetValue(component));
			}
			return Descriptor.CanResetValue(component);
		}

		public override void SetValue(object component, object value)
		{
			// Null passes this check and goes through to the wrapped descriptor.
			if (value != null && !(Descriptor.PropertyType.IsInstanceOfType(value)))
			{
				//the control passed unexpected value, skip it
				return;
			}

			// The transaction is committed only after a successful set; on failure it is
			// cancelled.
			var transaction = _useTransaction ? CreateTransaction(component as IComponent) : null;

			try
			{
				Descriptor.SetValue(component, value);
			}
			catch (Exception ex)
			{
				// Cancelling first means a failed set leaves no open transaction, whichever way
				// the exception then leaves.
				transaction?.Cancel();
				var localized = this.GetLocalizedErrorMessage(component, ex);

				// During undo or redo the error is shown and swallowed rather than thrown.
				if (IsUndoRedoInProgress(component))
				{
					ShowError(component, ex, localized);
					return;
				}

				// When the provider gives back the same text, the original exception is rethrown
				// unchanged; a different non-empty text wraps it; null or empty rethrows it.
				if (localized == ex.Message)
				{
					throw;
				}

				if (!string.IsNullOrEmpty(localized))
				{
					throw new Exception(localized, ex);
				}
				else
				{
					throw;
				}
			}

			transaction?.Commit();
		}

		private string GetLocalizedErrorMessage(object component, Exception ex)
		{
			// Without a site there is no host to ask, so no localized message is produced.
			if (component is IComponent ic && ic.Site is { } site)
			{
				return ((site.GetService(typeof(IDesignerHost)) as IDesignerHost)
					.GetService(typeof(IErrorMessageProvider)) as IErrorMessageProvider)
					.GetErrorMessage(ex);
			}

			return null;
		}

		private static bool IsUndoRedoInProgress(object component) =>
			(component as IComponent)?.Site?.GetService(typeof(UndoService)) is UndoService { UndoInProgress: true };

		private static void ShowError(object component, Exception ex, string localizedError)
		{
			if (!((component as IComponent)?.Site?.GetService(typeof(IUIService)) is IUIService uis))
			{
				return;
			}

			var error = string.IsNullOrEmpty(localizedError) ? ex.Message : localizedError;
			uis.ShowError(ex, error);
		}

		public override object GetValue(object component)
		{
			return Descriptor.GetValue(component);
		}

		public override Type ComponentType
		{
			get { return Descriptor.ComponentType; }
		}

		public override Type PropertyType
		{
			get { return Descriptor.PropertyType; }
		}

		public override bool ShouldSerializeValue(object component)
		{
			if (HasDefaultValue)
			{
				return !Equals(GetValue(component), DefaultValue);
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
				// Resolved from the current attributes on first use and cached, so later
				// visibility changes don't affect it.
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
				// Only a non-null default is cached; a null default is read from the attribute
				// again on each call.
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
				// Writes the default through the wrapped descriptor, bypassing this type's
				// SetValue, so no type check or transaction applies.
				Descriptor.SetValue(component, DefaultValue);
				return;
			}
			Descriptor.ResetValue(component);
		}

		/// <summary>
		/// Null when the component has no site or the site offers no designer host, in which case
		/// SetValue runs without a transaction.
		/// </summary>
		internal static DesignerTransaction CreateTransaction(IComponent component) => 
			component is null || component.Site is null ? null : component.Site.GetService<IDesignerHost>()?.CreateTransaction();
	}
}
