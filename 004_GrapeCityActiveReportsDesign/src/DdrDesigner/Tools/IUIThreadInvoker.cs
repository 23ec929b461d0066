using System;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Tools
{
	// Written for the build: declared nowhere in the tree; runs an action on the UI thread of the control it was made for.
	internal interface IUIThreadInvoker
	{
		void Invoke(Action action);
	}
}
