/*
 * Lists property names, and gets a value or content by name.
 */
using System.Collections.Generic;

namespace GrapeCity.ActiveReports.Extensibility.Rendering
{
	public interface IPropertyBag
	{
		IEnumerable<string> PropertyNames { get; }

		object GetValue(string name);

		object GetPropertyContent(string name);
	}
}
