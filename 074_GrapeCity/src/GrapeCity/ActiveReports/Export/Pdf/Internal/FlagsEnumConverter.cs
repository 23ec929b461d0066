using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;

namespace GrapeCity.ActiveReports.Export.Pdf.Internal
{
	/// <summary>
	/// Type converter of the [Flags] export enums (DisplayMode, PdfPermissions): text as EnumConverter gives it
	/// ("Outlines, Thumbs"), and one check box (bool sub-property) per flag in the property grid, described by the
	/// flag's own DescriptionAttribute. Written for this tree from its callers (the TypeConverter attributes of the
	/// 074 enums).
	/// </summary>
	internal sealed class FlagsEnumConverter : EnumConverter
	{
		public FlagsEnumConverter(Type type) : base(type)
		{
		}

		public override bool GetPropertiesSupported(ITypeDescriptorContext context)
		{
			return true;
		}

		public override PropertyDescriptorCollection GetProperties(ITypeDescriptorContext context, object value, Attribute[] attributes)
		{
			var properties = new List<PropertyDescriptor>();
			foreach (var name in Enum.GetNames(EnumType))
			{
				var flag = Convert.ToInt64(Enum.Parse(EnumType, name), CultureInfo.InvariantCulture);
				// None, and combined defaults such as PdfPermissions.Default, are not single bits.
				if (flag == 0 || (flag & (flag - 1)) != 0)
					continue;
				var field = EnumType.GetField(name);
				var description = (DescriptionAttribute)Attribute.GetCustomAttribute(field, typeof(DescriptionAttribute));
				properties.Add(new FlagPropertyDescriptor(EnumType, name, flag, description?.Description) { OwnerContext = context });
			}
			return new PropertyDescriptorCollection(properties.ToArray());
		}

		/// <summary>
		/// One flag of the enum value being edited: reads whether the bit is set, and sets or clears it on the
		/// owning property.
		/// </summary>
		private sealed class FlagPropertyDescriptor : SimplePropertyDescriptor
		{
			private readonly long _flag;
			private readonly string _description;

			public FlagPropertyDescriptor(Type enumType, string name, long flag, string description)
				: base(enumType, name, typeof(bool))
			{
				_flag = flag;
				_description = description;
			}

			public override string Description => _description ?? base.Description;

			public override object GetValue(object component)
			{
				return (Convert.ToInt64(component, CultureInfo.InvariantCulture) & _flag) != 0;
			}

			public override void SetValue(object component, object value)
			{
				// Enum values are boxed copies: the new value goes to the property that owns them.
				var current = Convert.ToInt64(component, CultureInfo.InvariantCulture);
				var updated = (bool)value ? current | _flag : current & ~_flag;
				OwnerContext?.PropertyDescriptor?.SetValue(OwnerContext.Instance, Enum.ToObject(ComponentType, updated));
			}

			public override bool ShouldSerializeValue(object component)
			{
				return (bool)GetValue(component);
			}

			public override void ResetValue(object component)
			{
				SetValue(component, false);
			}

			public override bool CanResetValue(object component)
			{
				return true;
			}

			internal ITypeDescriptorContext OwnerContext { get; set; }
		}
	}
}
