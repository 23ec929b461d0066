/*
 * Public, toolbox-visible control that builds a LibraryInternalControl docked to fill it and
 * forwards every property and method to that control. Designer, service, provider, report-adding
 * and theming settings therefore take effect on, and are read back from, the inner control. Unlike
 * the flat variant it exposes the library service and service provider publicly and raises no
 * focus notification.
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
    [ToolboxItem(true), ToolboxBitmap(typeof(Resources.CommonResources), "CommonResources.ReportsLibrary.png")]
    [LocalizedDescription("Desc_ReportsLibrary")]
    public partial class ReportsLibrary : System.Windows.Forms.UserControl, IObservableColorableControl, IColorableControl, IIconicControl
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public ReportsLibrary()
        {
            // Must run before any member is used, because every property and method dereferences
            // libraryInternal, which is created here.
            InitializeComponent();
        }

        [ComVisible(false), Category("Designer")]
        [LocalizedDescription("Desc_ReportsLibrary_ReportDesigner")]
        public GrapeCity.ActiveReports.Design.Designer ReportDesigner
        {
            get { return libraryInternal.ReportDesigner; }
            set { libraryInternal.ReportDesigner = value; }
        }

        /// <summary>
        /// The setter and getter pass straight through, so the inner control owns the service.
        /// Assigning null simply stores null there.
        /// </summary>
        public GrapeCity.ActiveReports.Design.ReportsLibrary.IReportsLibraryService ReportsLibraryService
        {
            set { libraryInternal.ReportsLibraryService = value; }
            get { return libraryInternal.ReportsLibraryService; }
        }
        /// <summary>
        /// Same pass-through as the other properties: the provider lives only in the inner control.
        /// </summary>
        public IServiceProvider ServiceProvider { get => libraryInternal.ServiceProvider; set => libraryInternal.ServiceProvider = value; }

        public void Add(PageReport report, string nodeName)
        {
            libraryInternal.Add(report, nodeName);
        }
        public void Clear()
        {
            // Clears only the inner control; no focus or change notification is raised from this
            // wrapper.
            libraryInternal.Clear();
        }
		#region IObservableColorableControl Members

		[Browsable(false)]
		[EditorBrowsable(EditorBrowsableState.Never)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public Action ColorsChanged 
		{
			// The cast reaches the inner control's member, so handlers attached here are stored
			// and invoked there.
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
		#endregion

		#region IIconicControl Members

		[Browsable(false)]
		[EditorBrowsable(EditorBrowsableState.Never)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public Func<Bitmap, Color, Bitmap> InvertIcon
		{
			// The inner control keeps this function and uses it for its own icons, so setting it
			// here affects what the inner control draws.
			get => ((IIconicControl)libraryInternal).InvertIcon;
			set => ((IIconicControl)libraryInternal).InvertIcon = value;
		}
		#endregion

		[Browsable(false)]
		[EditorBrowsable(EditorBrowsableState.Never)]
		public IEnumerable<IColorableControl> GetChildControls() 
			=> ((IColorableControl)libraryInternal).GetChildControls();

		[Browsable(false)]
		[EditorBrowsable(EditorBrowsableState.Never)]
		public IEnumerable<ColorableElement> GetElements()
			=> ((IColorableControl)libraryInternal).GetElements();

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			// Only an explicit Dispose releases the component container; base.Dispose runs either
			// way.
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
            base.Dispose(disposing);
        }

		/// <summary>
		/// Layout is suspended on both controls while the inner one is docked to fill the 253 by
		/// 211 area. ResumeLayout(false) then lifts the suspension without forcing an immediate
		/// layout pass.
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
    }
}
