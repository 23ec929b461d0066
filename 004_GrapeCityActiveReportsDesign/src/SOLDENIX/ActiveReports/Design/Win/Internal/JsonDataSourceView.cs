/*
 * Builds a Windows Forms editor for a JSON data source and binds it to a JsonDataSourceViewModel2.
 * The editor is a four-row grid with a data set name box, a tree query editor, a query text box
 * and an insert-parameter link. The constructor creates the controls before any view model is set.
 * Setting a model hands its QueryEditor to the tree editor and binds the other controls; setting
 * null clears the text boxes instead.
 */
using System.Drawing;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.DataBindingWizard;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DataSource.SmartPanel;
using GrapeCity.ActiveReports.Viewer.Common.Internal;
using GrapeCity.ActiveReports.Viewer.Win;
using GrapeCity.ActiveReports.Viewer.Common;
using GrapeCity.ActiveReports.Design.Win.Internal;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
    internal partial class JsonDataSourceView : ViewModelEditorBase<JsonDataSourceViewModel2>
    {
        public JsonDataSourceView(BindingContext context) : base(context)
        {
            InitializeComponent();
        }
        private void InitializeComponent()
        {
            SuspendLayout();

            Margin = Padding.Empty;
            Padding = Padding.Empty;
            AutoScaleMode = AutoScaleMode.Dpi;
            AutoScaleDimensions = new SizeF(96f, 96f);

            var table = new TableLayoutPanel
            {
                RowCount = 4,
                ColumnCount = 2,
                Dock = DockStyle.Fill,
                Padding = Padding.Empty,
                Margin = Padding.Empty,
                Font = DefaultFontFactory.ApplicationDefaultFont
            };
            table.ColumnStyles.Add(new ColumnStyle());
            table.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100));
            table.RowStyles.Add(new RowStyle(SizeType.Absolute, 25));
            table.RowStyles.Add(new RowStyle(SizeType.Percent, 100));
            table.RowStyles.Add(new RowStyle(SizeType.Absolute, 25));
            table.RowStyles.Add(new RowStyle(SizeType.Absolute, 25));

            var dataSetNameLabel = Ui.Label(DataBindingWizardResources.DataSetNameHeader);
            dataSetNameLabel.Padding = new Padding(4, 4, 4, 6);
            dataSetNameLabel.TextAlign = ContentAlignment.TopLeft;
            table.Controls.Add(dataSetNameLabel, 0, 0);
            _nameTextBox = Ui.TextBox(false);
            _nameTextBox.Dock = DockStyle.Fill;
            _nameTextBox.Margin = new Padding(1);
            table.Controls.Add(_nameTextBox, 1, 0);

            var jsonPathLabel = Ui.Label(DataBindingWizardResources.JsonPathLabel);
            jsonPathLabel.Padding = new Padding(4, 4, 4, 6);
            jsonPathLabel.TextAlign = ContentAlignment.TopLeft;
            table.Controls.Add(jsonPathLabel, 0, 1);
            _queryEditor = new TreeQueryEditorControl{Name = "DefaultFocus", Dock = DockStyle.Fill, Margin = new Padding(1, 5, 1, 5)};
            table.Controls.Add(_queryEditor, 1, 1);
            var queryLabel = Ui.Label(DataBindingWizardResources.JsonQueryLabel);
            queryLabel.Padding = new Padding(4, 4, 4, 6);
            queryLabel.TextAlign = ContentAlignment.TopLeft;
            table.Controls.Add(queryLabel, 0, 2);
            _queryTextBox = Ui.TextBox(false);
            _queryTextBox.Dock = DockStyle.Fill;
            _queryTextBox.Margin = new Padding(1);
            table.Controls.Add(_queryTextBox, 1, 2);

            _selectParameter = Ui.Link(DataBindingWizardResources.InsertParameter);
            _selectParameter.Dock = DockStyle.Right;
            table.Controls.Add(_selectParameter, 1, 3);

            Controls.Add(table);

            ResumeLayout(true);
        }

        protected override void OnSetViewModel(JsonDataSourceViewModel2 m)
        {
            if (m != null)
            {
                _queryEditor.ViewModel = m.QueryEditor;
                // The name box's background follows IsDataSetNameValid. The link hands
                // LinkParameterCommand a callback that reads the query box's caret position.
                AddBindings(
                    m.TwoWayBind(_nameTextBox, x => x.DataSetName,
                        (JsonDataSourceViewModel2 vm, string text) => vm.DataSetName = text),
                    m.TwoWayBind(_queryTextBox, x => x.Query,
                        (JsonDataSourceViewModel2 vm, string text) => vm.Query = text),
                    m.Bind(x => x.IsDataSetNameValid, _nameTextBox,
                        (TextBox p, bool isValid) => p.BackColor = isValid ? Ui.ValidBackgroundColor : Ui.InvalidBackgroundColor),
                    _selectParameter.Bind(m.LinkParameterCommand,
                        () => _queryTextBox.SelectionStart)
                );
            }
            else
            {
                // Text and color are reset so no values from a previous model stay visible.
                _nameTextBox.Text = string.Empty;
                _nameTextBox.BackColor = Ui.ValidBackgroundColor;
                _queryTextBox.Text = string.Empty;
            }
        }
    }
}
