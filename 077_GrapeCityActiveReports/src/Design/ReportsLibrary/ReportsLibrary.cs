/*
 * A toolbox user control that hosts a single ReportsLibraryControl docked to fill it, and hands
 * every public member it declares on to that inner control: the designer, service and
 * library-service properties, Add and Clear, and the colour and icon interface members. The
 * constructor builds the inner control through InitializeComponent, so none of the forwarding
 * members can be used before construction completes. The wrapper holds no other state.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.Win.Internal;
using System.Drawing;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using GrapeCity.ActiveReports.Viewer.Win.Theming;

namespace GrapeCity.ActiveReports.Design.ReportsLibrary
{
	[ToolboxBitmap(typeof(GrapeCity.ActiveReports.Design.Resources.CommonResources), "CommonResources.ReportsLibrary.png")]
	[ToolboxItem(true)]
	[DescriptionResource("Desc_ReportsLibrary")]
	public class ReportsLibrary: UserControl, IObservableColorableControl, IColorableControl, IIconicControl
	{
		/// <summary>
		/// Container created empty in InitializeComponent and disposed in Dispose.
		/// </summary>
		private IContainer components;

		/// <summary>
		/// Inner control that does the library's work; it is assigned only in InitializeComponent
		/// and every forwarding member dereferences it.
		/// </summary>
		private ReportsLibraryControl libraryInternal;

		public ReportsLibrary()
		{
			// Creates libraryInternal; without this call every property and method below would
			// throw a NullReferenceException.
			InitializeComponent();
		}

		[Category("Designer")]
		[DescriptionResource("Desc_ReportsLibrary_ReportDesigner")]
		[ComVisible(false)]
		public Designer ReportDesigner
		{
			get
			{
				return libraryInternal.ReportDesigner;
			}
			set
			{
				// Assigning the designer links the library to it; the wrapper keeps no copy of its
				// own.
				libraryInternal.ReportDesigner = value;
			}
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public IServiceProvider ServiceProvider
		{
			get
			{
				return libraryInternal.ServiceProvider;
			}
			set
			{
				libraryInternal.ServiceProvider = value;
			}
		}

		public void Add(PageReport report, string nodeName)
		{
			libraryInternal.Add(report, nodeName);
		}

		public void Clear()
		{
			libraryInternal.Clear();
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public IReportsLibraryService ReportsLibraryService
		{
			get
			{
				return libraryInternal.ReportsLibraryService;
			}
			set
			{
				libraryInternal.ReportsLibraryService = value;
			}
		}

		#region IObservableColorableControl

		[EditorBrowsable(EditorBrowsableState.Never)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Browsable(false)]
		public Action ColorsChanged { get => ((IObservableColorableControl)libraryInternal).ColorsChanged; set => ((IObservableColorableControl)libraryInternal).ColorsChanged = value; }

		[EditorBrowsable(EditorBrowsableState.Never)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Browsable(false)]
		public Action<IColorableControl> ReApplyColors { get => ((IColorableControl)libraryInternal).ReApplyColors; set => ((IColorableControl)libraryInternal).ReApplyColors = value; }

		[EditorBrowsable(EditorBrowsableState.Never)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Browsable(false)]
		public Func<Bitmap, Color, Bitmap> InvertIcon { get => ((IIconicControl)libraryInternal).InvertIcon; set => ((IIconicControl)libraryInternal).InvertIcon = value; }

		[Browsable(false)]
		[EditorBrowsable(EditorBrowsableState.Never)]
		public IEnumerable<IColorableControl> GetChildControls()
		{
			// Returns the inner control's children, so theming walks past this wrapper to the real
			// controls.
			return ((IColorableControl)libraryInternal).GetChildControls();
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		[Browsable(false)]
		public IEnumerable<ColorableElement> GetElements()
		{
			return ((IColorableControl)libraryInternal).GetElements();
		}
		#endregion

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		/// <param name="disposing">true if disposing</param>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				// Guards against a Dispose that runs before InitializeComponent has set
				// components.
				if (components != null) 
				{
					components.Dispose();
				}
			}
			// The base Control.Dispose also disposes child controls, which includes
			// libraryInternal because InitializeComponent added it to Controls.
			base.Dispose( disposing );
		}

		#region Component Designer generated code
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
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
			this.Controls.Add(this.libraryInternal);
			this.Name = "ReportsLibrary";
			this.Size = new System.Drawing.Size(253, 211);
			this.libraryInternal.ResumeLayout(false);
			this.ResumeLayout(false);
		}

		#endregion
	}
}
