/*
 * Factory that hands out a Windows Forms invoker bound to the given control.
 */
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Tools
{
	internal class UIThreadInvokerFactory : IUIThreadInvokerFactory
	{
		public IUIThreadInvoker Create(Control control)
		{
			return new WindowsFormsUIThreadInvoker(control);
		}
	}
}
