/*
 * Records inheritance attributes for components built from inherited properties. Private
 * properties map to InheritedReadOnly and all others to Inherited. Components never registered
 * report Default, and AddInheritedComponents does nothing.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design;

// ReSharper disable once CheckNamespace
namespace GrapeCity.ActiveReports.RoslynSerializer.Common
{
	class InheritanceService : IInheritanceService, IDescriptorsInheritanceService
	{
		private readonly Dictionary<IComponent, InheritanceAttribute> _attributes = new Dictionary<IComponent, InheritanceAttribute>();

		public void AddComponent(Property propertyDescriptor, IComponent component)
		{
			if(!propertyDescriptor.IsOwnProperty)
				return;
			// Dictionary.Add throws if the same component is registered twice.
			_attributes.Add(component, propertyDescriptor.Modifiers.HasFlag(AccessModifiers.Private) ? InheritanceAttribute.InheritedReadOnly : InheritanceAttribute.Inherited);
		}

		public void AddInheritedComponents(IComponent component, IContainer container)
		{
		}

		public InheritanceAttribute GetInheritanceAttribute(IComponent component)
		{
			if (!_attributes.TryGetValue(component, out var attr))
				return InheritanceAttribute.Default;
			return attr;
		}
	}
}
