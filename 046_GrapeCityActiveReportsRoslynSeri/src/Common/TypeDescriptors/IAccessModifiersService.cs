/*
 * Internal contract to read and set access modifiers on a component object.
 */
namespace GrapeCity.ActiveReports.RoslynSerializer.Common.TypeDescriptors
{
	internal interface IAccessModifiersService
	{
		AccessModifiers GetAccessModifiers(object component);
		void SetAccessModifiers(object component, AccessModifiers modifiers);
	}
}
