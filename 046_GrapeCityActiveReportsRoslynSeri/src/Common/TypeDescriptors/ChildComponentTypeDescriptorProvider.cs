/*
 * Provider that wraps each descriptor from a base provider in a ChildComponentTypeDescriptor, so
 * every descriptor it hands out reports the child-component converter.
 */
using System;
using System.ComponentModel;

namespace GrapeCity.ActiveReports.RoslynSerializer.Common.TypeDescriptors
{
	public class ChildComponentTypeDescriptorProvider : TypeDescriptionProvider
	{
		private TypeDescriptionProvider _baseProvider;
		private TypeConverter _baseTypeConverter;

		public ChildComponentTypeDescriptorProvider(TypeDescriptionProvider baseProvider, TypeConverter baseTypeConverter)
		{
			_baseProvider = baseProvider;
			_baseTypeConverter = baseTypeConverter;
		}

		/// <summary>
		/// Snapshots the provider and converter registered for the type at the moment this
		/// constructor runs; later registrations are not seen.
		/// </summary>
		public ChildComponentTypeDescriptorProvider(Type type)
			: this(TypeDescriptor.GetProvider(type), TypeDescriptor.GetConverter(type))
		{
		}

		public override ICustomTypeDescriptor GetTypeDescriptor(Type objectType, object instance)
		{
			return new ChildComponentTypeDescriptor(_baseProvider.GetTypeDescriptor(objectType, instance), _baseTypeConverter);
		}
	}
}
