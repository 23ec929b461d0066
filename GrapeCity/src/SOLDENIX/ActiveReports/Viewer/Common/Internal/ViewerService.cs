/*
 * Records the TopMost flag of the form behind a print dialog owner handle; handles that aren't
 * forms keep the previous value.
 */
using System;
using System.Windows.Forms;

namespace GrapeCity.ActiveReports.Viewer.Common.Internal
{
	internal class ViewerService : IPrintDialogOwner
	{
		private bool _topMost;

		public bool TopMost
		{
			get { return _topMost; }
		}

		public void SetOwnerPrintDialog(IntPtr owner)
		{
			Form form = Control.FromHandle(owner) as Form;
			if (form != null)
			{
				_topMost = form.TopMost;
			}
		}
	}
}
