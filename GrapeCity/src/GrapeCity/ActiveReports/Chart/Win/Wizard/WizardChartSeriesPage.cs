/*
 * Hosts the wizard page where the user picks a chart series, edits its name, type and field
 * bindings, and types in point values by hand. The constructor builds the controls, applies
 * localized texts, groups the five binding rows into bindPanels and creates the DataTable behind
 * the point grid. Edits in that table flow back into the selected series through the ColumnChanged
 * and RowDeleting handlers. The fields below hold the selected series, its config and the flags
 * that coordinate the tab switches with rebuilding the grid.
 */
namespace GrapeCity.ActiveReports.Chart.Win.Wizard
{
	using System.Data;
	using System.Drawing;
	using System.ComponentModel;
	using System.Windows.Forms;

	using GrapeCity.ActiveReports.Chart.Win.Dpi;
	using GrapeCity.ActiveReports.Chart.Win.Globalization;
	
    /// <summary>
	/// Provides the controls for managing series
	/// </summary>
    internal partial class WizardChartSeriesPage : System.Windows.Forms.UserControl, IWizardAware
    {
        /// <summary>
        /// Width of the X column for XY series and of every Y column in the point grid; the label
        /// column of a non-XY series uses 80 instead.
        /// </summary>
        private const int DEFAULT_COLUMN_WIDTH = 40;

        public WizardChartSeriesPage()
        {
            // Must run first, because the font, localization and bindPanels below all touch
            // controls it creates.
            this.InitializeComponent();
            this.Font = DefaultFontFactory.DefaultWinFormsFont;
            // Overwrites the texts and tooltips that InitializeComponent set from resources.
            this.LocalizeComponent();
            // Row order is X, Y1, Y2, Y3, Y4, matching the labels set in LocalizeComponent, not
            // the designer's add order of 1, 4, 3, 2, 5.
            this.bindPanels = new SeriesBindingHelper.SeriesRow[]
            {
                new SeriesBindingHelper.SeriesRow(panelBind1, labelBindValue1, comboBoxBind1),
                new SeriesBindingHelper.SeriesRow(panelBind2, labelBindValue2, comboBoxBind2),
                new SeriesBindingHelper.SeriesRow(panelBind3, labelBindValue3, comboBoxBind3),
                new SeriesBindingHelper.SeriesRow(panelBind4, labelBindValue4, comboBoxBind4),
                new SeriesBindingHelper.SeriesRow(panelBind5, labelBindValue5, comboBoxBind5)
            };
            // Every binding row starts hidden; this class never sets them visible again itself.
            foreach (SeriesBindingHelper.SeriesRow pnl in this.bindPanels)
                pnl.Panel.Visible = false;
            this.pointDataTable = new DataTable("DataPointsTable");
            // A cell edit writes back into the point the row's Index names, and adds a new point
            // first when Index is DBNull, as it is for a row typed into the grid.
            this.pointDataTable.ColumnChanged += new DataColumnChangeEventHandler(this.PointData_OnColumnChanged);
            // On delete, the matching point is removed and every later row's Index drops by one,
            // so row 5 of 6 becomes 4 once row 2 goes.
            this.pointDataTable.RowDeleting += new DataRowChangeEventHandler(this.PointData_OnRowDeleted);
            // Stays disabled until the first selection event from seriesColEdit enables it.
            this.tabControl1.Enabled = false;
        }

        private void LocalizeComponent()
        {
			this.pnlSeriesCollection.Text = Globalization.strings.Wizard_MemberControl_PanelText;
			this.labelBindValue1.Text = Globalization.strings.Wizard_MemberControl_ValueX;
			this.labelBindValue2.Text = Globalization.strings.Wizard_MemberControl_ValueY1;
			this.labelBindValue3.Text = Globalization.strings.Wizard_MemberControl_ValueY2;
			this.labelBindValue4.Text = Globalization.strings.Wizard_MemberControl_ValueY3;
			this.labelBindValue5.Text = Globalization.strings.Wizard_MemberControl_ValueY4;
			this.panelDataBinding.Text = Globalization.strings.Wizard_MemberControl_PointValues;
			this.labelSeriesName.Text = Globalization.strings.Wizard_MemberControl_SeriesName;
			this.lblSeriesChartType.Text = Globalization.strings.Wizard_MemberControl_SeriesChartType;
			this.pnlSeriesDetail.Text = Globalization.strings.Wizard_MemberControl_PropertiesPanelText;
			this.pnlDataSource.Text = Globalization.strings.Wizard_MemberControl_DatasourcePanelText;
			this.tabPageCommon.Text = Globalization.strings.Wizard_MemberControl_PageCommon;
			this.tabPagePointData.Text = Globalization.strings.Wizard_MemberControl_DataPoints;
			this.toolTip1.SetToolTip(this.cboSeriesChartType, Globalization.strings.Wizard_MemberControl_SeriesChartType_Hint);
			this.toolTip1.SetToolTip(this.textBoxSeriesName, Globalization.strings.Wizard_MemberControl_SeriesName_Hint);
		}

