/*
 * Public contract that resolves a type by name and lists a component's property descriptors as a
 * read-only collection.
 */
using GrapeCity.ActiveReports;
using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace GrapeCity.ActiveReports.RoslynSerializer.Common
{
	public interface ITypeDescriptionProvider
	{
		Type GetType(string typeName);
		IReadOnlyCollection<PropertyDescriptor> GetProperties(object component);
	}
}
