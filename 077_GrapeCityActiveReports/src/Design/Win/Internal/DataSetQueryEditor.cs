/*
 * Builds the editor for one data set: a grid holding a name box, a tree query editor, a query text
 * box, an insert-parameter link and a validate button. OnSetViewModel links these controls to a
 * QueryViewModel through bindings, or blanks the inputs when it is given null.
 */
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.DataBindingWizard;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DataSource.SmartPanel;
using GrapeCity.ActiveReports.Viewer.Common.Internal;
using GrapeCity.ActiveReports.Viewer.Win;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
    internal class DataSetQueryEditor  : ViewBase<QueryViewModel>
    {
        private TextBox _nameTextBox, _queryTextBox;
        private LinkLabel _selectParameter;
        private TreeQueryEditorControl _queryEditor;
        private Button _validate;

        public DataSetQueryEditor(ControlFactory binder) : base(binder)
        {
            InitializeComponent();
        }
        private void InitializeComponent()
        {
            this.SuspendLayout();
            this.Margin = Padding.Empty;
            this.Padding = Padding.Empty;
            this.AutoScaleMode = AutoScaleMode.Dpi;
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);

            var wrapperPanel = new TableLayoutPanel() {
                RowCount = 4,
                ColumnCount = 2,
                Dock = DockStyle.Fill,
                Padding = Padding.Empty,
                Margin = Padding.Empty,
                Font = DefaultFontFactory.ApplicationDefaultFont
            };

            wrapperPanel.ColumnStyles.Add(new ColumnStyle());
            wrapperPanel.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
            wrapperPanel.RowStyles.Add(new RowStyle(SizeType.Absolute, 25F));
            wrapperPanel.RowStyles.Add(new RowStyle(SizeType.Percent, 100F));
            wrapperPanel.RowStyles.Add(new RowStyle(SizeType.Absolute, 25F));
            wrapperPanel.RowStyles.Add(new RowStyle(SizeType.Absolute, 25F));

            var lbName = ControlFactory.Label(DataBindingWizardResources.DataSetNameHeader);
            lbName.Padding = new Padding(4, 4, 4, 6);
            lbName.TextAlign = System.Drawing.ContentAlignment.TopLeft;

            wrapperPanel.Controls.Add(lbName, 0, 0);

            _nameTextBox = ControlFactory.TextBox(withTab: false);
            _nameTextBox.Dock = DockStyle.Fill;
            _nameTextBox.Margin = new Padding(1);

            wrapperPanel.Controls.Add(_nameTextBox, 1, 0);

            var lbPath = ControlFactory.Label(DataBindingWizardResources.JsonPathLabel);
            lbPath.Padding = new Padding(4, 4, 4, 6);
            lbPath.TextAlign = System.Drawing.ContentAlignment.TopLeft;

            wrapperPanel.Controls.Add(lbPath, 0, 1);

            _queryEditor = new TreeQueryEditorControl()
            {
                Name = "DefaultFocus",
                Dock = DockStyle.Fill,
                Margin = new Padding(1, 5, 1, 5)
            };

            wrapperPanel.Controls.Add(_queryEditor, 1, 1);

            var lbQuery = ControlFactory.Label(DataBindingWizardResources.JsonQueryLabel);
            lbQuery.Padding = new Padding(4, 4, 4, 6);
            lbQuery.TextAlign = System.Drawing.ContentAlignment.TopLeft;

            wrapperPanel.Controls.Add(lbQuery, 0, 2);

            _queryTextBox = ControlFactory.TextBox(withTab: false);
            _queryTextBox.Dock = DockStyle.Fill;
            _queryTextBox.Margin = new Padding(1);

            wrapperPanel.Controls.Add(_queryTextBox, 1, 2);

            _selectParameter = ControlFactory.Link(DataBindingWizardResources.InsertParameter);
            _selectParameter.Dock = DockStyle.Left;

            wrapperPanel.Controls.Add(_selectParameter, 0, 3);

            _validate = ControlFactory.Button(DataBindingWizardResources.ValidateCaption);
            _validate.Dock = DockStyle.Right;
            _validate.AutoSize = true;
            
            wrapperPanel.Controls.Add(_validate, 1, 3);

            this.Controls.Add(wrapperPanel);
            this.ResumeLayout(true);
        }

        protected override void OnSetViewModel(QueryViewModel value)
        {
            if (value != null)
            {
                _queryEditor.ViewModel = value.QueryEditor;
                // Name and query stay in sync in both directions. The name box turns the invalid
                // color while IsDataSetNameValid is false, and the link passes the query box's
                // caret position to the parameter command.
                AddBindings(
                    value.TwoWayBind(_nameTextBox, m => m.DataSetName, (m, b) => m.DataSetName = b),
                    value.TwoWayBind(_queryTextBox, m => m.Query, (m, b) => m.Query = b),
                    value.Bind(m => m.IsDataSetNameValid, _nameTextBox, (e, b) => e.BackColor = b ? ControlFactory.ValidBackgroundColor : ControlFactory.InvalidBackgroundColor),
                    _validate.Bind(value.ValidateCommand),
                    _selectParameter.Bind(value.LinkParameterCommand, () => _queryTextBox.SelectionStart)
                    );
            }
            else
            {
                // With no model, both texts are emptied and the name color is reset, so no invalid
                // marking from the last model stays visible.
                _nameTextBox.Text = string.Empty;
                _nameTextBox.BackColor = ControlFactory.ValidBackgroundColor;
                _queryTextBox.Text = string.Empty;
            }
        }
    }
}
