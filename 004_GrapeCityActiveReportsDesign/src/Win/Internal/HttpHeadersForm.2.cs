/*
 * A modal dialog for editing a web API's HTTP headers as name/value rows in a DataGridView bound
 * to the view model's HttpHeaders. The static constructor fills AllAvailableKeys, which supplies
 * auto-complete for header names. The instance constructor runs InitializeComponent for the form's
 * DPI and title settings, then builds a title label, the grid and an OK/Cancel bar. Clicking a
 * row's link cell asks the view model to pick a parameter and writes that parameter's display
 * value into the header's Value.
 */
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.DataBindingWizard;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.Design.Win.Internal;

namespace GrapeCity.ActiveReports.Design.Win.Internal;

internal partial class HttpHeadersForm : Form
{
    private int buttonPanelHeight;

    static HttpHeadersForm()
    {
        // These are suggestions only: SuggestAppend still lets the Name cell take any text.
        AllAvailableKeys = new string[15]
        {
            "Accept", "Access-Control-Allow-Headers", "Access-Control-Allow-Methods", "Access-Control-Allow-Origin", "Authorization", "Cache-Control", "Cookie", "Connection", "Content-Length", "Content-Type",
            "Host", "Keep-Alive", "Server", "Set-Cookie", "User-Agent"
        };
    }

    public HttpHeadersForm(WebApiViewModel viewModel)
    {
        buttonPanelHeight = 60;
        _viewModel = viewModel;
        InitializeComponent();
        SuspendLayout();
        BackColor = Color.White;
        Label label = ControlFactory.Label(DataBindingWizardResources.ConfigureHttpHeaders);
        label.Dock = DockStyle.Fill;
        label.Padding = new Padding(15, 10, 10, 0);
        label.AutoSize = true;
        Panel panel = new Panel();
        // The 60-pixel height and the padding are given at 96 DPI and scaled to the current DPI,
        // which matches the baseline set in InitializeComponent.
        panel.Height = DpiScaler.ScaleToCurrentDpiY(buttonPanelHeight);
        panel.BackColor = ControlFactory.ButtonsPanelBackColor;
        panel.Padding = new Padding(DpiScaler.ScaleToCurrentDpiX(20), DpiScaler.ScaleToCurrentDpiY(17), DpiScaler.ScaleToCurrentDpiX(20), DpiScaler.ScaleToCurrentDpiY(17));
        panel.Dock = DockStyle.Fill;
        panel.Margin = new Padding(0);
        _buttonsPanel = panel;
        _okButton = ControlFactory.Button(CommonSmartPanel.OKButtonCaption);
        // Both buttons dock Right, so the order in which they are added to the panel decides which
        // one sits at the far right.
        _okButton.Dock = DockStyle.Right;
        _okButton.Size = DpiScaler.ScaleToCurrentDpi(_okButton.Size);
        // Each button's DialogResult closes the modal form with that result, and CancelButton also
        // maps Esc to Cancel.
        _okButton.DialogResult = DialogResult.OK;
        _cancelButton = ControlFactory.Button(CommonSmartPanel.CancelButtonCaption);
        _cancelButton.Dock = DockStyle.Right;
        _cancelButton.Size = DpiScaler.ScaleToCurrentDpi(_cancelButton.Size);
        _cancelButton.DialogResult = DialogResult.Cancel;
        base.CancelButton = _cancelButton;
        _buttonsPanel.Controls.Add(_okButton);
        _buttonsPanel.Controls.Add(_cancelButton);
        _headersTable = new DataGridView();
        _headersTable.BeginInit();
        _headersTable.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.AutoSize;
        _headerType = new DataGridViewTextBoxColumn();
        _headersTable.Dock = DockStyle.Fill;
        _headersTable.Location = new Point(0, 0);
        _headersTable.Name = "HttpHeaders";
        _headersTable.RowTemplate.Height = DpiScaler.ScaleToCurrentDpiY(25);
        DataGridViewTextBoxColumn headerType = _headerType;
        headerType.AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
        headerType.HeaderText = DataBindingWizardResources.AdvancedPropertyNameCaption;
        headerType.Name = "Name";
        headerType.DataPropertyName = "Name";
        _headerValue = new DataGridViewTextBoxColumn();
        DataGridViewTextBoxColumn headerValue = _headerValue;
        headerValue.AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
        headerValue.HeaderText = DataBindingWizardResources.AdvancedPropertyValueCaption;
        headerValue.Name = "Value";
        headerValue.DataPropertyName = "Value";
        _parameter = new DataGridViewLinkColumn();
        DataGridViewLinkColumn parameter = _parameter;
        parameter.AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
        parameter.Name = "ParameterLink";
        parameter.HeaderText = DataBindingWizardResources.HeaderOfParameterColumn;
        parameter.ReadOnly = true;
        parameter.Resizable = DataGridViewTriState.True;
        parameter.Text = DataBindingWizardResources.SelectParameterCaption;
        // Every row shows the same select-parameter caption rather than a bound value.
        parameter.UseColumnTextForLinkValue = true;
        _headersTable.Margin = new Padding(15, 10, 15, 10);
        // With auto-generation off, only the three columns above appear, and DataPropertyName ties
        // each text column to the HttpHeader property of the same name.
        _headersTable.AutoGenerateColumns = false;
        _headersTable.Columns.AddRange(_headerType, _headerValue, _parameter);
        BindingList<HttpHeader> bindingList = new BindingList<HttpHeader>(_viewModel.HttpHeaders);
        // AllowNew adds the blank new row at the bottom of the grid, which HeadersTable_CellClick
        // has to skip.
        bindingList.AllowNew = true;
        bindingList.AllowRemove = true;
        _headersTable.DataSource = bindingList;
        _headersTable.CellClick += HeadersTable_CellClick;
        _headersTable.EditingControlShowing += HeadersTable_EditingControlShowing;
        _headersTable.EndInit();
        TableLayoutPanel tableLayoutPanel = new TableLayoutPanel();
        tableLayoutPanel.Dock = DockStyle.Fill;
        tableLayoutPanel.ColumnCount = 1;
        tableLayoutPanel.ColumnStyles.Add(new ColumnStyle());
        tableLayoutPanel.RowCount = 3;
        // There are three rows: the title label sized to its content, the grid taking all
        // remaining height, and the button bar sized to its content.
        tableLayoutPanel.RowStyles.Add(new RowStyle
        {
            SizeType = SizeType.AutoSize
        });
        tableLayoutPanel.RowStyles.Add(new RowStyle
        {
            SizeType = SizeType.Percent,
            Height = 100f
        });
        tableLayoutPanel.RowStyles.Add(new RowStyle
        {
            SizeType = SizeType.AutoSize
        });
        tableLayoutPanel.Controls.Add(label, 0, 0);
        tableLayoutPanel.Controls.Add(_headersTable, 0, 1);
        tableLayoutPanel.Controls.Add(_buttonsPanel, 0, 2);
        Controls.Add(tableLayoutPanel);
        ResumeLayout(performLayout: true);
    }

