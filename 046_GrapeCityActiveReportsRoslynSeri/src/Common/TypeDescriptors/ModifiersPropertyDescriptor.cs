/*
 * Adds a Modifiers property for choosing a component's access level in the designer. The
 * descriptor is bound to one exact runtime type. It reads and writes the AccessModifiers value
 * through a service from the component's site, and reads Private when there is no service. Its
 * nested converter maps each AccessModifiers value to fixed display text and back, and offers the
 * enum values as an exclusive dropdown.
 */
using System;
using System.ComponentModel;
using System.Globalization;

namespace GrapeCity.ActiveReports.RoslynSerializer.Common.TypeDescriptors
{
	internal class ModifiersPropertyDescriptor : PropertyDescriptor
	{
		/// <summary>
		/// The exact type this descriptor serves; GetValue and SetValue compare with !=, so an
		/// instance of a subclass counts as a mismatch.
		/// </summary>
		private Type _type;

		public ModifiersPropertyDescriptor(Type type)
			: base("Modifiers", new Attribute[] { new CategoryAttribute(CategoryAttribute.Design.Category), new TypeConverterAttribute(typeof(ModifiersTypeConverter)) })
		{
			_type = type;
		}

		public override string DisplayName => "Modifiers";

		public override string Description => WinformsDesignerResources.GetModifiersPropertyDescription();

		internal class ModifiersTypeConverter : TypeConverter
		{
			public override bool GetStandardValuesSupported(ITypeDescriptorContext context)
			{
				return true;
			}

			public override StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
			{
				// Built from Enum.GetValues on each call, so the dropdown follows the enum's
				// members in value order.
				return new StandardValuesCollection(Enum.GetValues(typeof(AccessModifiers)));
			}

			public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
			{
				return destinationType == typeof(string) || base.CanConvertTo(context, destinationType);
			}

			public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
			{
				if (destinationType == typeof(string) && value is AccessModifiers accessModifier)
				{
					// Get the string representation of the enum value
					switch (accessModifier)
					{
						case AccessModifiers.Public:
							return "Public";
						case AccessModifiers.Private:
							return "Private";
						case AccessModifiers.Protected:
							return "Protected";
						case AccessModifiers.Internal:
							return "Internal";
						case AccessModifiers.ProtectedInternal:
							// The only value whose text differs from its member name:
							// ProtectedInternal is shown as "Protected Internal".
							return "Protected Internal";
						default:
							// Reached for an AccessModifiers value with no case above, such as an
							// integer cast outside the defined members.
							throw new ArgumentOutOfRangeException(nameof(value), value, "Invalid access modifier.");
					}
				}

				return base.ConvertTo(context, culture, value, destinationType);
			}

			public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
			{
				return sourceType == typeof(string) || base.CanConvertFrom(context, sourceType);
			}

			public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
			{
				if (value is string str)
				{
					// Convert the string back to the enum
					switch (str)
					{
						case "Public":
							return AccessModifiers.Public;
						case "Private":
							return AccessModifiers.Private;
						case "Protected":
							return AccessModifiers.Protected;
						case "Internal":
							return AccessModifiers.Internal;
						// Must match the text produced in ConvertTo exactly, space included, so a
						// value round-trips. Matching is case-sensitive, so "public" throws.
						case "Protected Internal":
							return AccessModifiers.ProtectedInternal;
						default:
							throw new ArgumentOutOfRangeException(nameof(value), value, "Invalid access modifier string.");
					}
				}

				return base.ConvertFrom(context, culture, value);
			}

			public override bool GetStandardValuesExclusive(ITypeDescriptorContext context)
			{
				// Exclusive, so the grid offers only the listed values and no free text.
				return true;
			}
		}

		public override bool CanResetValue(object component)
		{
			return true; // Allow resetting the value
		}

		public override object GetValue(object component)
		{
			// A null component, a component of another type, or one that is not an IComponent all
			// read as null rather than throwing.
			if (component == null)
				return null;

			if (component.GetType() != _type)
				return null;

			var iComponent = component as IComponent;
			if (iComponent == null)
				return null;

			var svc = iComponent.Site?.GetService(typeof(IAccessModifiersService)) as IAccessModifiersService;
			// Without a site or service the value reads as Private, the same value ResetValue
			// writes.
			if (svc == null)
				return AccessModifiers.Private;
			return svc.GetAccessModifiers(component);
		}

		public override void ResetValue(object component)
		{
			// Goes through SetValue, so a reset gets the same type checks and raises ValueChanged.
			SetValue(component, AccessModifiers.Private); // Reset to default
		}

		public override void SetValue(object component, object value)
		{
			if (component == null)
				throw new ArgumentNullException(nameof(component));

			if (component.GetType() != _type)
				throw new ArgumentException($"Component type mismatch. Expected {_type}, got {component.GetType()}.");

			// The value is checked before the IComponent test, so a wrong value type throws even
			// for a component that is not an IComponent.
			AccessModifiers accessModifiers = value is AccessModifiers accessModifier ? accessModifier : throw new ArgumentException("Value must be of type AccessModifiers.", nameof(value));

			if (!(component is IComponent iComponent))
				throw new ArgumentException("Component must implement IComponent interface.", nameof(component));

			(iComponent.Site?.GetService(typeof(IAccessModifiersService)) as IAccessModifiersService)?.SetAccessModifiers(component, accessModifiers);
			// Raised whether or not a service was found to store the value.
			OnValueChanged(component, EventArgs.Empty);
		}

		public override bool ShouldSerializeValue(object component)
		{
			// Always true, so the designer serializer is asked to persist Modifiers for every
			// component of the bound type.
			return true; // Indicate that this property should be serialized
		}

		/// <summary>
		/// Reports the bound type, unlike the Language and Localizable descriptors, which report
		/// object.
		/// </summary>
		public override Type ComponentType => _type;

		public override bool IsReadOnly => false; // Allow editing the property

		public override Type PropertyType => typeof(AccessModifiers);
	}
}
