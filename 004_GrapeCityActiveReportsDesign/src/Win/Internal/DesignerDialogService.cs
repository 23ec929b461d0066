/*
 * Shows context menus and common dialogs parented to the root designer's window. The owner is
 * resolved from the designer's default view on first use and then cached.
 */
using System;
using System.ComponentModel.Design;
using System.Drawing;
using System.Windows.Forms;
using System.Windows.Forms.Design;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	internal sealed class DesignerDialogService : DesignerUIBase
	{
		private readonly IRootDesigner _designer;
		private Control _ownerWindow;

		internal IRootDesigner Designer => _designer;


		private Control OwnerWindow
		{
			get
			{
				if (_ownerWindow == null)
				{
					// The view must be a Control or the cast throws. Its top-level form is
					// preferred, and the view itself is used when it is not on a form.
					var designerControl = (Control)_designer.GetView(ViewTechnology.Default);
					_ownerWindow = designerControl.TopLevelControl ?? designerControl;
				}
				return _ownerWindow;
			}
		}

		public DesignerDialogService(IRootDesigner designer)
		{
			if (designer == null)
			{
				throw new ArgumentNullException("designer");
			}
			_designer = designer;
		}

		public int ShowContextMenu(ContextMenuStrip menu, Point pt)
		{
			// pt arrives in screen coordinates and is converted to the owner's client coordinates,
			// which Show expects. The method always returns 0.
			pt = OwnerWindow.PointToClient(pt);
			menu.Show(OwnerWindow, pt);
			return 0;
		}

		public DialogResult ShowDialog(CommonDialog dlg)
		{
			return dlg.ShowDialog(OwnerWindow);
		}

		/// <summary>
		/// Bypasses the owner window and lets the caller show the dialog.
		/// </summary>
		public DialogResult ShowDialog(CommonDialog dlg, Func<CommonDialog, DialogResult> showDialogAction)
		{
			return showDialogAction(dlg);
		}
	}
}