    private void HeadersTable_EditingControlShowing(object sender, DataGridViewEditingControlShowingEventArgs e)
    {
        // The grid can reuse one editing TextBox across cells. The name column (index 0) turns
        // suggestions on and fills their source only while it is empty. Other columns switch
        // suggestions off so they don't carry over.
        if (_headersTable.CurrentCell.ColumnIndex == 0)
        {
            if (e.Control is TextBox textBox)
            {
                textBox.AutoCompleteMode = AutoCompleteMode.SuggestAppend;
                if (textBox.AutoCompleteCustomSource == null || textBox.AutoCompleteCustomSource.Count == 0)
                {
                    textBox.AutoCompleteCustomSource = GetAllAvailableKeys();
                    textBox.AutoCompleteSource = AutoCompleteSource.CustomSource;
                }
            }
        }
        else if (e.Control is TextBox textBox2)
        {
            textBox2.AutoCompleteMode = AutoCompleteMode.None;
        }
    }

    private void HeadersTable_CellClick(object sender, DataGridViewCellEventArgs e)
    {
        // Only the link column (index 2) responds. The column header row (-1) and the last row,
        // which is the new-row placeholder, are ignored; for example, with RowCount 4, only rows 0
        // to 2 open the parameter picker.
        if (e.ColumnIndex != 2 || e.RowIndex < 0 || e.RowIndex == _headersTable.RowCount - 1)
        {
            return;
        }
        HttpHeader header = _headersTable.Rows[e.RowIndex].DataBoundItem as HttpHeader;
        if (header != null)
        {
            // The callback captures header, so the chosen parameter's DisplayValue is written to
            // the row that was clicked.
            _viewModel.SelectParameter(delegate(ParameterInfo param)
            {
                header.Value = param.DisplayValue;
            }, "HttpHeader");
        }
    }

    private AutoCompleteStringCollection GetAllAvailableKeys()
    {
        AutoCompleteStringCollection autoCompleteStringCollection = new AutoCompleteStringCollection();
        autoCompleteStringCollection.AddRange(AllAvailableKeys);
        return autoCompleteStringCollection;
    }

    protected override void Dispose(bool disposing)
    {
        if (disposing && components != null)
        {
            components.Dispose();
        }
        base.Dispose(disposing);
    }

    private void InitializeComponent()
    {
        components = new System.ComponentModel.Container();
        base.AutoScaleMode = AutoScaleMode.Dpi;
        base.AutoScaleDimensions = new SizeF(96f, 96f);
        MinimumSize = DpiScaler.ScaleToCurrentDpi(new Size(500, 450));
        Text = DataBindingWizardResources.WebApiHttpHeadersFormHeader;
        base.ShowIcon = false;
    }
}
