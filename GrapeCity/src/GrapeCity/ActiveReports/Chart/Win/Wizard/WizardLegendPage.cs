/*
 * Edits the first legend of the wizard's preview chart: whether it shows, where it sits, whether
 * it docks inside, its grid layout counts, and its header and footer text. InitializeComponent
 * builds the controls, the constructor localizes them and fills the position list, and then the
 * WizardForm setter loads the legend's current values into the controls. Each control's change
 * handler writes straight back to the legend, so loading values can itself raise those writes. The
 * grid layout radio buttons reset both count spinners, so a layout style must be chosen before the
 * stored counts are restored.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using GrapeCity.ActiveReports.Chart.Win.Designer.Controls;
using GrapeCity.ActiveReports.Chart.Win.Dpi;

namespace GrapeCity.ActiveReports.Chart.Win.Wizard
{
	internal class WizardLegendPage : UserControl, Internal2.IWizardDatasourceListener
	{
		private CheckBox checkBoxDisplayLegend;
		private RadioButton rbStyleColumn;
		private RadioButton rbStyleRow;
		private RadioButton rbStyleTable;
		private FlatNumericUpDown nudRows;
		private FlatNumericUpDown nudColumns;
		private CheckBox checkBoxLegendInside;
		private System.ComponentModel.Container components = null;
		private YaPanel panelSeriesCollection;
		private FlatTextBox textBoxTitle;
		private FlatTextBox textBoxFooter;
		private Panel panelCommonProp;
		private GrapeCity.ActiveReports.Chart.Win.Designer.Toolbars.ToolBarFont toolBarFontLabels;
		private GrapeCity.ActiveReports.Chart.Win.Designer.Toolbars.ToolBarFont toolBarFontTitle;
		private GrapeCity.ActiveReports.Chart.Win.Designer.Toolbars.ToolBarFont toolBarFontFooter;
		private Label labelGap1;
		private Label labelGap2;
		private FlatComboBox comboBoxPosition;
		private YaPanel yaPanelPosition;
		private YaPanel yaPanelGridLayout;
		private Label lblRows;
		private Label lblCols;
		private YaPanel pnlLabels;
		private Label lblFont;
		private Panel pnlLayout;
		/// <summary>
		/// Null until the WizardForm setter assigns it.
		/// </summary>
		private Legend _legend;

		public WizardLegendPage()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();

			// This is set after InitializeComponent so it overrides the font loaded from
			// resources.
			this.Font = DefaultFontFactory.DefaultWinFormsFont;
			
			LocalizeComponent();

			// Clearing drops any items the resources loaded, so the list holds exactly these nine
			// entries.
			comboBoxPosition.Items.Clear();
			Alignment[] aligns =
                {
				Alignment.TopLeft,
				Alignment.Top,
				Alignment.TopRight,
				Alignment.Left,
				Alignment.Center,
				Alignment.Right,
				Alignment.BottomLeft,
				Alignment.Bottom,
				Alignment.BottomRight
			};

			// The nine positions are listed row by row, top-left to bottom-right.
			foreach(var align in aligns)
			{
				comboBoxPosition.Items.Add(new GridSelection.ChartCollectionHelper.LocalizableListItem(align, typeof(Alignment)));
			}
			
		}

		/// <summary>
		/// Runs after InitializeComponent, so these strings replace the captions that
		/// ApplyResources set.
		/// </summary>
		private void LocalizeComponent()
		{
			checkBoxDisplayLegend.Text = Globalization.strings.displayLegend;
			lblCols.Text = Globalization.strings.columns;
			rbStyleRow.Text = Globalization.strings.rowGridLayout;
			rbStyleTable.Text = Globalization.strings.tableGridLayout;
			lblRows.Text = Globalization.strings.rows;
			rbStyleColumn.Text = Globalization.strings.colGridLayout;
			yaPanelGridLayout.Text = Globalization.strings.gridLayout;
			checkBoxLegendInside.Text = Globalization.strings.dockInside;
			yaPanelPosition.Text = Globalization.strings.position;
			panelSeriesCollection.Text = Globalization.strings.titles;
			lblFont.Text = Globalization.strings.font;
			pnlLabels.Text = Globalization.strings.labels;
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Component Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(WizardLegendPage));
			this.checkBoxDisplayLegend = new System.Windows.Forms.CheckBox();
			this.panelCommonProp = new System.Windows.Forms.Panel();
			this.pnlLayout = new System.Windows.Forms.Panel();
			this.labelGap1 = new System.Windows.Forms.Label();
			this.labelGap2 = new System.Windows.Forms.Label();
			this.yaPanelGridLayout = new GrapeCity.ActiveReports.Chart.Win.Designer.Controls.YaPanel();
			this.lblCols = new System.Windows.Forms.Label();
			this.rbStyleRow = new System.Windows.Forms.RadioButton();
			this.rbStyleTable = new System.Windows.Forms.RadioButton();
			this.lblRows = new System.Windows.Forms.Label();
			this.nudRows = new GrapeCity.ActiveReports.Chart.Win.Designer.Controls.FlatNumericUpDown();
			this.nudColumns = new GrapeCity.ActiveReports.Chart.Win.Designer.Controls.FlatNumericUpDown();
			this.rbStyleColumn = new System.Windows.Forms.RadioButton();
			this.yaPanelPosition = new GrapeCity.ActiveReports.Chart.Win.Designer.Controls.YaPanel();
			this.comboBoxPosition = new GrapeCity.ActiveReports.Chart.Win.Designer.Controls.FlatComboBox();
			this.checkBoxLegendInside = new System.Windows.Forms.CheckBox();
			this.panelSeriesCollection = new GrapeCity.ActiveReports.Chart.Win.Designer.Controls.YaPanel();
			this.toolBarFontTitle = new GrapeCity.ActiveReports.Chart.Win.Designer.Toolbars.ToolBarFont();
			this.textBoxTitle = new GrapeCity.ActiveReports.Chart.Win.Designer.Controls.FlatTextBox();
			this.toolBarFontFooter = new GrapeCity.ActiveReports.Chart.Win.Designer.Toolbars.ToolBarFont();
			this.textBoxFooter = new GrapeCity.ActiveReports.Chart.Win.Designer.Controls.FlatTextBox();
			this.pnlLabels = new GrapeCity.ActiveReports.Chart.Win.Designer.Controls.YaPanel();
			this.lblFont = new System.Windows.Forms.Label();
			this.toolBarFontLabels = new GrapeCity.ActiveReports.Chart.Win.Designer.Toolbars.ToolBarFont();
			this.panelCommonProp.SuspendLayout();
			this.pnlLayout.SuspendLayout();
			this.yaPanelGridLayout.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.nudRows)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.nudColumns)).BeginInit();
			this.yaPanelPosition.SuspendLayout();
			this.panelSeriesCollection.SuspendLayout();
			this.pnlLabels.SuspendLayout();
			this.SuspendLayout();
			// 
			// checkBoxDisplayLegend
			// 
			resources.ApplyResources(this.checkBoxDisplayLegend, "checkBoxDisplayLegend");
			this.checkBoxDisplayLegend.Name = "checkBoxDisplayLegend";
			this.checkBoxDisplayLegend.CheckedChanged += new System.EventHandler(this.checkBoxDisplayLegend_CheckedChanged);
			// 
			// panelCommonProp
			// 
			resources.ApplyResources(this.panelCommonProp, "panelCommonProp");
			this.panelCommonProp.BackColor = System.Drawing.Color.Transparent;
			this.panelCommonProp.Controls.Add(this.checkBoxDisplayLegend);
			this.panelCommonProp.Name = "panelCommonProp";
			// 
			// pnlLayout
			// 
			this.pnlLayout.Controls.Add(this.yaPanelGridLayout);
			this.pnlLayout.Controls.Add(this.yaPanelPosition);
			resources.ApplyResources(this.pnlLayout, "pnlLayout");
			this.pnlLayout.Name = "pnlLayout";
			// 
			// labelGap1
			// 
			this.labelGap1.BackColor = System.Drawing.Color.Transparent;
			resources.ApplyResources(this.labelGap1, "labelGap1");
			this.labelGap1.Name = "labelGap1";
			// 
			// labelGap2
			// 
			this.labelGap2.BackColor = System.Drawing.Color.Transparent;
			resources.ApplyResources(this.labelGap2, "labelGap2");
			this.labelGap2.Name = "labelGap2";
			// 
			// yaPanelGridLayout
			// 
			resources.ApplyResources(this.yaPanelGridLayout, "yaPanelGridLayout");
			this.yaPanelGridLayout.BackColor = System.Drawing.Color.AliceBlue;
			this.yaPanelGridLayout.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(89)))), ((int)(((byte)(135)))), ((int)(((byte)(214)))));
			this.yaPanelGridLayout.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.yaPanelGridLayout.BorderWidth = 1;
			this.yaPanelGridLayout.Controls.Add(this.lblCols);
			this.yaPanelGridLayout.Controls.Add(this.rbStyleRow);
			this.yaPanelGridLayout.Controls.Add(this.rbStyleTable);
			this.yaPanelGridLayout.Controls.Add(this.lblRows);
			this.yaPanelGridLayout.Controls.Add(this.nudRows);
			this.yaPanelGridLayout.Controls.Add(this.nudColumns);
			this.yaPanelGridLayout.Controls.Add(this.rbStyleColumn);
			this.yaPanelGridLayout.EndColor = System.Drawing.Color.FromArgb(((int)(((byte)(3)))), ((int)(((byte)(56)))), ((int)(((byte)(147)))));
			this.yaPanelGridLayout.Expandable = false;
			this.yaPanelGridLayout.GradientMode = System.Drawing.Drawing2D.LinearGradientMode.Vertical;
			this.yaPanelGridLayout.Name = "yaPanelGridLayout";
			this.yaPanelGridLayout.PanelState = GrapeCity.ActiveReports.Chart.Win.Designer.Controls.PanelState.Expanded;
			this.yaPanelGridLayout.StartColor = System.Drawing.Color.FromArgb(((int)(((byte)(89)))), ((int)(((byte)(135)))), ((int)(((byte)(214)))));
			this.yaPanelGridLayout.TabStop = false;
			this.yaPanelGridLayout.TitleColor = System.Drawing.Color.White;
			this.yaPanelGridLayout.TitleFont = DefaultFontFactory.GetDefaultWinFormsFont(8f, System.Drawing.FontStyle.Regular);
			// 
			// lblCols
			// 
			this.lblCols.BackColor = System.Drawing.Color.Red;
			resources.ApplyResources(this.lblCols, "lblCols");
			this.lblCols.Name = "lblCols";
			// 
			// rbStyleRow
			// 
			resources.ApplyResources(this.rbStyleRow, "rbStyleRow");
			this.rbStyleRow.Name = "rbStyleRow";
			this.rbStyleRow.CheckedChanged += new System.EventHandler(this.rbStyleRow_CheckedChanged);
			// 
			// rbStyleTable
			// 
			resources.ApplyResources(this.rbStyleTable, "rbStyleTable");
			this.rbStyleTable.Name = "rbStyleTable";
			this.rbStyleTable.CheckedChanged += new System.EventHandler(this.rbStyleTable_CheckedChanged);
			// 
			// lblRows
			// 
			this.lblRows.BackColor = System.Drawing.Color.Red;
			resources.ApplyResources(this.lblRows, "lblRows");
			this.lblRows.Name = "lblRows";
			// 
			// nudRows
			// 
			this.nudRows.BackColor = System.Drawing.Color.Red;
			resources.ApplyResources(this.nudRows, "nudRows");
			this.nudRows.Maximum = new decimal(new int[] {
            10,
            0,
            0,
            0});
			this.nudRows.Name = "nudRows";
			this.nudRows.ValueChanged += new System.EventHandler(this.nudRows_ValueChanged);
			// 
			// nudColumns
			// 
			this.nudColumns.BackColor = System.Drawing.Color.Red;
			resources.ApplyResources(this.nudColumns, "nudColumns");
			this.nudColumns.Maximum = new decimal(new int[] {
            10,
            0,
            0,
            0});
			this.nudColumns.Name = "nudColumns";
			this.nudColumns.ValueChanged += new System.EventHandler(this.nudColumns_ValueChanged);
			// 
			// rbStyleColumn
			// 
			resources.ApplyResources(this.rbStyleColumn, "rbStyleColumn");
			this.rbStyleColumn.Name = "rbStyleColumn";
			this.rbStyleColumn.CheckedChanged += new System.EventHandler(this.rbStyleColumn_CheckedChanged);
			// 
			// yaPanelPosition
			// 
			this.yaPanelPosition.BackColor = System.Drawing.Color.AliceBlue;
			this.yaPanelPosition.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(89)))), ((int)(((byte)(135)))), ((int)(((byte)(214)))));
			this.yaPanelPosition.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.yaPanelPosition.BorderWidth = 1;
			this.yaPanelPosition.Controls.Add(this.comboBoxPosition);
			this.yaPanelPosition.Controls.Add(this.checkBoxLegendInside);
			this.yaPanelPosition.EndColor = System.Drawing.Color.FromArgb(((int)(((byte)(3)))), ((int)(((byte)(56)))), ((int)(((byte)(147)))));
			this.yaPanelPosition.Expandable = false;
			this.yaPanelPosition.GradientMode = System.Drawing.Drawing2D.LinearGradientMode.Vertical;
			resources.ApplyResources(this.yaPanelPosition, "yaPanelPosition");
			this.yaPanelPosition.Name = "yaPanelPosition";
			this.yaPanelPosition.PanelState = GrapeCity.ActiveReports.Chart.Win.Designer.Controls.PanelState.Expanded;
			this.yaPanelPosition.StartColor = System.Drawing.Color.FromArgb(((int)(((byte)(89)))), ((int)(((byte)(135)))), ((int)(((byte)(214)))));
			this.yaPanelPosition.TabStop = false;
			this.yaPanelPosition.TitleColor = System.Drawing.Color.White;
			this.yaPanelPosition.TitleFont = DefaultFontFactory.GetDefaultWinFormsFont(8f, System.Drawing.FontStyle.Regular);
			// 
			// comboBoxPosition
			// 
			resources.ApplyResources(this.comboBoxPosition, "comboBoxPosition");
			this.comboBoxPosition.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.comboBoxPosition.Name = "comboBoxPosition";
			this.comboBoxPosition.SelectedIndexChanged += new System.EventHandler(this.comboBoxPosition_SelectedIndexChanged);
			// 
			// checkBoxLegendInside
			// 
			resources.ApplyResources(this.checkBoxLegendInside, "checkBoxLegendInside");
			this.checkBoxLegendInside.Name = "checkBoxLegendInside";
			this.checkBoxLegendInside.CheckedChanged += new System.EventHandler(this.checkBoxLegendInside_CheckedChanged);
			// 
			// panelSeriesCollection
			// 
			this.panelSeriesCollection.BackColor = System.Drawing.Color.AliceBlue;
			this.panelSeriesCollection.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(89)))), ((int)(((byte)(135)))), ((int)(((byte)(214)))));
			this.panelSeriesCollection.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.panelSeriesCollection.BorderWidth = 1;
			this.panelSeriesCollection.Controls.Add(this.toolBarFontTitle);
			this.panelSeriesCollection.Controls.Add(this.textBoxTitle);
			this.panelSeriesCollection.Controls.Add(this.toolBarFontFooter);
			this.panelSeriesCollection.Controls.Add(this.textBoxFooter);
			resources.ApplyResources(this.panelSeriesCollection, "panelSeriesCollection");
			this.panelSeriesCollection.EndColor = System.Drawing.Color.FromArgb(((int)(((byte)(3)))), ((int)(((byte)(56)))), ((int)(((byte)(147)))));
			this.panelSeriesCollection.Expandable = true;
			this.panelSeriesCollection.GradientMode = System.Drawing.Drawing2D.LinearGradientMode.Vertical;
			this.panelSeriesCollection.Name = "panelSeriesCollection";
			this.panelSeriesCollection.PanelState = GrapeCity.ActiveReports.Chart.Win.Designer.Controls.PanelState.Expanded;
			this.panelSeriesCollection.StartColor = System.Drawing.Color.FromArgb(((int)(((byte)(89)))), ((int)(((byte)(135)))), ((int)(((byte)(214)))));
			this.panelSeriesCollection.TabStop = false;
			this.panelSeriesCollection.TitleColor = System.Drawing.Color.White;
			this.panelSeriesCollection.TitleFont = DefaultFontFactory.GetDefaultWinFormsFont(8f, System.Drawing.FontStyle.Regular);
			// 
			// toolBarFontTitle
			// 
			resources.ApplyResources(this.toolBarFontTitle, "toolBarFontTitle");
			this.toolBarFontTitle.IsStyleAvailable = false;
			this.toolBarFontTitle.Name = "toolBarFontTitle";
			// 
			// textBoxTitle
			// 
			resources.ApplyResources(this.textBoxTitle, "textBoxTitle");
			this.textBoxTitle.Name = "textBoxTitle";
			this.textBoxTitle.TextChanged += new System.EventHandler(this.textBoxTitle_TextChanged);
			// 
			// toolBarFontFooter
			// 
			resources.ApplyResources(this.toolBarFontFooter, "toolBarFontFooter");
			this.toolBarFontFooter.IsStyleAvailable = false;
			this.toolBarFontFooter.Name = "toolBarFontFooter";
			// 
			// textBoxFooter
			// 
			resources.ApplyResources(this.textBoxFooter, "textBoxFooter");
			this.textBoxFooter.Name = "textBoxFooter";
			this.textBoxFooter.TextChanged += new System.EventHandler(this.textBoxFooter_TextChanged);
			// 
			// pnlLabels
			// 
			this.pnlLabels.BackColor = System.Drawing.Color.AliceBlue;
			this.pnlLabels.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(89)))), ((int)(((byte)(135)))), ((int)(((byte)(214)))));
			this.pnlLabels.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.pnlLabels.BorderWidth = 1;
			this.pnlLabels.Controls.Add(this.lblFont);
			this.pnlLabels.Controls.Add(this.toolBarFontLabels);
			resources.ApplyResources(this.pnlLabels, "pnlLabels");
			this.pnlLabels.EndColor = System.Drawing.Color.FromArgb(((int)(((byte)(3)))), ((int)(((byte)(56)))), ((int)(((byte)(147)))));
			this.pnlLabels.Expandable = true;
			this.pnlLabels.GradientMode = System.Drawing.Drawing2D.LinearGradientMode.Vertical;
			this.pnlLabels.Name = "pnlLabels";
			this.pnlLabels.PanelState = GrapeCity.ActiveReports.Chart.Win.Designer.Controls.PanelState.Expanded;
			this.pnlLabels.StartColor = System.Drawing.Color.FromArgb(((int)(((byte)(89)))), ((int)(((byte)(135)))), ((int)(((byte)(214)))));
			this.pnlLabels.TabStop = false;
			this.pnlLabels.TitleColor = System.Drawing.Color.White;
			this.pnlLabels.TitleFont = DefaultFontFactory.GetDefaultWinFormsFont(8f, System.Drawing.FontStyle.Regular);
			// 
			// lblFont
			// 
			resources.ApplyResources(this.lblFont, "lblFont");
			this.lblFont.Name = "lblFont";
			// 
			// toolBarFontLabels
			// 
			resources.ApplyResources(this.toolBarFontLabels, "toolBarFontLabels");
			this.toolBarFontLabels.IsStyleAvailable = false;
			this.toolBarFontLabels.Name = "toolBarFontLabels";
			// 
			// WizardLegendPage
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.Controls.Add(this.pnlLayout);
			this.Controls.Add(this.labelGap2);
			this.Controls.Add(this.panelSeriesCollection);
			this.Controls.Add(this.labelGap1);
			this.Controls.Add(this.pnlLabels);
			this.Controls.Add(this.panelCommonProp);
			this.Name = "WizardLegendPage";
			this.panelCommonProp.ResumeLayout(false);
			this.panelCommonProp.PerformLayout();
			this.pnlLayout.ResumeLayout(false);
			this.yaPanelGridLayout.ResumeLayout(false);
			this.yaPanelGridLayout.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.nudRows)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.nudColumns)).EndInit();
			this.yaPanelPosition.ResumeLayout(false);
			this.yaPanelPosition.PerformLayout();
			this.panelSeriesCollection.ResumeLayout(false);
			this.panelSeriesCollection.PerformLayout();
			this.pnlLabels.ResumeLayout(false);
			this.pnlLabels.PerformLayout();
			this.ResumeLayout(false);
			this.PerformLayout();

		}
		#endregion

		public WizardForm WizardForm
		{
			set
			{
				// Only the first legend of the preview chart is edited. The page has nothing to
				// work on until this setter runs, and every handler below dereferences _legend.
				_legend = (value as WizardForm).PreviewControl.Legends[0];

				toolBarFontLabels.InitFrom(_legend.LabelsFont);
				toolBarFontTitle.InitFrom(_legend.Header);
				toolBarFontFooter.InitFrom(_legend.Footer);

				// Setting Text raises TextChanged only if the box's text differs. When it does,
				// the handler also recomputes the header's or footer's Visible from whether the
				// text is empty.
				textBoxTitle.Text = _legend.Header.Text;
				textBoxFooter.Text = _legend.Footer.Text;

				// Raises CheckedChanged only when the state changes, and that handler writes the
				// same value back.
				checkBoxDisplayLegend.Checked = _legend.Visible;
				comboBoxPosition.SelectedItem = new GridSelection.ChartCollectionHelper.LocalizableListItem(_legend.Alignment, typeof(Alignment));
				checkBoxLegendInside.Checked = _legend.DockInsideArea;

				// The radio check below runs the style handlers, which reset both counts, so the
				// stored counts are kept here and restored afterwards.
				int rows = _legend.GridLayout.Rows;
				int columns = _legend.GridLayout.Columns;

				// A nonzero column count takes precedence over rows. With both at zero the layout
				// is treated as a table.
				if (columns != 0)
					rbStyleColumn.Checked = true;
				else if (rows != 0)
					rbStyleRow.Checked = true;
				else
					rbStyleTable.Checked = true;

				// Setting Value raises ValueChanged, which writes the count back to the legend.
				nudRows.Value = rows;
				// Example: a legend stored with 3 rows and 0 columns checks rbStyleRow. If that
				// changes the check, its handler sets rows to 1 and columns to 0. Assigning 3 then
				// fires ValueChanged, which writes 3 back to the legend. Both spinners have a
				// Maximum of 10, so a stored count above 10 makes these assignments throw.
				nudColumns.Value = columns;
			}
		}

		public void OnDatasourceChanged()
		{
			
		}

		private void checkBoxDisplayLegend_CheckedChanged(object sender, EventArgs e)
		{
			_legend.Visible = checkBoxDisplayLegend.Checked;
		}

		private void checkBoxLegendInside_CheckedChanged(object sender, EventArgs e)
		{
			// Writing DockInsideArea first lets the test below read the value just chosen.
			_legend.DockInsideArea = checkBoxLegendInside.Checked;
			// The 20 margin is applied only when docking inside is turned on. Unchecking leaves
			// the margins as they were.
			if (_legend.DockInsideArea)
				_legend.MarginX = _legend.MarginY = 20;
		}

		private void comboBoxPosition_SelectedIndexChanged(object sender, EventArgs e)
		{
			// Every item in the list carries one of the nine Alignment values that the constructor
			// added.
			GridSelection.ChartCollectionHelper.LocalizableListItem ev = (GridSelection.ChartCollectionHelper.LocalizableListItem)comboBoxPosition.SelectedItem;
			_legend.Alignment = (Alignment)ev.Item;
		}

		/// <summary>
		/// CheckedChanged fires for the button losing the check as well as the one gaining it, so
		/// this runs on both transitions.
		/// </summary>
		private void rbStyleColumn_CheckedChanged(object sender, EventArgs e)
		{
			// Minimum is set before Value. NumericUpDown rejects values below Minimum, and raising
			// Minimum lifts a lower current value.
			nudColumns.Minimum = 1;
			nudRows.Minimum = 0;

			nudRows.Value = 0;
			nudColumns.Value = 1;

			// In column style only the column count is editable, from 1 to 10, and rows stay at 0.
			nudColumns.Enabled = true;
			nudRows.Enabled = false;
			
			// These lines write the counts explicitly, because ValueChanged does not fire when a
			// value is already what was assigned.
			_legend.GridLayout.Rows = (int)nudRows.Value;
			_legend.GridLayout.Columns = (int)nudColumns.Value;
		}

		private void rbStyleRow_CheckedChanged(object sender, EventArgs e)
		{
			nudColumns.Minimum = 0;
			nudRows.Minimum = 1;

			// Row style mirrors column style: rows run from 1 to 10 and columns are fixed at 0 and
			// disabled.
			nudRows.Value = 1;
			nudColumns.Value = 0;

			nudRows.Enabled = true;
			nudColumns.Enabled = false;

			_legend.GridLayout.Rows = (int)nudRows.Value;
			_legend.GridLayout.Columns = (int)nudColumns.Value;
		}

		/// <summary>
		/// Unlike the other styles, this writes nothing directly. The legend is updated only
		/// through nudRows and nudColumns ValueChanged, and only if either value actually changes.
		/// </summary>
		private void rbStyleTable_CheckedChanged(object sender, EventArgs e)
		{
			nudRows.Minimum = 0;
			nudColumns.Minimum = 0;

			// In table style both counts start at 0 and both stay editable from 0 to 10.
			nudRows.Value = 0;
			nudColumns.Value = 0;
			
			nudRows.Enabled = nudColumns.Enabled = true;
		}

		private void nudRows_ValueChanged(object sender, EventArgs e)
		{
			// Catches every change, including those made by the style handlers and by the
			// WizardForm setter.
			_legend.GridLayout.Rows = (int)nudRows.Value;
		}

		private void nudColumns_ValueChanged(object sender, EventArgs e)
		{
			// Same rule as rows: each new spinner value goes straight to GridLayout.Columns.
			_legend.GridLayout.Columns = (int)nudColumns.Value;
		}

		private void textBoxTitle_TextChanged(object sender, EventArgs e)
		{
			Title t = _legend.Header;
			t.Text = (sender as TextBox).Text;
			// An empty header text hides the header, and any text shows it again.
			t.Visible = t.Text != String.Empty;
		}

		private void textBoxFooter_TextChanged(object sender, EventArgs e)
		{
			Title t = _legend.Footer;
			t.Text = (sender as TextBox).Text;
			// Same rule as the header: an empty footer text hides the footer.
			t.Visible = t.Text != String.Empty;
		}
	}
}
