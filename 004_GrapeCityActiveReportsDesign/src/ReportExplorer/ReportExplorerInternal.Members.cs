using System;
using System.Collections.Generic;
using System.ComponentModel;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.ActiveReports.Viewer.Win.Theming;

namespace GrapeCity.ActiveReports.Design.ReportExplorer
{
	using ExplorerModel = GrapeCity.ActiveReports.Design.Win.Internal.ReportExplorerBase;

	/// <summary>
	/// The fields and members of <see cref="ReportExplorerInternal"/> that its derived explorers
	/// (ReportExplorer, FlatReportExplorer) fill in or override: the tree and its model, the toolbar
	/// hooks, and the colorable members.
	/// </summary>
	public abstract partial class ReportExplorerInternal
	{
		internal ExplorerTreeControl explorer;
		private ExplorerModel _model;
		private ReportTypeChangingContext _reportTypeChangingContext;

		private struct ReportTypeChangingContext
		{
			public bool ReportTypeChangingInProgress;
			public bool UpdateRequested;
			public bool Enabled;
			public bool ContentsVisible;
		}

		/// <summary>
		/// Returns the collection of properties of the colorable elements of the control.
		/// </summary>
		[Browsable(false), EditorBrowsable(EditorBrowsableState.Never)]
		public abstract IEnumerable<ColorableElement> GetElements();

		/// <summary>
		/// Lets the parent explorer ask the control to reapply its colors.
		/// </summary>
		[Browsable(false), EditorBrowsable(EditorBrowsableState.Never), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public Action<IColorableControl> ReApplyColors { get; set; }

		/// <summary>
		/// Raised when the colors of the colorable elements change.
		/// </summary>
		[Browsable(false), EditorBrowsable(EditorBrowsableState.Never), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public Action ColorsChanged { get; set; }

		internal abstract void InitializeToolbar();
		internal abstract void SetToolbarVisibility(bool visible);
		internal abstract void SetAddDataSourceMenuVisibility(bool visible);
		internal abstract void SetAddParameterMenuVisibility(bool visible);
		internal abstract void SetAddSlicerMenuVisibility(bool visible);
		internal abstract void UpdateToolbarCommandsAction();
		internal abstract ReportExplorerPresenter CreateARModel(CredentialsService credentialsService, IUIThreadInvokerFactory factory);
		internal abstract ReportExplorer2 CreateDDRModel(CredentialsCache2 credentialsCache);
	}
}
