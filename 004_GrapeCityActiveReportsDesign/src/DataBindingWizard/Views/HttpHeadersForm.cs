/*
 * Shows a modal dialog where the user edits the HTTP headers of a Web API connection in a
 * three-column grid: header name, header value, and a link that picks a report parameter for the
 * value. The grid's data source is a BindingList wrapping the view model's HttpHeaders list, so
 * rows typed, edited or deleted in the grid change that list. Name cells autocomplete from a fixed
 * set of common header names. A click on a row's link asks the view model to choose a parameter
 * and writes its display value into that row. The OK and Cancel buttons only set the dialog result
 * for the caller to read.
 */
using System;
using System.Windows.Forms;
using System.ComponentModel;
using System.Collections.Generic;
using System.Drawing;
using GrapeCity.ActiveReports.Viewer.Win;
using GrapeCity.ActiveReports.Design.Resources.SmartPanels;
using GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels;

namespace GrapeCity.ActiveReports.Design.DataBindingWizard.Views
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
        private WebApiConnectionViewModel _viewModel;
        /// <summary>
        /// Suggestions for the Name column's autocomplete; they only suggest, and nothing here
        /// rejects a name outside the list.
        /// </summary>
        private static string[] AllAvailableKeys =
            new string[]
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
        /// Height of the button strip before DPI scaling.
        /// </summary>
        private int buttonPanelHeight = 60;

        public HttpHeadersForm(WebApiConnectionViewModel viewModel)
        {
            _viewModel = viewModel;
            InitializeComponent();

            Font = DefaultFontFactory.ApplicationDefaultFont;
            SuspendLayout();

            BackColor = System.Drawing.Color.White;

            var label = DataWizardUiFactory.Label(DataBindingWizardResources.ConfigureHttpHeaders);
            label.Dock = DockStyle.Fill;
            label.Padding = new Padding(15, 10, 10, 0);
            label.AutoSize = true;

            _buttonsPanel = new Panel()
            {
                Height = Scaling.Scale(buttonPanelHeight),
                BackColor = DataWizardUiFactory.ButtonsPanelBackColor,
                Padding = new Padding(Scaling.Scale(20), Scaling.Scale(17), Scaling.Scale(20), Scaling.Scale(17)),
                Dock = DockStyle.Fill,
                Margin = new Padding(0)
            };

            _okButton = DataWizardUiFactory.Button(global::GrapeCity.ActiveReports.Design.Resources.SmartPanels.Common.OKButtonCaption);
            _okButton.Dock = DockStyle.Right;
            _okButton.Size = Scaling.Scale(_okButton.Size);
            // With DialogResult set, a click closes the modally shown form and returns OK without
            // needing a Click handler.
            _okButton.DialogResult = DialogResult.OK;

            _cancelButton = DataWizardUiFactory.Button(global::GrapeCity.ActiveReports.Design.Resources.SmartPanels.Common.CancelButtonCaption);
            _cancelButton.Dock = DockStyle.Right;
            _cancelButton.Size = Scaling.Scale(_cancelButton.Size);
            _cancelButton.DialogResult = DialogResult.Cancel;

            // Makes Escape act as Cancel; no AcceptButton is set, so Enter stays with the focused
            // control such as the grid.
            this.CancelButton = _cancelButton;

            // Both buttons dock right, and the one added last is docked first, so Cancel sits at
            // the far right with OK to its left.
            _buttonsPanel.Controls.Add(_okButton);
            _buttonsPanel.Controls.Add(_cancelButton);

            _headersTable = new DataGridView();
            ((ISupportInitialize)_headersTable).BeginInit();
            _headersTable.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.AutoSize;

            _headerType = new DataGridViewTextBoxColumn();

            _headersTable.Dock = DockStyle.Fill;
            _headersTable.Location = new System.Drawing.Point(0, 0);
            _headersTable.Name = "HttpHeaders";
            _headersTable.RowTemplate.Height = Scaling.Scale(25);

            _headerType.AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
            _headerType.HeaderText = DataBindingWizardResources.AdvancedPropertyNameCaption;
            _headerType.Name = "Name";
            _headerType.DataPropertyName = "Name";
            

            _headerValue = new DataGridViewTextBoxColumn();
            _headerValue.AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
            _headerValue.HeaderText = DataBindingWizardResources.AdvancedPropertyValueCaption;
            _headerValue.Name = "Value";
            _headerValue.DataPropertyName = "Value";

            _parameter = new DataGridViewLinkColumn();
            _parameter.AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
            _parameter.Name = "ParameterLink";
            _parameter.HeaderText = DataBindingWizardResources.HeaderOfParameterColumn;
            _parameter.ReadOnly = true;
            _parameter.Resizable = DataGridViewTriState.True;
            _parameter.Text = DataBindingWizardResources.SelectParameterCaption;
            // The link column has no bound property, so every row shows the same caption taken
            // from the column's Text.
            _parameter.UseColumnTextForLinkValue = true;

            _headersTable.Margin = new Padding(15, 10, 15, 10);
            // Without this, binding would add another column for each public property of
            // HttpHeaderViewModel; the Name and Value columns attach through DataPropertyName
            // instead.
            _headersTable.AutoGenerateColumns = false;
            _headersTable.Columns.AddRange(new DataGridViewColumn[] { _headerType, _headerValue, _parameter });

            // BindingList wraps the list rather than copying it; AllowNew and AllowRemove let the
            // grid show its new-row line and delete rows.
            var viewable = new BindingList<HttpHeaderViewModel>(_viewModel.HttpHeaders);
            viewable.AllowNew = true;
            viewable.AllowRemove = true;
            _headersTable.DataSource = viewable;
            _headersTable.CellClick += HeadersTable_CellClick;
            _headersTable.EditingControlShowing += HeadersTable_EditingControlShowing;
            
            ((ISupportInitialize)_headersTable).EndInit();

            var layout = new TableLayoutPanel();
            layout.Dock = DockStyle.Fill;
            layout.ColumnCount = 1;
            layout.ColumnStyles.Add(new ColumnStyle());
            layout.RowCount = 3;
            layout.RowStyles.Add(new RowStyle() { SizeType = SizeType.AutoSize });
            layout.RowStyles.Add(new RowStyle() { SizeType = SizeType.Percent, Height = 100 });
            layout.RowStyles.Add(new RowStyle() { SizeType = SizeType.AutoSize });

            layout.Controls.Add(label, 0, 0);
            layout.Controls.Add(_headersTable, 0, 1);
            layout.Controls.Add(_buttonsPanel, 0, 2);

            this.Controls.Add(layout);
            ResumeLayout(true);
        }

        /// <summary>
        /// The grid reuses one TextBox editing control for its text columns, so autocomplete is
        /// switched on for the Name column (index 0) and must be switched off again for the others.
        /// The custom source is filled only while it is still empty, so later edits reuse the same
        /// suggestions.
        /// </summary>
        private void HeadersTable_EditingControlShowing(object? sender, DataGridViewEditingControlShowingEventArgs e)
        {
            if (_headersTable.CurrentCell.ColumnIndex == 0)
            {
                var textEditor = e.Control as System.Windows.Forms.TextBox;
                textEditor.AutoCompleteMode = AutoCompleteMode.SuggestAppend;
                if (textEditor.AutoCompleteCustomSource == null || textEditor.AutoCompleteCustomSource.Count == 0)
                {
                    textEditor.AutoCompleteCustomSource = GetAllAvailableKeys();
                    textEditor.AutoCompleteSource = AutoCompleteSource.CustomSource;
                }
            }
            else
            {
                (e.Control as System.Windows.Forms.TextBox).AutoCompleteMode = AutoCompleteMode.None;
            }
        }

        /// <summary>
        /// Acts only on the link column (index 2) in a data row. RowIndex -1 is the header row, and
        /// the last row is the grid's placeholder for a new entry, which has no bound header yet.
        /// The parameter chosen through the view model replaces that row's Value with its display
        /// value.
        /// </summary>
        private void HeadersTable_CellClick(object? sender, DataGridViewCellEventArgs e)
        {
            if (e.ColumnIndex == 2 && e.RowIndex >= 0 && e.RowIndex != _headersTable.RowCount - 1)
            {
                var header = _headersTable.Rows[e.RowIndex].DataBoundItem as HttpHeaderViewModel;
                if (header != null)
                {
                    _viewModel.SelectParameter(x =>
                    {
                        header.Value = x.DisplayValue;
                    }, "HttpHeader");
                }
            }
        }

        /// <summary>
        /// Builds a fresh collection from the static key array on each call.
        /// </summary>
        private AutoCompleteStringCollection GetAllAvailableKeys()
        {
            var keys = new AutoCompleteStringCollection();
            keys.AddRange(AllAvailableKeys);
            return keys;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Sets DPI autoscaling against a 96 DPI baseline, a scaled minimum size of 500 by 450, and
        /// the title. The constructor calls it before building any controls.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.MinimumSize = Scaling.Scale(new System.Drawing.Size(500, 450));
            this.Text = DataBindingWizardResources.WebApiHttpHeadersFormHeader;
            this.ShowIcon = false;
        }
    }
}
