/*
 * Hands an editable container to handlers; NeedShow starts true and stays set unless a handler
 * clears it.
 */
using System;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	internal class CompletionShowEventArgs : EventArgs
	{
		public IEditableContainer Provider;
		public bool NeedShow;

		public CompletionShowEventArgs(IEditableContainer provider)
		{
			Provider = provider;
			NeedShow = true;
		}
	}
}
