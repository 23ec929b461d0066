/*
 * A WinForms editor for a query model, laid out as a four-row table: dataset name, a tree query
 * editor, a query text box, then an insert-parameter link and a validate button. When a model is
 * set, the name and query are two-way bound, the name box is tinted by validity and both actions
 * are bound to model commands. A null model blanks the fields.
 */
using System.Linq.Expressions;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.DataBindingWizard;
using GrapeCity.ActiveReports.Viewer.Common.Internal;
using GrapeCity.ActiveReports.Viewer.Win;
using GrapeCity.Viewer.Common.Model;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	internal class DataSetQueryPanel : ViewModelEditorBase<QueryModel>
	{
		public DataSetQueryPanel(DesignControlFactory ui) : base(ui)
		{
			InitializeComponent();
		}

		private TextBox _nameTextBox;
		private TextBox _queryTextBox;
		private LinkLabel _selectParameter;
		private Button _validate;
		private TreeQueryEditorControl _queryEditor;

		/// <summary>
		/// Column 0 sizes to the labels and column 1 takes the rest of the width. Rows 0, 2 and 3
		/// are fixed at 25 px, so row 1 gives all the remaining height to the tree editor.
		/// </summary>
		private void InitializeComponent()
		{
			SuspendLayout();
			Margin = Padding.Empty;
			Padding = Padding.Empty;
			AutoScaleMode = AutoScaleMode.Dpi;
			AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);

			var layoutPanel = new TableLayoutPanel
				{
					RowCount = 4,
					ColumnCount = 2,
					Dock = DockStyle.Fill,
					Padding = Padding.Empty,
					Margin = Padding.Empty,
					Font = DefaultFontFactory.ApplicationDefaultFont
				};
			layoutPanel.ColumnStyles.Add(new ColumnStyle());
			layoutPanel.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100));
			layoutPanel.RowStyles.Add(new RowStyle(SizeType.Absolute, 25));
			layoutPanel.RowStyles.Add(new RowStyle(SizeType.Percent, 100));
			layoutPanel.RowStyles.Add(new RowStyle(SizeType.Absolute, 25));
			layoutPanel.RowStyles.Add(new RowStyle(SizeType.Absolute, 25));

			var nameLabel = DesignControlFactory.Label(DataBindingWizardResources.DataSetNameHeader);
			nameLabel.Padding = new Padding(4, 4, 4, 6);
			nameLabel.TextAlign = System.Drawing.ContentAlignment.TopLeft;
			layoutPanel.Controls.Add(nameLabel, 0, 0);

			_nameTextBox = DesignControlFactory.TextBox(false);
			_nameTextBox.Dock = DockStyle.Fill;
			_nameTextBox.Margin = new Padding(1);
			layoutPanel.Controls.Add(_nameTextBox, 1, 0);

			var label = DesignControlFactory.Label(DataBindingWizardResources.JsonPathLabel);
			label.Padding = new Padding(4, 4, 4, 6);
			label.TextAlign = System.Drawing.ContentAlignment.TopLeft;
			layoutPanel.Controls.Add(label, 0, 1);

			_queryEditor = new TreeQueryEditorControl()
			{
				Name = "DefaultFocus",
				Dock = DockStyle.Fill,
				Margin = new Padding(1, 5, 1, 5)
			};
			layoutPanel.Controls.Add(_queryEditor, 1, 1);

			var queryLabel = DesignControlFactory.Label(DataBindingWizardResources.JsonQueryLabel);
			queryLabel.Padding = new Padding(4, 4, 4, 6);
			queryLabel.TextAlign = System.Drawing.ContentAlignment.TopLeft;
			layoutPanel.Controls.Add(queryLabel, 0, 2);

			_queryTextBox = DesignControlFactory.TextBox(false);
			_queryTextBox.Dock = DockStyle.Fill;
			_queryTextBox.Margin = new Padding(1);
			layoutPanel.Controls.Add(_queryTextBox, 1, 2);

			_selectParameter = DesignControlFactory.Link(DataBindingWizardResources.InsertParameter);
			_selectParameter.Dock = DockStyle.Left;
			layoutPanel.Controls.Add(_selectParameter, 0, 3);

			_validate = DesignControlFactory.Button(DataBindingWizardResources.ValidateCaption);
			_validate.Dock = DockStyle.Right;
			_validate.AutoSize = true;
			layoutPanel.Controls.Add(_validate, 1, 3);

			Controls.Add(layoutPanel);
			ResumeLayout(true);
		}

		protected override void OnSetViewModel(QueryModel viewModel)
		{
			if (viewModel != null)
			{
				_queryEditor.ViewModel = viewModel.QueryEditor;
				// The parameter link gets the query box's SelectionStart as a delegate, so the
				// caret position is read when the command runs, not captured here.
				AddBindings(
					viewModel.TwoWayBind(_nameTextBox, m => m.DataSetName, (t, v) => t.DataSetName = v),
					viewModel.TwoWayBind(_queryTextBox, m => m.Query, (t, v) => t.Query = v),
					viewModel.Bind(m => m.IsDataSetNameValid, _nameTextBox, (c, v) => c.BackColor = v ? DesignControlFactory.ValidBackgroundColor : DesignControlFactory.InvalidBackgroundColor),
					_validate.Bind(viewModel.ValidateCommand),
					_selectParameter.Bind(viewModel.LinkParameterCommand, () => _queryTextBox.SelectionStart));
			}
			else
			{
				// The valid color is restored as well, so an invalid tint from a previous model
				// does not stay on the empty box.
				_nameTextBox.Text = string.Empty;
				_nameTextBox.BackColor = DesignControlFactory.ValidBackgroundColor;
				_queryTextBox.Text = string.Empty;
			}
		}
	}
}