		#region Private members

		private GrapeCity.ActiveReports.Chart.Win.Designer.Controls.TabControlEx tabControl1;
		private System.ComponentModel.IContainer components;
		private GrapeCity.ActiveReports.Chart.Win.Designer.Controls.FlatTextBox textBoxSeriesName;
		private System.Windows.Forms.Label labelSeriesName;
		private System.Windows.Forms.TabPage tabPageCommon;
		private System.Windows.Forms.TabPage tabPagePointData;
		private System.Windows.Forms.DataGridView dataGridPointData;
		private System.Windows.Forms.ToolTip toolTip1;
		private GrapeCity.ActiveReports.Chart.Win.Designer.Controls.YaPanel panelDataBinding;
		private System.Windows.Forms.Label labelVerticalGap2;
		private GrapeCity.ActiveReports.Chart.Win.Designer.Controls.YaPanel pnlDataSource;
		private WizardDataSourceEdit dsEdit;
        private System.Windows.Forms.Panel pnlFill;
        private System.Windows.Forms.Panel pnlSeries;
        private GrapeCity.ActiveReports.Chart.Win.Designer.Controls.YaPanel pnlSeriesCollection;
        private GrapeCity.ActiveReports.Chart.Win.Designer.Controls.YaPanel pnlSeriesDetail;
        private System.Windows.Forms.Label lblSeriesChartType;
        private GrapeCity.ActiveReports.Chart.Win.Designer.Controls.FlatComboBox cboSeriesChartType;
        private System.Windows.Forms.Label lblVSep;
        private GrapeCity.ActiveReports.Chart.Win.Designer.CollectionEditor seriesColEdit;
        private System.Windows.Forms.Label lblSplit1;
        private System.Windows.Forms.Label lblSplit2;
        private System.Windows.Forms.Panel panelBind1;
        private GrapeCity.ActiveReports.Chart.Win.Designer.Controls.FlatComboBox comboBoxBind1;
        private System.Windows.Forms.Label labelBindValue1;
        private System.Windows.Forms.Panel panelBind4;
        private GrapeCity.ActiveReports.Chart.Win.Designer.Controls.FlatComboBox comboBoxBind4;
        private System.Windows.Forms.Label labelBindValue4;
        private System.Windows.Forms.Panel panelBind3;
        private GrapeCity.ActiveReports.Chart.Win.Designer.Controls.FlatComboBox comboBoxBind3;
        private System.Windows.Forms.Label labelBindValue3;
        private System.Windows.Forms.Panel panelBind2;
        private GrapeCity.ActiveReports.Chart.Win.Designer.Controls.FlatComboBox comboBoxBind2;
        private System.Windows.Forms.Label labelBindValue2;
        private System.Windows.Forms.Panel panelBind5;
        private GrapeCity.ActiveReports.Chart.Win.Designer.Controls.FlatComboBox comboBoxBind5;
        private System.Windows.Forms.Label labelBindValue5;
        private System.Windows.Forms.Panel panelDataBindContainer;
        private WizardForm wizardForm;
        private Series currentSeries;
        /// <summary>
        /// Null when no series is selected. Its RequiredSeriesCount and IsXY size the grid: an XY
        /// config with a count of 3 gives columns X, Y, Y_2 and the hidden Index.
        /// </summary>
        private ChartTypeConfig seriesConfig;
        private DataTable pointDataTable;
        /// <summary>
        /// Set when the grid rebuild is postponed because the Data Points tab is not showing; the
        /// next tab switch rebuilds the grid and clears it.
        /// </summary>
        private bool isPointDataDisplayDelayed;
        private SeriesBindingHelper.SeriesRow[] bindPanels;
        /// <summary>
        /// Compared with the selected series' type so that field combo boxes are refilled only when
        /// that type changes.
        /// </summary>
        private ChartType membersChartType = (ChartType)(-1);
        /// <summary>
        /// Compared with the wizard's current chart type so that cboSeriesChartType is refilled
        /// only when that type changes.
        /// </summary>
        private WizardChartType lastChartType = (WizardChartType)(-1);

        /// <summary>
        /// True while a new selection fills the controls, so the chart type combo's change handler
        /// does not reapply defaults to the series.
        /// </summary>
        private bool isSelectionChanging;
        #endregion
    }
}
