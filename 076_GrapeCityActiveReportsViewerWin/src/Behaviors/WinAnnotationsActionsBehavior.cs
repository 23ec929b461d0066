/*
 * Windows Forms side of the annotation actions. The properties dialog is an
 * AnnotationPropertiesForm shown modally over the view's top-level control, with the native
 * objects of the selected items. The Properties/Delete context menu is built once on first attach
 * and assigned to the view only from right press to right release. A gesture notification closes
 * that menu if it exists.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Viewer.Win.Controls;
using GrapeCity.ActiveReports.Viewer.Win.Properties;
using GrapeCity.ActiveReports.Viewer.Win.Views;
using GrapeCity.Viewer.Common;
using GrapeCity.Viewer.Common.Model;
using GrapeCity.Viewer.Common.Model.Annotations;
using GrapeCity.Viewer.Common.ViewModel;

namespace GrapeCity.ActiveReports.Viewer.Win.Behaviors
{
	using Resources = GrapeCity.ActiveReports.Viewer.Win.Properties.Resources;
    internal sealed class WinAnnotationsActionsBehavior : AnnotationsActionsBehavior
    {
        /// <summary>
        /// Null until the first right-click on a handle; after that the same strip is reused and
        /// exposed through ContextMenuStrip.
        /// </summary>
        private ContextMenuStrip _contextMenuStrip;

        public WinAnnotationsActionsBehavior(BehavioralView view, Action<Action<ViewerModel, ReportPaneModel>> getModels, Func<bool> activatePredicate, ViewTypeViewModel vm, IBehaviorsHost behavior)
            : base(view, getModels, activatePredicate, vm, behavior)
        {
        }

        protected override void ShowDialog(AnnotationBook model, Control view)
        {
            var dialog = new AnnotationPropertiesForm();
            var selected = model.Selection.Items.Select(item => item.NativeItem);
            dialog.SetSelectedObject(selected);
            dialog.ShowDialog(view.TopLevelControl);
        }

        protected override void AttachContextMenu(Control view)
        {
            if (_contextMenuStrip == null)
            {
                _contextMenuStrip = new ContextMenuStrip();
                _contextMenuStrip.Font = DefaultFontFactory.ApplicationDefaultFont;
                // The handlers capture the view from the first attach, because the strip is built
                // only once, and they fetch the model again on each click.
                _contextMenuStrip.Items.Add(Resources.AnnotationContextMenu_Properties, null, (s, e) => ShowDialog(GetModel(), view));
                _contextMenuStrip.Items.Add(Resources.AnnotationContextMenu_Delete, null, (s, e) => AnnotationsActionsBehavior.RemoveSelectedItems(GetModel()));
            }
            view.ContextMenuStrip = _contextMenuStrip;
        }

        protected override void DetachContextMenu(Control view)
        {
            if (_contextMenuStrip != null)
            {
                // Cleared only when the view still holds this strip, so a menu assigned by other
                // code stays in place.
                if (ReferenceEquals(_contextMenuStrip, view.ContextMenuStrip))
                    view.ContextMenuStrip = null;
            }
        }

        public override void OnGestureNotify(EventArgs e)
        {
            if (_contextMenuStrip != null)
            {
                // The open menu is closed before the base class handles the gesture.
                _contextMenuStrip.Close();
            }
            base.OnGestureNotify(e);
        }

        internal ContextMenuStrip ContextMenuStrip => _contextMenuStrip;
    }
}
