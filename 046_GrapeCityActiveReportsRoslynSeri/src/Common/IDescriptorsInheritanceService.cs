/*
 * Internal contract that hands a component, together with its property descriptor, to inheritance
 * handling.
 */
using GrapeCity.ActiveReports;
using GrapeCity.ActiveReports.Expressions;
using System.ComponentModel;
using System.Windows.Forms;

namespace GrapeCity.ActiveReports.RoslynSerializer.Common
{
	internal interface IDescriptorsInheritanceService
	{
		void AddComponent(Property propertyDescriptor, IComponent component);
	}
}
