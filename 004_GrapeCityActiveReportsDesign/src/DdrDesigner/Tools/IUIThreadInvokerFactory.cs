using System.Windows.Forms;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Tools
{
	/// <summary>
	/// Creates the <see cref="IUIThreadInvoker"/> of a control. Written from its callers
	/// (declared in no file of the tree).
	/// </summary>
	internal interface IUIThreadInvokerFactory
	{
		IUIThreadInvoker Create(Control control);
	}
}
