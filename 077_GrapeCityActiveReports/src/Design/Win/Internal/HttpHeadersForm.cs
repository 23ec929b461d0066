/*
 * Lets the user edit the HTTP headers of a WebApiViewModel in a grid with three columns: name,
 * value and a parameter link. The grid's data source is a BindingList that wraps the model's
 * HttpHeaders list. Name cells suggest common header keys as you type. Clicking a row's link asks
 * the model to pick a parameter, whose display value becomes that header's value.
 */
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.DataBindingWizard;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.Viewer.Common.Internal;
using System.Collections.Generic;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
    internal class HttpHeadersForm : Form
    {
        private Button _cancelButton, _okButton;
        private Panel _buttonsPanel;
        private DataGridView _headersTable;
        private DataGridViewTextBoxColumn _headerType, _headerValue;
        private DataGridViewLinkColumn _parameter;
        /// <summary>
        /// These are the autocomplete suggestions for the Name column. The array is shared by all
        /// instances and copied into a new collection each time GetAllAvailableKeys runs.
        /// </summary>
        private static string[] AllAvailableKeys = { "Accept", "Access-Control-Allow-Headers", "Access-Control-Allow-Methods", "Access-Control-Allow-Origin", "Authorization", "Cache-Control", "Cookie", "Connection", "Content-Length", "Content-Type", "Host", "Keep-Alive", "Server", "Set-Cookie", "User-Agent" };
        /// <summary>
        /// This is the unscaled height of the button strip. With the 17-pixel top and bottom
        /// padding set below, the right-docked buttons get 60 - 34 = 26 pixels of height before
        /// scaling.
        /// </summary>
        private int buttonPanelHeight = 60;
        private WebApiViewModel _viewModel;
        public HttpHeadersForm(WebApiViewModel viewModel)
        {
            _viewModel = viewModel;
            InitializeComponent();
            SuspendLayout();
            BackColor = System.Drawing.Color.White;
            var headerLabel = ControlFactory.Label(DataBindingWizardResources.ConfigureHttpHeaders);
            headerLabel.Dock = DockStyle.Fill;
            headerLabel.Padding = new Padding(15, 10, 10, 0);
            headerLabel.AutoSize = true;
            _buttonsPanel = new Panel
            {
                Height = buttonPanelHeight.ScaleToCurrentDpiY(),
                BackColor = ControlFactory.ButtonsPanelBackColor,
                Padding = new Padding(20.ScaleToCurrentDpiX(), 17.ScaleToCurrentDpiY(), 20.ScaleToCurrentDpiX(), 17.ScaleToCurrentDpiY()),
                Dock = DockStyle.Fill,
                Margin = new Padding(0)
            };
            _okButton = ControlFactory.Button(CommonSmartPanel.OKButtonCaption);
            _okButton.Dock = DockStyle.Right;
            _okButton.Size = _okButton.Size.ScaleToCurrentDpi();
            // When the form is shown as a dialog, a click closes it with this result.
            _okButton.DialogResult = DialogResult.OK;

            _cancelButton = ControlFactory.Button(CommonSmartPanel.CancelButtonCaption);
            _cancelButton.Dock = DockStyle.Right;
            _cancelButton.Size = _cancelButton.Size.ScaleToCurrentDpi();
            _cancelButton.DialogResult = DialogResult.Cancel;
            // Pressing Esc also triggers the Cancel button.
            CancelButton = _cancelButton;

            // Both buttons dock right, so their order in Controls decides which one sits at the
            // panel edge.
            _buttonsPanel.Controls.Add(_okButton);
            _buttonsPanel.Controls.Add(_cancelButton);

            _headersTable = new DataGridView();
            // BeginInit and EndInit bracket the column and data source setup, so the grid applies
            // it as one batch.
            _headersTable.BeginInit();
            _headersTable.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            _headerType = new DataGridViewTextBoxColumn();
            _headersTable.Dock = DockStyle.Fill;
            _headersTable.Location = new System.Drawing.Point(0, 0);
            _headersTable.Name = "HttpHeaders";
            _headersTable.RowTemplate.Height = 25.ScaleToCurrentDpiY();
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
            _parameter.UseColumnTextForLinkValue = true;
            _headersTable.Margin = new Padding(15, 10, 15, 10);
            // Turning this off stops the grid from adding columns of its own. Only Name and Value
            // map to HttpHeader through DataPropertyName, and the link column is unbound and shows
            // its fixed Text in every row.
            _headersTable.AutoGenerateColumns = false;
            _headersTable.Columns.AddRange(new DataGridViewColumn[] {
              _headerType,      _headerValue,      _parameter});
            // The BindingList wraps the model's list instead of copying it. Rows added, edited or
            // deleted in the grid change _viewModel.HttpHeaders at once, even if the dialog is
            // later cancelled.
            var source = new System.ComponentModel.BindingList<HttpHeader>(_viewModel.HttpHeaders);
            // AllowNew gives the grid its blank new row at the bottom, and AllowRemove lets the
            // user delete rows.
            source.AllowNew = true;
            source.AllowRemove = true;
            _headersTable.DataSource = source;
            _headersTable.CellClick += new DataGridViewCellEventHandler(HeadersTable_CellClick);
            _headersTable.EditingControlShowing += new DataGridViewEditingControlShowingEventHandler(HeadersTable_EditingControlShowing);
            _headersTable.EndInit();

            var wrapperPanel = new TableLayoutPanel()
            {
                Dock = DockStyle.Fill,
                ColumnCount = 1,
                RowCount = 3
            };
            wrapperPanel.ColumnStyles.Add(new ColumnStyle());
            wrapperPanel.RowStyles.Add(new RowStyle { SizeType = SizeType.AutoSize });
            // The grid takes all the height left after the autosized label row and button row.
            wrapperPanel.RowStyles.Add(new RowStyle { SizeType = SizeType.Percent, Height = 100 });
            wrapperPanel.RowStyles.Add(new RowStyle { SizeType = SizeType.AutoSize });

            wrapperPanel.Controls.Add(headerLabel, 0, 0);
            wrapperPanel.Controls.Add(_headersTable, 0, 1);
            wrapperPanel.Controls.Add(_buttonsPanel, 0, 2);

            Controls.Add(wrapperPanel);
            ResumeLayout(true);
        }

        /// <summary>
        /// The grid reuses one editing TextBox across cells, so autocomplete is switched on or off
        /// by column each time editing starts.
        /// </summary>
        private void HeadersTable_EditingControlShowing(object sender, DataGridViewEditingControlShowingEventArgs e)
        {
            if (_headersTable.CurrentCell.ColumnIndex == 0)
            {
                var textbox = e.Control as TextBox;
                textbox.AutoCompleteMode = AutoCompleteMode.SuggestAppend;
                // The suggestion list is attached only once, because the same editor instance
                // comes back for later Name cells.
                if (textbox.AutoCompleteCustomSource == null || textbox.AutoCompleteCustomSource.Count == 0)
                {
                    textbox.AutoCompleteCustomSource = GetAllAvailableKeys();
                    textbox.AutoCompleteSource = AutoCompleteSource.CustomSource;
                }
                
            }
            else
                (e.Control as TextBox).AutoCompleteMode = AutoCompleteMode.None;
        }
        /// <summary>
        /// Only clicks on the link column of real data rows act. e.RowIndex is -1 for the column
        /// header, and the last row is the new-row placeholder. For example, with 3 headers
        /// RowCount is 4, so a click on row 3 is ignored.
        /// </summary>
        private void HeadersTable_CellClick(object sender, DataGridViewCellEventArgs e)
        {
            if (e.ColumnIndex == 2 && e.RowIndex >= 0 && e.RowIndex != _headersTable.RowCount - 1)
            {
                // When the model invokes the callback with the chosen parameter, its DisplayValue
                // is written into this header's Value. Through the wrapped list, that change lands
                // in the model.
                if (_headersTable.Rows[e.RowIndex].DataBoundItem is HttpHeader header)
                    _viewModel.SelectParameter(v =>
                    {
                        header.Value = v.DisplayValue;
                    }, "HttpHeader");
            }
        }
        /// <summary>
        /// A fresh collection is filled from the static key array on every call.
        /// </summary>
        private AutoCompleteStringCollection GetAllAvailableKeys()
        {
            var ret = new AutoCompleteStringCollection();
            ret.AddRange(AllAvailableKeys);
            return ret;
        }
        /// <summary>
        /// Disposes the component container that InitializeComponent creates, together with the
        /// form.
        /// </summary>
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

        private System.ComponentModel.IContainer components;

        /// <summary>
        /// Sets form-wide options before the constructor builds the controls. The minimum size is
        /// given at 96 DPI and scaled to the current DPI.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.AutoScaleMode = AutoScaleMode.Dpi;
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.MinimumSize = new System.Drawing.Size(500, 450).ScaleToCurrentDpi();
            this.Text = DataBindingWizardResources.WebApiHttpHeadersFormHeader;
            this.ShowIcon = false;
        }
    }
}
