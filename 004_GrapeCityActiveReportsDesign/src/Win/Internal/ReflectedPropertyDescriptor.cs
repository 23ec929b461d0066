/*
 * Exposes one CLR property to the property grid through reflection, with an optional converter and
 * editor that override the defaults. Reads and writes go straight to the PropertyInfo, and the
 * property is read-only when it has no setter. Reset and serialization are switched off, so the
 * grid never offers Reset and never marks the value as changed.
 */
using System;
using System.ComponentModel;
using System.Drawing.Design;
using System.Reflection;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	internal class ReflectedPropertyDescriptor : PropertyDescriptor
	{
		private readonly PropertyInfo _propertyInfo;
		private readonly TypeConverter _converter;
		private readonly UITypeEditor _editor;

		public ReflectedPropertyDescriptor(PropertyInfo propertyInfo, TypeConverter converter, UITypeEditor editor, Attribute[] attributes) : base(propertyInfo.Name, attributes)
		{
			_propertyInfo = propertyInfo ?? throw new ArgumentNullException(nameof(propertyInfo));
			_converter = converter;
			_editor = editor;
		}

		public override object GetEditor(Type editorBaseType)
		{
			// The stored editor is returned only for UITypeEditor requests; other editor kinds, or
			// a null editor, fall back to the base lookup.
			if(editorBaseType == typeof(UITypeEditor))
			{
				if(_editor != null)
					return _editor;
			}

			return base.GetEditor(editorBaseType);
		}

		public override TypeConverter Converter => _converter ?? base.Converter;

		public override Type ComponentType => _propertyInfo.DeclaringType;

		public override bool IsReadOnly => !_propertyInfo.CanWrite;

		public override Type PropertyType => _propertyInfo.PropertyType;

		public override object GetValue(object component) => _propertyInfo.GetValue(component);

		public override void SetValue(object component, object value) => _propertyInfo.SetValue(component, value);

		public override void ResetValue(object component)
		{
		}

		public override bool CanResetValue(object component) => false;

		public override bool ShouldSerializeValue(object component) => false;

		/// <summary>
		/// A property name not found on the type gives a null PropertyInfo, and construction then
		/// throws.
		/// </summary>
		public static PropertyDescriptor Create(Type type, string propertyName, TypeConverter converter, UITypeEditor editor,
			params Attribute[] attributes) =>
			new ReflectedPropertyDescriptor(type.GetProperty(propertyName), converter, editor, attributes);
	}
}
