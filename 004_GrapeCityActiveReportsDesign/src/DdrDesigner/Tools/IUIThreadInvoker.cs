using System;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Tools
{
	/// <summary>
	/// Runs an action on the UI thread of the control it was created for. Written from its
	/// callers (declared in no file of the tree).
	/// </summary>
	internal interface IUIThreadInvoker
	{
		void Invoke(Action action);
	}
}
