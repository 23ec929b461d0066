/*
 * Typed wrapper that reads and writes one property of a fixed owner through its descriptor,
 * casting each value it reads to T.
 */
using System;
using System.ComponentModel;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Map
{
	internal sealed class PropertyHolder<T>
	{
		private readonly object _owner;
		private readonly PropertyDescriptor _property;

		public PropertyHolder(object owner, PropertyDescriptor property)
		{
			if (owner == null)
				throw new ArgumentNullException(nameof(owner));
			_owner = owner;
			_property = property;
		}

		public T Value
		{
			get => (T)_property.GetValue(_owner);
			set => _property.SetValue(_owner, value);
		}
	}
}
