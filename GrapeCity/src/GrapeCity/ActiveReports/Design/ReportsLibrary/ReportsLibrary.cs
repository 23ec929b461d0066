using GrapeCity.ActiveReports.Design.Win.Internal;
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using System.ComponentModel;
using System.Drawing;
using GrapeCity.ActiveReports.Viewer.Win.Theming;

namespace GrapeCity.ActiveReports.Design.ReportsLibrary
{
	/// <summary>
	/// ReportsLibrary is a user control that displays a library of reports.
	/// </summary>
	/// <example>
	/// The following example shows how to add library at runtime.
	/// <code>
	/// // Add reports to the library panel
	/// PageReport report = new PageReport(new FileInfo(reportPath));
	///     reportsLibrary1.Add(report, "Recent Activity");
	/// </code>
	/// </example>
	[LocalizedDescriptionAttribute2("Desc_ReportsLibrary")]
	[ToolboxItem(true)]
	[ToolboxBitmap(typeof(Design.Resources.CommonResources), "CommonResources.ReportsLibrary.png")]
	public class ReportsLibrary : UserControl, IObservableColorableControl, IColorableControl, IIconicControl
	{
		#region Instance fields
		private System.ComponentModel.IContainer components;
		/// <summary>
		/// Every public member forwards to this control. It is created in InitializeComponent,
		/// which the constructor always calls, so it is non-null once construction finishes.
		/// </summary>
		private global::GrapeCity.ActiveReports.Design.Win.Internal.ReportsLibraryControl libraryInternal;
		#endregion

		#region Constructors
		public ReportsLibrary()
		{
			// Required for Window Form Designer support
			this.InitializeComponent();
		}
		#endregion

		#region Public properties
		/// <summary>
		/// The Designer control used to open reports.
		/// </summary>
		[ComVisible(false), Category("Designer")]
		[LocalizedDescriptionAttribute2("Desc_ReportsLibrary_ReportDesigner")]
		public Designer ReportDesigner
		{
			// The wrapper keeps no copy of the designer, so reads always return whatever the inner
			// control currently holds.
			get { return this.libraryInternal.ReportDesigner; }
			set { this.libraryInternal.ReportDesigner = value; }
		}

		/// <summary>
		/// The service that supplies the reports shown in the library.
		/// </summary>
		/// <exclude />
		public IReportsLibraryService ReportsLibraryService
		{
			// The getter and setter go straight through to the inner control, so a value set on
			// either the wrapper or the inner control is seen by both.
			get { return this.libraryInternal.ReportsLibraryService; }
			set { this.libraryInternal.ReportsLibraryService = value; }
		}
		#endregion //Public Properties
		/// <exclude />
		public IServiceProvider ServiceProvider
		{
			get	{ return this.libraryInternal.ServiceProvider; }
			set { this.libraryInternal.ServiceProvider = value; }
		}

		#region Public methods
		/// <summary>
		/// Add a report under the specified node name.
		/// </summary>
		/// <example>
		/// The following example shows how to add library at runtime.
		/// <code>
		/// // Add reports to the library panel
		/// PageReport report = new PageReport(new FileInfo(reportPath));
		/// reportsLibrary1.Add(report, "Recent Activity");
		/// </code>
		/// </example>
		public void Add(PageReport report, string nodeName)
		{
			// Arguments are passed on unchecked; a null report, a null nodeName or a repeated
			// nodeName is handled by the inner control.
			libraryInternal.Add(report, nodeName);
		}

		/// <summary>
		/// Clear all libraries
		/// </summary>
		public void Clear()
		{
			libraryInternal.Clear();
		}
		#endregion

		#region Theming Utilities
		/// <summary>
		/// Event raised when the theme was changed.
		/// </summary>
		[Browsable(false)]
		[EditorBrowsable(EditorBrowsableState.Never)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public Action ColorsChanged { get => ((IObservableColorableControl)libraryInternal).ColorsChanged; set => ((IObservableColorableControl)libraryInternal).ColorsChanged = value; }
		/// <summary>
		/// Provides a generic means for a new color theme to be propagated from the host to the control.
		/// </summary>
		[Browsable(false)]
		[EditorBrowsable(EditorBrowsableState.Never)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public Action<IColorableControl> ReApplyColors { get => ((IColorableControl)libraryInternal).ReApplyColors; set => ((IColorableControl)libraryInternal).ReApplyColors = value; }
		/// <summary>
		/// Provides a generic means for handling the need to change icons' outline color to work effectively with the provided colors.
		/// </summary>
		[Browsable(false)]
		[EditorBrowsable(EditorBrowsableState.Never)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public Func<Bitmap, Color, Bitmap> InvertIcon { get => ((IIconicControl)libraryInternal).InvertIcon; set => ((IIconicControl)libraryInternal).InvertIcon = value; }
		/// <summary>
		/// Retrieves the colorable child controls of the control.
		/// </summary>
		[Browsable(false)]
		[EditorBrowsable(EditorBrowsableState.Never)]
		public IEnumerable<IColorableControl> GetChildControls() => ((IColorableControl)libraryInternal).GetChildControls();

		/// <summary>
		/// Retrieves all colors exposed by the control and its children
		/// </summary>
		[Browsable(false)]
		[EditorBrowsable(EditorBrowsableState.Never)]
		public IEnumerable<ColorableElement> GetElements() => ((IColorableControl)libraryInternal).GetElements();
		#endregion
		#region Component Designer generated code
		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			// libraryInternal is in Controls, so base.Dispose releases it with the other child
			// controls. Only the components container needs releasing here.
			if (disposing)
			{
				if (components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			this.libraryInternal = new global::GrapeCity.ActiveReports.Design.Win.Internal.ReportsLibraryControl();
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
