/*
 * Shows a dialog for editing HTTP headers in a grid bound directly to the view model's header
 * list. The grid has name, value and parameter-link columns. Name cells suggest common header
 * names while typing. Clicking a row's link asks the view model to pick a parameter and writes
 * that parameter's display value into the row's value. The layout stacks a caption, the grid and a
 * strip with OK and Cancel buttons.
 */
using GrapeCity.ActiveReports.Design.DataBindingWizard;
using GrapeCity.ActiveReports.Design.Resources;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;


namespace GrapeCity.ActiveReports.Design.Win.Internal
{
  internal partial class HttpHeadersForm : Form
  {
    /// <summary>
    /// This is the fixed height of the OK/Cancel strip; the padding of 17 above and below leaves 26
    /// pixels for the buttons.
    /// </summary>
    int buttonPanelHeight = 60;

    public HttpHeadersForm(HttpHeadersViewModel viewModel, BindingContext factory)
    {
      _viewModel = viewModel;
      InitializeComponent();
      // InitializeComponent runs first so the components container exists and the title and
      // minimum size are already set.
      this.SuspendLayout();

      this.BackColor = Color.White;

      var label = factory.Label(DataBindingWizardResources.ConfigureHttpHeaders);
      label.Dock = DockStyle.Fill;
      label.Padding = new Padding(15, 10, 10, 0);
      label.AutoSize = true;

      Panel panel = new Panel();
      panel.Height = buttonPanelHeight;
      panel.BackColor = factory.ButtonsPanelBackColor;
      panel.Padding = new Padding(20, 17, 20, 17);
      panel.Dock = DockStyle.Fill;
      panel.Margin = new Padding(0);
      _buttonsPanel = panel;

      // Both buttons dock right. Cancel is added last, so it is docked first at the far right and
      // OK sits to its left. Their DialogResult values close a modal dialog with that result.
      _okButton = factory.Button(CommonSmartPanel.OKButtonCaption);
      _okButton.Dock = DockStyle.Right;
      _okButton.DialogResult = DialogResult.OK;

      _cancelButton = factory.Button(CommonSmartPanel.CancelButtonCaption);
      _cancelButton.Dock = DockStyle.Right;
      _cancelButton.DialogResult = DialogResult.Cancel;
      // Assigning CancelButton makes Escape close the form with Cancel.
      this.CancelButton = _cancelButton;

      _buttonsPanel.Controls.Add(_okButton);
      _buttonsPanel.Controls.Add(_cancelButton);

      _headersTable = new DataGridView();
      ((System.ComponentModel.ISupportInitialize)(_headersTable)).BeginInit();
      _headersTable.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.AutoSize;
      _headerType = new DataGridViewTextBoxColumn();

      _headersTable.Dock = DockStyle.Fill;
      _headersTable.Location = new Point(0, 0);
      _headersTable.Name = "HttpHeaders";
      _headersTable.RowTemplate.Height = 25;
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
      _headersTable.AutoGenerateColumns = false;
      _headersTable.Columns.AddRange(new DataGridViewColumn[] {
              _headerType,
              _headerValue,
              _parameter
             });

      // BindingList wraps the view model's list rather than copying it, so rows added or deleted
      // in the grid change that list directly.
      var dataSource = new BindingList<HttpHeader>(_viewModel.HttpHeaders);
      dataSource.AllowNew = true;
      dataSource.AllowRemove = true;
      // AutoGenerateColumns is false, so only the three columns defined here are shown. The first
      // two columns bind to the Name and Value properties through DataPropertyName.
      _headersTable.DataSource = dataSource;

      _headersTable.CellClick += HeadersTable_CellClick;
      _headersTable.EditingControlShowing += HeadersTable_EditingControlShowing;
      ((System.ComponentModel.ISupportInitialize)(this._headersTable)).EndInit();

      var form = new TableLayoutPanel();
      form.Dock = DockStyle.Fill;
      form.ColumnCount = 1;
      form.ColumnStyles.Add(new ColumnStyle());
      form.RowCount = 3;
      form.RowStyles.Add(new RowStyle(SizeType.AutoSize));
      // The middle row takes all remaining height, so the grid grows with the form while the
      // caption and the buttons keep their natural size.
      form.RowStyles.Add(new RowStyle(SizeType.Percent)
      {
        Height = 100
      });
      form.RowStyles.Add(new RowStyle(SizeType.AutoSize));

      form.Controls.Add(label, 0, 0);
      form.Controls.Add(_headersTable, 0, 1);
      form.Controls.Add(_buttonsPanel, 0, 2);

      this.Controls.Add(form);

      this.ResumeLayout(true);
    }

    private void HeadersTable_EditingControlShowing(object sender, DataGridViewEditingControlShowingEventArgs e)
    {
      // The grid reuses one editing TextBox across columns. The Name column switches autocomplete
      // on, and the other columns must switch it off again. The suggestion list is attached only
      // once, while the box has none.
      if (_headersTable.CurrentCell.ColumnIndex == 0)
      {
        TextBox tb = e.Control as TextBox;
        tb.AutoCompleteMode = AutoCompleteMode.SuggestAppend;
        if (tb.AutoCompleteCustomSource == null || tb.AutoCompleteCustomSource.Count == 0)
        {
          tb.AutoCompleteCustomSource = GetAllAvailableKeys();
          tb.AutoCompleteSource = AutoCompleteSource.CustomSource;
        }
      }
      else
      {
        TextBox tb = e.Control as TextBox;
        tb.AutoCompleteMode = AutoCompleteMode.None;
      }
    }

    private void HeadersTable_CellClick(object sender, DataGridViewCellEventArgs e)
    {
      if (e.ColumnIndex == 2)
      {
        // The last row is the grid's placeholder row for new entries and has no bound header, so
        // clicks on it and on the column header are ignored.
        if (e.RowIndex >= 0 && e.RowIndex != _headersTable.RowCount - 1)
        {
          var header = _headersTable.Rows[e.RowIndex].DataBoundItem as HttpHeader;
          if (header != null)
          {
            // The callback runs when a parameter is chosen and stores its display value in the
            // header's Value.
            _viewModel.SelectParameter(parameter =>
              header.Value = parameter.DisplayValue,
              "HttpHeader"
            );
          }
        }
      }
    }

    /// <summary>
    /// Each call builds a new collection filled with the fixed list of common header names.
    /// </summary>
    AutoCompleteStringCollection GetAllAvailableKeys()
    {
      var stringCollection = new AutoCompleteStringCollection();
      stringCollection.AddRange(AllAvailableKeys);
      return stringCollection;
    }

    static readonly string[] AllAvailableKeys = new[] {
      "Accept", "Access-Control-Allow-Headers",
      "Access-Control-Allow-Methods",
      "Access-Control-Allow-Origin",
      "Authorization", "Cache-Control",
      "Cookie", "Connection",
      "Content-Length", "Content-Type",
      "Host",  "Keep-Alive", "Server",
      "Set-Cookie", "User-Agent" };

    /// <summary>
    /// Releases the components container created in InitializeComponent together with the form.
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

    private void InitializeComponent()
    {
      this.components = new System.ComponentModel.Container();
      this.AutoScaleMode = AutoScaleMode.Font;
      this.MinimumSize = new Size(500, 450);
      this.Text = DataBindingWizardResources.WebApiHttpHeadersFormHeader;
      this.ShowIcon = false;
    }
  }
}
