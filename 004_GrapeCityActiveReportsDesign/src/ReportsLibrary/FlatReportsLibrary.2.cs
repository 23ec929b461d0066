/*
 * Wraps a LibraryInternalControl that fills the whole control and forwards the designer, library
 * service, service provider, theming and icon members to it, so all state lives in that inner
 * control. On top of this forwarding it reports focus changes through FocusedNodeChanged with a
 * single flag. The flag is true only when the tree's selected node carries a report or folder
 * item, and it is false on focus loss, on an empty selection and after Clear.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Viewer.Win.Theming;
using GrapeCity.ActiveReports.Design.Win.Internal;
using System.Runtime.InteropServices;

namespace GrapeCity.ActiveReports.Design.ReportsLibrary
{
	[ToolboxItem(false)]
	[EditorBrowsable(EditorBrowsableState.Never)]
	public partial class FlatReportsLibrary : System.Windows.Forms.UserControl, IObservableColorableControl, IColorableControl, IIconicControl
	{
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

        /// <summary>
        /// Matches the EventHandler shape and ignores both arguments, always reporting false. The
        /// null-conditional call means nothing happens when there is no subscriber.
        /// </summary>
        private void RaiseLostFocus(object a, EventArgs b)
        {
            FocusedNodeChanged?.Invoke(false);
        }

        /// <summary>
        /// Gets its flag from the inner tree view's current selection rather than from the event
        /// arguments, so it can be wired to any event that fires after the selection changes.
        /// </summary>
        private void RaiseFocusNode(object a, EventArgs b)
        {
            var selectedNode = libraryInternal.treeViewMain.SelectedNode;
            // With no selected node there is no item to inspect, so listeners are told nothing
            // usable is focused.
            if (selectedNode is null)
            {
                FocusedNodeChanged?.Invoke(false);
                return;
            }
            // The 'as' cast yields null for a missing Tag or a non-LibraryItem Tag. Both type
            // checks then fail, so the flag is false. Only LibraryReportItem and LibraryFolderItem
            // give true.
            var treeViewItem = selectedNode.Tag as LibraryItem;
            FocusedNodeChanged?.Invoke(treeViewItem is LibraryReportItem || treeViewItem is LibraryFolderItem);
        }

        private Image GetImageFromTypeResolver(string typeName)
        {
            // Returns null when the global service is absent or is not a TypeImageResolver,
            // because 'as' gives null and '?.' then skips the call.
            return ((InternalService)(GlobalServices.Instance.GetService(typeof(InternalService)) as TypeImageResolver))?.GetBitmapFromType(typeName);
        }

        [ComVisible(false), Category("Designer")]
        public GrapeCity.ActiveReports.Design.Designer ReportDesigner
        {
            // Stores nothing itself: the designer reference is held by the inner control, so
            // reading it back returns whatever that control keeps.
            get => libraryInternal.ReportDesigner;
            set => libraryInternal.ReportDesigner = value;
        }
        internal GrapeCity.ActiveReports.Design.ReportsLibrary.IReportsLibraryService ReportsLibraryService
        {
            // Internal here, so only this assembly can swap the library service; the value again
            // lives in the inner control.
            set => libraryInternal.ReportsLibraryService = value;
            get => libraryInternal.ReportsLibraryService;
        }
        internal IServiceProvider ServiceProvider { get => libraryInternal.ServiceProvider; set => libraryInternal.ServiceProvider = value; }

        public void Add(PageReport report, string nodeName)
        {
            libraryInternal.Add(report, nodeName);
        }

        public void Clear()
        {
            // After clearing, no node can be focused, so listeners are reset to false; without
            // this a stale true could remain.
            libraryInternal.Clear();
            FocusedNodeChanged?.Invoke(false);
        }

        public void HideSelectedNode()
        {
            libraryInternal.HideSelectedNode();
        }

        #region IObservableColorableControl Members

        [Browsable(false)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public Action ColorsChanged
        {
            // The interface casts reach the inner control's theming members, so a delegate
            // assigned here is the one the inner control stores and invokes.
            get => ((IObservableColorableControl)libraryInternal).ColorsChanged;
            set => ((IObservableColorableControl)libraryInternal).ColorsChanged = value;
        }

        [Browsable(false)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public Action<IColorableControl> ReApplyColors
        {
            get => ((IColorableControl)libraryInternal).ReApplyColors;
            set => ((IColorableControl)libraryInternal).ReApplyColors = value;
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public IEnumerable<IColorableControl> GetChildControls()
        {
            return ((IColorableControl)libraryInternal).GetChildControls();
        }

        [Browsable(false)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public IEnumerable<ColorableElement> GetElements()
        {
            return ((IColorableControl)libraryInternal).GetElements();
        }

        #endregion

        #region IIconicControl Members

        [Browsable(false)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public Func<Bitmap, Color, Bitmap> InvertIcon
        {
            // The icon-inverting function is held by the inner control, which is where any icons
            // it draws would be recoloured.
            get => ((IIconicControl)libraryInternal).InvertIcon;
            set => ((IIconicControl)libraryInternal).InvertIcon = value;
        }

        #endregion


        #region Component Designer generated code
        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose( bool disposing )
		{
			// Standard dispose pattern: the component container is disposed only on an explicit
			// Dispose call, never from a finalizer, and base.Dispose runs in both cases.
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
            this.components = new System.ComponentModel.Container();
            this.libraryInternal = new LibraryInternalControl();
            this.libraryInternal.SuspendLayout();
            this.SuspendLayout();
            // 
            // libraryInternal
            // 
            this.libraryInternal.Location = new System.Drawing.Point(0, 0);
            this.libraryInternal.Dock = System.Windows.Forms.DockStyle.Fill;
            this.libraryInternal.Name = "libraryInternal";
            // 
            // ReportsLibrary
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.libraryInternal);
            this.Name = "ReportsLibrary";
            this.Size = new System.Drawing.Size(253, 211);
            this.libraryInternal.ResumeLayout(false);
            this.ResumeLayout(false);

		}
		#endregion
	}
}
