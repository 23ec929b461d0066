/*
 * Edits one JSON/XML data set in a collection. The editor has a name box, a tree query editor, a
 * query text box, and a bottom row with an insert-parameter link and a validate button. These sit
 * in a four-row table whose second row takes the remaining height. The controls are built once,
 * then attached to each view model passed to OnSetViewModel: text boxes bind two-way, the name
 * box's color follows the name's validity, and the link and button bind to view-model commands.
 */
using System.Drawing;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels;
using GrapeCity.ActiveReports.Design.DdrDesigner.Controls;
using GrapeCity.ActiveReports.Viewer.Common;
using GrapeCity.ActiveReports.Viewer.Common.Internal;
using GrapeCity.ActiveReports.Viewer.Win;
using GrapeCity.ActiveReports.Design.Resources.SmartPanels;

namespace GrapeCity.ActiveReports.Design.DataBindingWizard.Views
{
    using TextBox = System.Windows.Forms.TextBox;
    internal class JsonXmlDataSetControl : CollectionItemEditor<TreeQueryViewModelXml>
    {
        private TextBox _nameTextBox;
        private TextBox _queryTextBox;
        private LinkLabel _selectParameter;
        private Button _validate;
        private TreeQueryEditorControl _queryEditor;

        public JsonXmlDataSetControl(DataWizardUiFactory ui) : base(ui)
        {
            InitializeComponent();
        }

        private void InitializeComponent()
        {
            SuspendLayout();

            this.Margin = Padding.Empty;
            this.Padding = Padding.Empty;

            AutoScaleMode = AutoScaleMode.Dpi;
            AutoScaleDimensions = new SizeF(96F, 96F);

            var frame = new TableLayoutPanel() { RowCount = 4, ColumnCount = 2, Dock = DockStyle.Fill, Padding = Padding.Empty, Margin = Padding.Empty };
            frame.Font = DefaultFontFactory.ApplicationDefaultFont;
            frame.ColumnStyles.Add(new ColumnStyle());
            frame.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100));

            frame.RowStyles.Add(new RowStyle(SizeType.Absolute, 25));
            frame.RowStyles.Add(new RowStyle(SizeType.Percent, 100));
            frame.RowStyles.Add(new RowStyle(SizeType.Absolute, 25));
            frame.RowStyles.Add(new RowStyle(SizeType.Absolute, 25));

            var nameLabel = DataWizardUiFactory.Label(DataBindingWizardResources.DataSetNameHeader);
            nameLabel.Padding = new Padding(4, 4, 4, 6);
            nameLabel.TextAlign = ContentAlignment.TopLeft;
            frame.Controls.Add(nameLabel, 0 , 0);
            _nameTextBox = DataWizardUiFactory.TextBox(false);
            _nameTextBox.Dock = DockStyle.Fill;
            _nameTextBox.Margin = new Padding(1);
            frame.Controls.Add(_nameTextBox, 1, 0);

            var queryLabel = DataWizardUiFactory.Label(DataBindingWizardResources.JsonPathLabel);
            queryLabel.Padding = new Padding(4, 4, 4, 6);
            queryLabel.TextAlign = ContentAlignment.TopLeft;
            frame.Controls.Add(queryLabel, 0, 1);

            _queryEditor = new TreeQueryEditorControl()
            {
                Name = "DefaultFocus", 
                Dock = DockStyle.Fill, 
                Margin = new Padding(1, 5, 1, 5)
            };
            frame.Controls.Add(_queryEditor, 1, 1);

            var queryLabel2 = DataWizardUiFactory.Label(DataBindingWizardResources.JsonQueryLabel);
            queryLabel2.Padding = new Padding(4, 4, 4, 6);
            queryLabel2.TextAlign = ContentAlignment.TopLeft;
            frame.Controls.Add(queryLabel2, 0, 2);

            _queryTextBox = DataWizardUiFactory.TextBox(false);
            _queryTextBox.Dock = DockStyle.Fill;
            _queryTextBox.Margin = new Padding(1);
            frame.Controls.Add(_queryTextBox, 1, 2);

            _selectParameter = DataWizardUiFactory.Link(DataBindingWizardResources.InsertParameter);
            _selectParameter.Dock = DockStyle.Left;
            frame.Controls.Add(_selectParameter, 0, 3);

            _validate = DataWizardUiFactory.Button(DataBindingWizardResources.ValidateCaption);
            _validate.Dock = DockStyle.Right;
            _validate.AutoSize = true;
            frame.Controls.Add(_validate, 1, 3);

            Controls.Add(frame);
            ResumeLayout(true);
        }

        protected override void OnSetViewModel(TreeQueryViewModelXml viewModel)
        {
            if (viewModel != null)
            {
                _queryEditor.ViewModel = viewModel.QueryEditor;
                // The parameter link gets a delegate rather than a number, so the caret position
                // in the query box is read when the binding calls it, not fixed at bind time.
                AddBindings(
                    viewModel.TwoWayBind(_nameTextBox, m => m.DataSetName, (t, v) => t.DataSetName = v),
                    viewModel.TwoWayBind(_queryTextBox, m => m.Query, (t, v) => t.Query = v),
                    viewModel.Bind(m => m.IsDataSetNameValid, _nameTextBox,
                        (c, v) => { c.BackColor = v ? DataWizardUiFactory.ValidBackgroundColor : DataWizardUiFactory.InvalidBackgroundColor; }),
                    _validate.Bind(viewModel.ValidateCommand),
                    _selectParameter.Bind(viewModel.LinkParameterCommand, () => _queryTextBox.SelectionStart)
                );
            }
            else
            {
                // With no view model, both text boxes are emptied and the name box returns to the
                // valid color, so an earlier invalid highlight does not remain; the query editor
                // keeps its previous view model.
                _nameTextBox.Text = string.Empty;
                _nameTextBox.BackColor = DataWizardUiFactory.ValidBackgroundColor;
                _queryTextBox.Text = string.Empty;
            }
        }
    }
}
