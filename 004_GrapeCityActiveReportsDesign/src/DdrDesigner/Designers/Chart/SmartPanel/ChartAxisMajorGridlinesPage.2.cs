/*
 * Builds a smart-panel page that edits the major gridlines of the selected chart axis. It holds a
 * show/hide toggle bound to MajorGridLines.ShowGridLines, editors for the axis's MajorInterval and
 * MajorTickMarks, and a border-style editor over the gridline style. The constructor creates the
 * controls and then calls UpdateUI, which enables the other three editors only while the toggle is
 * on. Later toggle changes re-run UpdateUI. When the axis changes, OnSelectedAxisChanged rebinds
 * the existing editors rather than rebuilding them.
 */
using GrapeCity.ActiveReports.Design.Chart.Internal;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Chart.Data;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.ExpressionBuilder;
using GrapeCity.ActiveReports.Design.DdrDesigner.Extensibility;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.ComponentModel;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using GrapeCity.ActiveReports.Design.Extensibility.UI;
using GrapeCity.ActiveReports.Design.PageDesigner;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.Design.Win.Internal.EventArgs;
using GrapeCity.ActiveReports.PageReportModel;
using System;
using System.Windows.Forms;
using rl = GrapeCity.ActiveReports.Rdl.Schema;
using ARDesigner = GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Chart;
using GrapeCity.ActiveReports.Design.Win.Internal;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Chart.SmartPanel
{
	/// <summary>
	/// The page for editing the axis major gridlines
	/// </summary>
	internal class ChartAxisMajorGridlinesPage : ChartAxisPageBase
	{
		public ChartAxisMajorGridlinesPage(ARDesigner::ChartDesigner designer) : this(designer, false)
		{
		}

		public ChartAxisMajorGridlinesPage(ARDesigner::ChartDesigner designer, bool valueAxisForCategory)
			: base(designer, valueAxisForCategory, "MajorGridLines_Panel")
		{
			InitializeComponent();
			// UpdateUI must run after InitializeComponent, because it reads the toggle and sets
			// the enabled state of editors that InitializeComponent creates.
			UpdateUI();
		}

		#region Private Methods
		/// <summary>
		/// Creates all the controls and populates this panel
		/// </summary>
		private void InitializeComponent()
		{
			_isInitialized = false;

			// Line Type
			StyleDesigner styleMajGridLine = new StyleDesigner(SelectedAxis.MajorGridLines.Style, this.Chart)
			{
				Site = this.Chart.Site
			};

			_styleBorderEditor = new Services.UI.DesignerActionUI.Controls.StyleBorderEditor(this.ServiceProvider, styleMajGridLine, this.Chart);

			_typedValueShowGridLines = new Services.UI.DesignerActionUI.Controls.TypedValueEditor(this.ServiceProvider
				, LayoutStyle.NoLabel
				, ChartAxesSmartPanel.ChartAxisShowMajorGridlinesLabel
				, SelectedAxis.MajorGridLines
				, "ShowGridLines");

			_typedValueInterval = new Services.UI.DesignerActionUI.Controls.TypedValueEditor(this.ServiceProvider
				, LayoutStyle.LabelAbove
				, ChartAxesSmartPanel.ChartAxisGridlineIntervalLabel
				, SelectedAxis
				, "MajorInterval");

			_typedValueTickMark = new Services.UI.DesignerActionUI.Controls.TypedValueEditor(this.ServiceProvider
				, LayoutStyle.LabelAbove
				, ChartAxesSmartPanel.ChartAxisTickMarkLabel
				, SelectedAxis, "MajorTickMarks");

			_headingLabel = new Services.UI.DesignerActionUI.Controls.ChildPanelHeadingLabel(this.ServiceProvider);

			using (new Controls.SuspendLayoutTransaction(this))
			{
				Controls.Clear();

				this._headingLabel.Text = ChartAxesSmartPanel.AxisMajorGridlinesTitle;

				this._typedValueShowGridLines.ValueChanged += new EventHandler(OnShowGridLinesValueChanged);

				Controls.Add(_headingLabel);
				Controls.Add(_typedValueShowGridLines);
				Controls.Add(_typedValueInterval);
				Controls.Add(_styleBorderEditor);
				Controls.Add(_typedValueTickMark);

			} //end using

			_isInitialized = true;
		} //end InitializeComponent
		#endregion

		#region Event Handling
		private void OnShowGridLinesValueChanged( object? sender, EventArgs e )
		{
			// The flag stays false until InitializeComponent finishes wiring the controls, so any
			// change raised during setup is ignored; the constructor then calls UpdateUI itself.
			if ( _isInitialized )
				UpdateUI();
		} //end OnShowGridLinesValueChanged

		/// <summary>
		/// Updates the UI to reflect custom values
		/// </summary>
		private void UpdateUI()
		{
			// The toggle value is cast directly, so it must hold a bool. When it is false, all
			// three dependent editors are disabled but keep their values.
			bool showGridLines = (bool)_typedValueShowGridLines.Value;
			_typedValueInterval.Enabled = showGridLines;
			_typedValueTickMark.Enabled = showGridLines;
			_styleBorderEditor.Enabled = showGridLines;
		} //end UpdateUI
		#endregion

		#region Public and Protected Methods

		/// <summary>
		/// Gets the user context of this page
		/// </summary>
		public override Guid UserContext
		{
			get
			{
				if ( IsXAxis == false )
					return SmartPanelContexts.ChartYAxisSPMajorGridLinesContext;
				return SmartPanelContexts.ChartXAxisSPMajorGridLinesContext;
			}
		} //end UserContext

		/// <summary>
		/// Called when the selected axis changes
		/// </summary>
		protected override void OnSelectedAxisChanged()
		{
			StyleDesigner styleMajGridLine = new StyleDesigner(SelectedAxis.MajorGridLines.Style, this.Chart)
			{
				Site = this.Chart.Site
			};

			_styleBorderEditor.RebindStyle(styleMajGridLine);
			// Only the bound properties change, and the controls stay in place, so the
			// ValueChanged handler attached in InitializeComponent remains in effect.
			_typedValueShowGridLines.ComponentProperty = ComponentProperty.Create(SelectedAxis.MajorGridLines, "ShowGridLines");
			_typedValueInterval.ComponentProperty = ComponentProperty.Create(SelectedAxis, "MajorInterval");
			_typedValueTickMark.ComponentProperty = ComponentProperty.Create(SelectedAxis, "MajorTickMarks");
			// The newly selected axis may have a different ShowGridLines value, so the enabled
			// state is recomputed.
			UpdateUI();
		} //end OnSelectedAxisChanged
		#endregion
	} //end class ChartAxisMajorGridlinesPage
} //end namespace
