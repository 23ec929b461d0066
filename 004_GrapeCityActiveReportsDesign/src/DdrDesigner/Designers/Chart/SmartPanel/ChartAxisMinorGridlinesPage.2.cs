/*
 * Builds a smart-panel page for the minor gridlines of the selected chart axis, following the same
 * layout as the major-gridline page. A toggle bound to MinorGridLines.ShowGridLines controls
 * whether the MinorInterval editor, the MinorTickMarks editor and the gridline border-style editor
 * are enabled. Construction creates and adds the controls, then calls UpdateUI. Toggle changes
 * after setup call UpdateUI again. OnSelectedAxisChanged points each existing editor at the new
 * axis and refreshes the enabled state.
 */
using System;
using System.Windows.Forms;

using ARDesigner = GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Chart;
using GrapeCity.ActiveReports.Design.Resources;
using axLineFormat = GrapeCity.ActiveReports.Rdl.Schema.LineFormat;

using GrapeCity.ActiveReports.Design.Chart.Internal;

using GrapeCity.ActiveReports.Design.DdrDesigner.Extensibility;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.ExpressionBuilder;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using GrapeCity.ActiveReports.Design.PageDesigner;
using GrapeCity.ActiveReports.Design.Extensibility.UI;
using GrapeCity.ActiveReports.Design.Win.Internal.EventArgs;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.ComponentModel;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Chart.Data;
using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.ActiveReports.Design.DdrDesigner.ComponentModel;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Chart.SmartPanel
{
	/// <summary>
	/// The page for editing the axis minor gridlines
	/// </summary>
	internal class ChartAxisMinorGridlinesPage : ChartAxisPageBase
	{
		public ChartAxisMinorGridlinesPage(ARDesigner::ChartDesigner designer) : this(designer, false)
		{
		}

		public ChartAxisMinorGridlinesPage(ARDesigner::ChartDesigner designer, bool valueAxisForCategory)
			: base(designer, valueAxisForCategory, "MinorGridLines_Panel")
		{
			InitializeComponent();
			// This call depends on InitializeComponent having created the toggle and the three
			// editors it enables or disables.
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
			StyleDesigner styleMinGridLine = new StyleDesigner(SelectedAxis.MinorGridLines.Style, this.Chart)
			{
				Site = this.Chart.Site
			};

			_styleBorderEditor = new Services.UI.DesignerActionUI.Controls.StyleBorderEditor(this.ServiceProvider, styleMinGridLine, this.Chart);

			_typedValueShowGridLines = new Services.UI.DesignerActionUI.Controls.TypedValueEditor(this.ServiceProvider
				, LayoutStyle.NoLabel
				, ChartAxesSmartPanel.ChartAxisShowMinorGridlinesLabel
				, SelectedAxis.MinorGridLines
				, "ShowGridLines"
				);

			_typedValueInterval = new Services.UI.DesignerActionUI.Controls.TypedValueEditor(this.ServiceProvider
				, LayoutStyle.LabelAbove
				, ChartAxesSmartPanel.ChartAxisGridlineIntervalLabel
				, SelectedAxis
				, "MinorInterval");

			_typedValueTickMark = new Services.UI.DesignerActionUI.Controls.TypedValueEditor(this.ServiceProvider
				, LayoutStyle.LabelAbove
				, ChartAxesSmartPanel.ChartAxisTickMarkLabel
				, SelectedAxis, "MinorTickMarks");

			_headingLabel = new Services.UI.DesignerActionUI.Controls.ChildPanelHeadingLabel(this.ServiceProvider);

			using (new Controls.SuspendLayoutTransaction(this))
			{
				Controls.Clear();

				this._headingLabel.Text = ChartAxesSmartPanel.AxisMinorGridlinesTitle;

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
			// During InitializeComponent the flag is false, so value changes raised while controls
			// are being built do not reach UpdateUI.
			if ( _isInitialized )
				UpdateUI();
		} //end OnShowGridLinesValueChanged

		/// <summary>
		/// Updates the UI to reflect custom values
		/// </summary>
		private void UpdateUI()
		{
			// The cast requires the toggle to hold a bool. For example, unchecking it sets Enabled
			// to false on the interval, tick-mark and style editors, and checking it enables all
			// three again.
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
				// Any axis that is not the X axis gets the Y-axis minor-gridlines context.
				if ( IsXAxis == false )
					return SmartPanelContexts.ChartYAxisSPMinorGridLinesContext;
				return SmartPanelContexts.ChartXAxisSPMinorGridLinesContext;
			}
		} //end UserContext

		/// <summary>
		/// Called when the selected axis changes
		/// </summary>
		protected override void OnSelectedAxisChanged()
		{
			StyleDesigner styleMinGridLine = new StyleDesigner(SelectedAxis.MinorGridLines.Style, this.Chart)
			{
				Site = this.Chart.Site
			};

			// The style editor is rebound to a new StyleDesigner that wraps the new axis's
			// minor-gridline style and is sited like the one from InitializeComponent.
			_styleBorderEditor.RebindStyle(styleMinGridLine);
			_typedValueShowGridLines.ComponentProperty = ComponentProperty.Create(SelectedAxis.MinorGridLines, "ShowGridLines");
			_typedValueInterval.ComponentProperty = ComponentProperty.Create(SelectedAxis, "MinorInterval");
			_typedValueTickMark.ComponentProperty = ComponentProperty.Create(SelectedAxis, "MinorTickMarks");
			// The newly selected axis may hide its minor gridlines, so the dependent editors are
			// enabled or disabled again to match.
			UpdateUI();
		} //end OnSelectedAxisChanged
		#endregion
	} //end class ChartAxisMinorGridlinesPage
} //end namespace
