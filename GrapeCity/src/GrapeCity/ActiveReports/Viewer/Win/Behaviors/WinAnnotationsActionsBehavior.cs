/*
 * Provides the WinForms parts of the annotation actions. The properties dialog is an
 * AnnotationPropertiesForm, shown modally over the view's top-level control and given the native
 * items of the selection. The context menu is built once with Properties and Delete entries. It is
 * put on the view at right press and taken off at right release only if the view still holds it.
 * Gesture notifications close the menu.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Viewer.Win.Properties;
using GrapeCity.ActiveReports.Viewer.Win.Controls;
using GrapeCity.ActiveReports.Viewer.Win.Views;
using GrapeCity.Viewer.Common;
using GrapeCity.Viewer.Common.Model;
using GrapeCity.Viewer.Common.Model.Annotations;
using GrapeCity.Viewer.Common.ViewModel;

namespace GrapeCity.ActiveReports.Viewer.Win.Behaviors
{
	internal sealed class WinAnnotationsActionsBehavior : AnnotationsActionsBehavior
	{
		private ContextMenuStrip _contextMenuStrip;

		public WinAnnotationsActionsBehavior(BehavioralView view, Action<Action<ViewerModel, ReportPaneModel>> getModels, Func<bool> canActivatePredicate, ViewTypeViewModel vm, IBehaviorsHost behavior)
			: base(view, getModels, canActivatePredicate, vm, behavior)
		{
			
		}

		protected override void ShowDialog(AnnotationBook model, Control view)
		{
			var dlg = new AnnotationPropertiesForm();
			// Passes the native objects behind the selected annotations to the dialog.
			var items = model.Selection.Items.Select(a => a.NativeItem);
			dlg.SetSelectedObject(items);
			dlg.ShowDialog(view.TopLevelControl);
		}

		protected override void AttachContextMenu(Control view)
		{
			if (_contextMenuStrip == null)
			{
				_contextMenuStrip = new ContextMenuStrip();
				// Both handlers call GetModel when clicked, so they act on the selection at that
				// moment. They keep the view passed on the first attach.
				_contextMenuStrip.Items.Add(Resources.AnnotationContextMenu_Properties, null, (sender, e) => ShowDialog(GetModel(), view));
				_contextMenuStrip.Items.Add(Resources.AnnotationContextMenu_Delete, null, (sender, e) => RemoveSelectedItems(GetModel()));
			}
			view.ContextMenuStrip = _contextMenuStrip;
		}

		protected override void DetachContextMenu(Control view)
		{
			if (_contextMenuStrip != null)
			{
				// Only this behavior's own menu is removed. A menu set by other code stays.
				if (ReferenceEquals(_contextMenuStrip, view.ContextMenuStrip))
				{
					view.ContextMenuStrip = null;
				}
			}
		}

		public override void OnGestureNotify(EventArgs args)
		{
			if (_contextMenuStrip != null)
			{
				// Closes an open menu before the base behavior handles the gesture.
				_contextMenuStrip.Close();
			}
			base.OnGestureNotify(args);
		}

		internal ContextMenuStrip ContextMenuStrip => _contextMenuStrip;
	}
}
