using System.Windows.Forms;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Tools
{
	// Written for the build: declared nowhere in the tree; the member its implementation and callers use.
	internal interface IUIThreadInvokerFactory
	{
		IUIThreadInvoker Create(Control control);
	}
}
