/*
 * Edits a dataset's name and query in a four-row grid, built once in the constructor: name box,
 * tree query editor, query text box and an insert-parameter link. The OnSetViewModel override then
 * hands the model's QueryEditor to the tree editor and binds both boxes two ways, the name box
 * colour to name validity, and the link to the parameter command.
 */
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.DataBindingWizard;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DataSource.SmartPanel;
using GrapeCity.ActiveReports.Viewer.Common.Internal;
using GrapeCity.ActiveReports.Viewer.Win;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
    /// <summary>
    /// Edits one dataset's name and query. The view model can be swapped at runtime or set to null.
    /// </summary>
    class DataSetEditor : ViewModelControl<QueryViewModel>
    {
        TextBox _nameTextBox;
        TextBox _queryTextBox;
        LinkLabel _selectParameter;
        DdrDesigner.Designers.DataSource.SmartPanel.TreeQueryEditorControl _queryEditor;

        public DataSetEditor(ControlFactory loader) : base(loader)
        {
            InitializeComponent();
        }

        private void InitializeComponent()
        {
            SuspendLayout();
            Margin = Padding.Empty;
            Padding = Padding.Empty;
            AutoScaleMode = AutoScaleMode.Dpi;
            AutoScaleDimensions = new System.Drawing.SizeF((float)96, (float)96);

            var table = new TableLayoutPanel()
            {
                RowCount = 4,
                ColumnCount = 2,
                Dock = DockStyle.Fill,
                Padding = Padding.Empty,
                Margin = Padding.Empty,
                Font = DefaultFontFactory.ApplicationDefaultFont,
            };

            table.ColumnStyles.Add(new ColumnStyle());
            table.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100));
            table.RowStyles.Add(new RowStyle(SizeType.Absolute, 25));
            table.RowStyles.Add(new RowStyle(SizeType.Percent, 100));
            table.RowStyles.Add(new RowStyle(SizeType.Absolute, 25));
            table.RowStyles.Add(new RowStyle(SizeType.Absolute, 25));

            var nameLabel = ControlFactory.Label(DataBindingWizardResources.DataSetNameHeader);
            nameLabel.Padding = new Padding(4, 4, 4, 6);
            nameLabel.TextAlign = System.Drawing.ContentAlignment.TopLeft;
            table.Controls.Add(nameLabel, 0, 0);

            _nameTextBox = ControlFactory.TextBox();
            _nameTextBox.Dock = DockStyle.Fill;
            _nameTextBox.Margin = new Padding(1);
            table.Controls.Add(_nameTextBox, 1, 0);

            var pathLabel = ControlFactory.Label(DataBindingWizardResources.JsonPathLabel);
            pathLabel.Padding = new Padding(4, 4, 4, 6);
            pathLabel.TextAlign = System.Drawing.ContentAlignment.TopLeft;
            table.Controls.Add(pathLabel, 0, 1);

            _queryEditor = new DdrDesigner.Designers.DataSource.SmartPanel.TreeQueryEditorControl
            {
                Name = "DefaultFocus",
                Dock = DockStyle.Fill,
                Margin = new Padding(1, 5, 1, 5),
            };
            table.Controls.Add(_queryEditor, 1, 1);

            var queryLabel = ControlFactory.Label(DataBindingWizardResources.JsonQueryLabel);
            queryLabel.Padding = new Padding(4, 4, 4, 6);
            queryLabel.TextAlign = System.Drawing.ContentAlignment.TopLeft;
            table.Controls.Add(queryLabel, 0, 2);

            _queryTextBox = ControlFactory.TextBox();
            _queryTextBox.Dock = DockStyle.Fill;
            _queryTextBox.Margin = new Padding(1);
            table.Controls.Add(_queryTextBox, 1, 2);

            _selectParameter = ControlFactory.Link(DataBindingWizardResources.InsertParameter);
            _selectParameter.Dock = DockStyle.Right;
            table.Controls.Add(_selectParameter, 1, 3);

            Controls.Add(table);
            ResumeLayout(true);
        }

        /// <summary>
        /// When the value is null, no bindings are added and the fields are reset, with the name
        /// box shown as valid again.
        /// </summary>
        protected override void OnSetViewModel(QueryViewModel value)
        {
            if (value != null)
            {
                _queryEditor.ViewModel = value.QueryEditor;
                // The link binding gets the caret position through a delegate, so the position is
                // read when the link is used rather than when the bindings are made.
                AddBindings
                (
                    value.TwoWayBind(_nameTextBox, m => m.DataSetName, (m, text) => m.DataSetName = text),
                    value.TwoWayBind(_queryTextBox, m => m.Query, (m, text) => m.Query = text),
                    value.Bind(m => m.IsDataSetNameValid, _nameTextBox, (c, valid) => c.BackColor = valid ? ControlFactory.ValidBackgroundColor : ControlFactory.InvalidBackgroundColor),
                    _selectParameter.Bind(value.LinkParameterCommand, () =>
                        _queryTextBox.SelectionStart)
                );
            }
            else
            {
                // This clears the visible text and detaches the query editor. Any earlier view model receives nothing here.
                _queryEditor.ViewModel = null;
                _nameTextBox.Text = string.Empty;
                // No binding sets this colour any more, so it is reset here; otherwise an
                // invalid-name colour from the last model would remain.
                _nameTextBox.BackColor = ControlFactory.ValidBackgroundColor;
                _queryTextBox.Text = string.Empty;
            }
        }
    }
}
