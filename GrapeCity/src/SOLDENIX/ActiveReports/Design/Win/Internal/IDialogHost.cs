/*
 * Shows context menus at a point and shows common dialogs; one overload takes a delegate that does
 * the actual showing.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	internal interface IDialogHost
	{
		int ShowContextMenu(ContextMenuStrip menu, Point location);

		DialogResult ShowDialog(CommonDialog dialog);

		DialogResult ShowDialog(CommonDialog dialog, Func<CommonDialog, DialogResult> showDialog);
	}
}
