/*
 * Lets the user edit the HTTP header list of a WebApiConnectionViewModel in a grid with name,
 * value and parameter-link columns. The constructor wraps the view model's HttpHeaders in a
 * BindingList, so rows added, edited or deleted in the grid go straight into that list rather than
 * into a copy. While a Name cell is being edited, it suggests common header names. Clicking a
 * row's link asks the view model to pick a parameter, whose display value is then written into
 * that row's Value. The layout is a one-column table: a caption, then the grid, then the OK/Cancel
 * panel.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.DataBindingWizard;
using GrapeCity.ActiveReports.Design.Resources;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
    class HttpHeadersForm : Form
    {
        private Button _cancelButton;
        private Button _okButton;
        private Panel _buttonsPanel;
        private DataGridView _headersTable;
        private DataGridViewTextBoxColumn _headerType;
        private DataGridViewTextBoxColumn _headerValue;
        private DataGridViewLinkColumn _parameter;

        private WebApiConnectionViewModel _viewModel;
        private IContainer components;

        /// <summary>
        /// Suggestions offered while typing in the Name column; any other header name can still be
        /// typed freely.
        /// </summary>
        static readonly string[] AllAvailableKeys = new[]
        {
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
            "User-Agent"
        };

        /// <summary>
        /// The table row holding the button panel is AutoSize, so this height sets that row's
        /// height.
        /// </summary>
        private int buttonPanelHeight = 60;
        public HttpHeadersForm(WebApiConnectionViewModel viewModel, ControlFactory l)
        {
            // Runs first so that the components container, minimum size and title exist before the
            // controls below are built.
            InitializeComponent();

            _viewModel = viewModel;
            SuspendLayout();

            BackColor = Color.White;

            var header = ControlFactory.Label(DataBindingWizardResources.ConfigureHttpHeaders);
            header.Dock = DockStyle.Fill;
            header.Padding = new Padding(15, 10, 10, 0);
            header.AutoSize = true;

            _buttonsPanel = new Panel
            {
                Height = buttonPanelHeight,
                BackColor = ControlFactory.ButtonsPanelBackColor,
                Padding = new Padding(20, 17, 20, 17),
                Dock = DockStyle.Fill,
                Margin = new Padding(0)
            };

            _okButton = ControlFactory.Button(CommonSmartPanel.OKButtonCaption);
            _okButton.Dock = DockStyle.Right;
            // Setting DialogResult closes a form shown with ShowDialog when the button is clicked,
            // returning that result.
            _okButton.DialogResult = DialogResult.OK;

            _cancelButton = ControlFactory.Button(CommonSmartPanel.CancelButtonCaption);
            _cancelButton.Dock = DockStyle.Right;
            _cancelButton.DialogResult = DialogResult.Cancel;
            // Makes Escape act like clicking Cancel.
            CancelButton = _cancelButton;

            // Docking handles the last-added control first, so Cancel takes the right edge and OK
            // sits just to its left.
            _buttonsPanel.Controls.Add(_okButton);
            _buttonsPanel.Controls.Add(_cancelButton);

            _headersTable = new DataGridView();
            ((ISupportInitialize)_headersTable).BeginInit();
            _headersTable.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            _headerType = new DataGridViewTextBoxColumn();

            _headersTable.Dock = DockStyle.Fill;
            _headersTable.Location = new Point(0, 0);
            _headersTable.Name = "HttpHeaders";
            _headersTable.RowTemplate.Height = 25;
            _headerType.AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
            _headerType.HeaderText = DataBindingWizardResources.AdvancedPropertyNameCaption;
            _headerType.Name = "Name";
            // The name matches a NameValueViewModel property, so the cell reads and writes that
            // header's Name.
            _headerType.DataPropertyName = "Name";
            _headerValue = new DataGridViewTextBoxColumn();
            _headerValue.AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
            _headerValue.HeaderText = DataBindingWizardResources.AdvancedPropertyValueCaption;
            _headerValue.Name = "Value";
            _headerValue.DataPropertyName = "Value";
            // This column is unbound; UseColumnTextForLinkValue makes every row show the same
            // SelectParameterCaption link.
            _parameter = new DataGridViewLinkColumn();
            _parameter.AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
            _parameter.Name = "ParameterLink";
            _parameter.HeaderText = DataBindingWizardResources.HeaderOfParameterColumn;
            _parameter.ReadOnly = true;
            _parameter.Resizable = DataGridViewTriState.True;
            _parameter.Text = DataBindingWizardResources.SelectParameterCaption;
            _parameter.UseColumnTextForLinkValue = true;
            _headersTable.Margin = new Padding(15, 10, 15, 10);
            // Without this, binding would also add generated columns for the item's other public
            // properties.
            _headersTable.AutoGenerateColumns = false;
            _headersTable.Columns.AddRange(new DataGridViewColumn[3]
            {
                _headerType,
                _headerValue,
                _parameter
            });
            // AllowNew gives the grid a trailing new-row placeholder, and AllowRemove lets the
            // user delete rows.
            var headersList = new BindingList<NameValueViewModel>(_viewModel.HttpHeaders);
            headersList.AllowNew = true;
            headersList.AllowRemove = true;
            _headersTable.DataSource = headersList;
            _headersTable.CellClick += new DataGridViewCellEventHandler(HeadersTable_CellClick);
            _headersTable.EditingControlShowing += new DataGridViewEditingControlShowingEventHandler(HeadersTable_EditingControlShowing);
            ((ISupportInitialize)_headersTable).EndInit();

            var table = new TableLayoutPanel();
            table.Dock = DockStyle.Fill;
            table.ColumnCount = 1;
            table.ColumnStyles.Add(new ColumnStyle());
            table.RowCount = 3;
            // The caption and buttons take their natural height, and the grid gets all remaining
            // space.
            table.RowStyles.Add(new RowStyle(SizeType.AutoSize));
            table.RowStyles.Add(new RowStyle(SizeType.Percent, 100));
            table.RowStyles.Add(new RowStyle(SizeType.AutoSize));

            table.Controls.Add(header, 0, 0);
            table.Controls.Add(_headersTable, 0, 1);
            table.Controls.Add(_buttonsPanel, 0, 2);

            Controls.Add(table);

            ResumeLayout(true);
        }

        /// <summary>
        /// The grid reuses one editing TextBox across the text columns, so autocompletion must be
        /// switched on for column 0 (Name) and off for Value. The custom source is filled only when
        /// empty, so it is not rebuilt on every edit.
        /// </summary>
        private void HeadersTable_EditingControlShowing(object sender, DataGridViewEditingControlShowingEventArgs e)
        {
            if (_headersTable.CurrentCell.ColumnIndex == 0)
            {
                var txt = e.Control as TextBox;
                txt.AutoCompleteMode = AutoCompleteMode.SuggestAppend;
                if (txt.AutoCompleteCustomSource == null || txt.AutoCompleteCustomSource.Count == 0)
                {
                    txt.AutoCompleteCustomSource = GetAllAvailableKeys();
                    txt.AutoCompleteSource = AutoCompleteSource.CustomSource;
                }
            }
            else
            {
                (e.Control as TextBox).AutoCompleteMode = AutoCompleteMode.None;
            }
        }

        /// <summary>
        /// Handles clicks on the parameter link column only. Row -1 (the column header) and the
        /// last row are skipped, because with AllowNew the last row is the placeholder with no
        /// bound item. For example, with two headers RowCount is 3, so clicks on row 2 are ignored.
        /// </summary>
        private void HeadersTable_CellClick(object sender, DataGridViewCellEventArgs e)
        {
            if (e.ColumnIndex == _parameter.Index)
            {
                if (e.RowIndex >= 0 && e.RowIndex != _headersTable.RowCount - 1 && _headersTable.Rows[e.RowIndex].DataBoundItem is NameValueViewModel header)
                {
                    // The callback writes the chosen parameter's DisplayValue into the captured
                    // row's Value.
                    _viewModel.SelectParameter(p => header.Value = p.DisplayValue, "HttpHeader");
                }
            }
        }

        /// <summary>
        /// Returns a fresh collection on each call, so no collection is shared between editing
        /// controls.
        /// </summary>
        private AutoCompleteStringCollection GetAllAvailableKeys()
        {
            var source = new AutoCompleteStringCollection();
            source.AddRange(AllAvailableKeys);
            return source;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Sets the form-level defaults: a 500×450 minimum size, the title and no icon.
        /// </summary>
        void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
            AutoScaleMode = AutoScaleMode.Font;
            this.MinimumSize = new System.Drawing.Size(500, 450);
            this.Text = DataBindingWizardResources.WebApiHttpHeadersFormHeader;
            this.ShowIcon = false;
        }
    }
}
