using System.ComponentModel;
using System.ComponentModel.Design;

namespace GrapeCity.ActiveReports.Design.DesignerHost
{
	/// <summary>
	/// Creates the designers the designer hosts attach to their components (written from the hosts' calls): the
	/// designer a component's DesignerAttribute names for the root designer or the plain designer base type.
	/// </summary>
	internal static class DesignersFactory
	{
		public static IRootDesigner CreateRootDesigner(IComponent component) => TypeDescriptor.CreateDesigner(component, typeof(IRootDesigner)) as IRootDesigner;

		public static IDesigner CreateDesigner(IComponent component) => TypeDescriptor.CreateDesigner(component, typeof(IDesigner));
	}
}
