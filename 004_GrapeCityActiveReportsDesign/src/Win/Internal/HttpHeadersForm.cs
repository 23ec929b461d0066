/*
 * A modal dialog that edits the HTTP headers of a WebApiDataSourceModel in a three-column grid:
 * name, value and a parameter link. The constructor builds a three-row layout holding a caption,
 * the grid and an OK/Cancel panel. It binds the grid through a BindingList that wraps the model's
 * HttpHeaders, so rows added, edited or removed go into that list. While the name column is being
 * edited, it suggests common header names. A click on a row's link asks the model to pick a
 * parameter and writes that parameter's display value into the row's Value.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.DataBindingWizard;
using GrapeCity.ActiveReports.Viewer.Win;
using CommonResources = GrapeCity.ActiveReports.Design.Resources.SmartPanels.Common;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
    internal class HttpHeadersForm : Form
    {
        private Button _cancelButton;
        private Button _okButton;
        private Panel _buttonsPanel;
        private DataGridView _headersTable;
        private DataGridViewTextBoxColumn _headerType;
        private DataGridViewTextBoxColumn _headerValue;
        private DataGridViewLinkColumn _parameter;
        /// <summary>
        /// Supplies the header list to the grid and the parameter picker used by the link column.
        /// </summary>
        private WebApiDataSourceModel _viewModel;

        /// <summary>
        /// These keys are suggested.
        /// https://developer.mozilla.org/en-US/docs/Web/HTTP/Headers
        /// </summary>
        private static string[] AllAvailableKeys = new string[] {
            "Accept",
            "Access-Control-Allow-Headers",
            "Access-Control-Allow-Methods",
            "Access-Control-Allow-Origin",
            "Authorization",
            "Cache-Control",
            "Cookie",
            "Connection",
            "Content-Length",
            "Content-Type",
            "Host",
            "Keep-Alive",
            "Server",
            "Set-Cookie",
            "User-Agent",
        };

        /// <summary>
        /// Created in InitializeComponent and disposed in Dispose.
        /// </summary>
        private IContainer components;

        /// <summary>
        /// Unscaled height; it is passed through DpiScaling.Scale before use.
        /// </summary>
        private int buttonPanelHeight = 60;

        public HttpHeadersForm(WebApiDataSourceModel viewModel)
        {
            // Stored before anything else because the grid's data source reads
            // _viewModel.HttpHeaders later in this constructor.
            _viewModel = viewModel;
            InitializeComponent();

            Font = DefaultFontFactory.ApplicationDefaultFont;

            SuspendLayout();

            BackColor = Color.White;
            Label textLabel = DesignControlFactory.Label(DataBindingWizardResources.ConfigureHttpHeaders);
            textLabel.Dock = DockStyle.Fill;
            textLabel.Padding = new Padding(15, 10, 10, 0);
            textLabel.AutoSize = true;

            // Panel with buttons.
            _buttonsPanel = new Panel()
            {
                Height = DpiScaling.Scale(buttonPanelHeight),
                BackColor = DesignControlFactory.ButtonsPanelBackColor,
                Padding = new Padding(DpiScaling.Scale(20), DpiScaling.Scale(17), DpiScaling.Scale(20), DpiScaling.Scale(17)),
                Dock = DockStyle.Fill,
                Margin = new Padding(0),
            };

            // OK button.
            _okButton = DesignControlFactory.Button(CommonResources.OKButtonCaption);
            _okButton.Dock = DockStyle.Right;
            _okButton.Size = DpiScaling.Scale(_okButton.Size);
            // A button with a DialogResult closes a modal form with that result when clicked.
            _okButton.DialogResult = DialogResult.OK;

            // Cancel button.
            _cancelButton = DesignControlFactory.Button(CommonResources.CancelButtonCaption);
            _cancelButton.Dock = DockStyle.Right;
            _cancelButton.Size = DpiScaling.Scale(_cancelButton.Size);
            _cancelButton.DialogResult = DialogResult.Cancel;
            // Makes Escape act like clicking Cancel.
            CancelButton = _cancelButton;

            // Add order matters for Right docking: the later-added Cancel button is docked first
            // and sits at the far right, with OK to its left.
            _buttonsPanel.Controls.Add(_okButton);
            _buttonsPanel.Controls.Add(_cancelButton);

            _headersTable = new DataGridView();
            ((System.ComponentModel.ISupportInitialize)(_headersTable)).BeginInit();
            _headersTable.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            _headerType = new DataGridViewTextBoxColumn();

            _headersTable.Dock = DockStyle.Fill;
            _headersTable.Location = new Point(0, 0);
            _headersTable.Name = "HttpHeaders";
            _headersTable.RowTemplate.Height = DpiScaling.Scale(25);
            _headerType.AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
            _headerType.HeaderText = DataBindingWizardResources.AdvancedPropertyNameCaption;
            _headerType.Name = "Name";
            // DataPropertyName binds this column to the HttpHeaderModel property with that name.
            _headerType.DataPropertyName = "Name";

            _headerValue = new DataGridViewTextBoxColumn();
            _headerValue.AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
            _headerValue.HeaderText = DataBindingWizardResources.AdvancedPropertyValueCaption;
            _headerValue.Name = "Value";
            _headerValue.DataPropertyName = "Value";

            // This column has no DataPropertyName, so it is unbound and shows the same caption in
            // every row through UseColumnTextForLinkValue. Because it is read-only, its cells
            // never open an editor.
            _parameter = new DataGridViewLinkColumn();
            _parameter.AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
            _parameter.Name = "ParameterLink";
            _parameter.HeaderText = DataBindingWizardResources.HeaderOfParameterColumn;
            _parameter.ReadOnly = true;
            _parameter.Resizable = DataGridViewTriState.True;
            _parameter.Text = DataBindingWizardResources.SelectParameterCaption;
            _parameter.UseColumnTextForLinkValue = true;
            _headersTable.Margin = new Padding(15, 10, 15, 10);

            // Without this, the grid would also add columns generated from HttpHeaderModel's
            // properties next to the three defined here.
            _headersTable.AutoGenerateColumns = false;
            _headersTable.Columns.AddRange(new DataGridViewColumn[] {
                _headerType,
                _headerValue,
                _parameter });

            // AllowNew gives the grid its trailing new-row line, and AllowRemove lets the user
            // delete rows.
            BindingList<HttpHeaderModel> Data = new BindingList<HttpHeaderModel>(_viewModel.HttpHeaders);
            Data.AllowNew = true;
            Data.AllowRemove = true;
            _headersTable.DataSource = Data;
            _headersTable.CellClick += HeadersTable_CellClick;
            _headersTable.EditingControlShowing += HeadersTable_EditingControlShowing;
            ((System.ComponentModel.ISupportInitialize)(_headersTable)).EndInit();

            // Row 0 auto-sizes to the caption, row 1 takes all remaining height for the grid, and
            // row 2 auto-sizes to the buttons panel.
            var mainPanel = new TableLayoutPanel();
            mainPanel.Dock = DockStyle.Fill;
            mainPanel.ColumnCount = 1;
            mainPanel.ColumnStyles.Add(new ColumnStyle());
            mainPanel.RowCount = 3;
            mainPanel.RowStyles.Add(new RowStyle { SizeType = SizeType.AutoSize });
            mainPanel.RowStyles.Add(new RowStyle { SizeType = SizeType.Percent, Height = 100 });
            mainPanel.RowStyles.Add(new RowStyle { SizeType = SizeType.AutoSize });
            mainPanel.Controls.Add(textLabel, column: 0, row: 0);
            mainPanel.Controls.Add(_headersTable, column: 0, row: 1);
            mainPanel.Controls.Add(_buttonsPanel, column: 0, row: 2);

            this.Controls.Add(mainPanel);
            ResumeLayout(true);
        }

        private void HeadersTable_EditingControlShowing(object sender, DataGridViewEditingControlShowingEventArgs e)
        {
            // Column 0 is the Name column, by the AddRange order. Only columns 0 and 1 reach this
            // point, because the link column is read-only.
            if (_headersTable.CurrentCell.ColumnIndex == 0) // Key column
            {
                var editBox = e.Control as TextBox;
                editBox.AutoCompleteMode = AutoCompleteMode.SuggestAppend;
                // The grid reuses its editing TextBox across cells, so the suggestions are loaded
                // only while the box has none.
                if (editBox.AutoCompleteCustomSource == null || editBox.AutoCompleteCustomSource.Count == 0)
                {
                    editBox.AutoCompleteCustomSource = GetAllAvailableKeys();
                    editBox.AutoCompleteSource = AutoCompleteSource.CustomSource;
                }
            }
            else
            {
                var editBox = e.Control as TextBox;
                // Turning suggestions off here keeps a reused editing box from offering header
                // names while the user types a value.
                editBox.AutoCompleteMode = AutoCompleteMode.None;
            }
        }

        /// <summary>
        /// Column 2 is the parameter link column.
        /// </summary>
        private void HeadersTable_CellClick(object sender, DataGridViewCellEventArgs e)
        {
            if (e.ColumnIndex == 2)
            {
                // RowIndex is -1 for a header click. The last row is the new-row placeholder,
                // which has no bound header yet: with two headers, RowCount is 3 and a click on
                // row 2 is ignored.
                if (e.RowIndex >= 0 && e.RowIndex != _headersTable.RowCount - 1)
                {
                    var header = _headersTable.Rows[e.RowIndex].DataBoundItem as HttpHeaderModel;
                    if (header != null)
                    {
                        // The callback runs with the chosen parameter and stores its DisplayValue
                        // in this row's header.
                        _viewModel.SelectParameter((x) => header.Value = x.DisplayValue, "HttpHeader");
                    }
                }
            }
        }

        /// <summary>
        /// Builds a new collection on each call; it is only called while an editing box has no
        /// suggestions yet.
        /// </summary>
        private AutoCompleteStringCollection GetAllAvailableKeys()
        {
            var collection = new AutoCompleteStringCollection();
            collection.AddRange(AllAvailableKeys);
            return collection;
        }

        protected override void Dispose(bool disposing)
        {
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
        /// Uses DPI autoscaling against a 96-DPI base, and the 500x450 minimum size is scaled the
        /// same way.
        /// </summary>
        private void InitializeComponent()
        {
            components = new Container();
            AutoScaleMode = AutoScaleMode.Dpi;
            AutoScaleDimensions = new SizeF(96f, 96f);
            MinimumSize = DpiScaling.Scale(new Size(500, 450));
            Text = DataBindingWizardResources.WebApiHttpHeadersFormHeader;
            ShowIcon = false;
        }
    }
}
