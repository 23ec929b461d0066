/*
 * Shows context menus and common dialogs owned by the designer's window. The owner is looked up
 * lazily from the root designer's default view and cached, so that view must exist by the first
 * call.
 */
using System.Drawing;
using System.Windows.Forms;
using System.ComponentModel.Design;
using System;
using Microsoft.VisualStudio;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	internal sealed class DesignerUIService : IDialogHost
	{
		private readonly IRootDesigner _designer;
		private System.Windows.Forms.Control _ownerWindow;

		internal IRootDesigner Designer
		{
			get { return _designer; }
		}
		private System.Windows.Forms.Control OwnerWindow
		{
			get
			{
				if (_ownerWindow == null)
				{
					// The cast throws if GetView returns a non-Control; a view with no top-level
					// parent becomes the owner itself.
					var view = (System.Windows.Forms.Control)_designer.GetView(ViewTechnology.Default);
					_ownerWindow = view.TopLevelControl ?? view;
				}
				return _ownerWindow;
			}
		}

		public DesignerUIService(IRootDesigner designer)
		{
			if (designer == null)
			{
				throw new ArgumentNullException("designer");
			}

			_designer = designer;
		}

		public int ShowContextMenu(ContextMenuStrip contextMenu, Point location)
		{
			// The incoming point is treated as screen coordinates and converted to the owner's
			// client coordinates, which Show expects.
			location = OwnerWindow.PointToClient(location);
			contextMenu.Show(OwnerWindow, location);
			return VSConstants.S_OK;
		}

		public System.Windows.Forms.DialogResult ShowDialog(CommonDialog dialog)
		{
			return dialog.ShowDialog(OwnerWindow);
		}

		/// <summary>
		/// This overload bypasses OwnerWindow and leaves ownership entirely to the supplied
		/// callback.
		/// </summary>
		public System.Windows.Forms.DialogResult ShowDialog(CommonDialog dialog, Func<CommonDialog, System.Windows.Forms.DialogResult> internalShowDialog)
		{
			return internalShowDialog(dialog);
		}
	}
}
