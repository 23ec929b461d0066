/*
 * Builds a panel for editing a data set: a name box, a tree query editor, a query text box, an
 * insert-parameter link and a validate button. When a DataSetItem is set, the controls are bound
 * to it. Name and query bind both ways, and name validity recolors the name box.
 */
using System.Linq.Expressions;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.DataBindingWizard;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DataSource.SmartPanel;
using GrapeCity.Viewer.Common;
using GrapeCity.ActiveReports.Viewer.Win;
using GrapeCity.ActiveReports.Viewer.Win.Internal;
using GrapeCity.ActiveReports.Viewer.Common.Internal;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	internal partial class DataSetQueryPanel : ViewModelHostBase<DataSetItem>
	{
		#region Constructor
		public DataSetQueryPanel(ControlFactory factory)
			: base(factory)
		{
			InitializeComponent();
		}
		#endregion

		#region InitializeComponent
		/// <summary>
		/// Row 1 takes the leftover height, so the tree editor grows with the panel while the other
		/// rows stay 25 pixels tall.
		/// </summary>
		private void InitializeComponent()
		{
			SuspendLayout();
			Margin = Padding.Empty;
			Padding = Padding.Empty;
			AutoScaleMode = AutoScaleMode.Dpi;
			AutoScaleDimensions = new System.Drawing.SizeF(96f, 96f);

			var layoutPanel = new TableLayoutPanel
			{
				RowCount = 4,
				ColumnCount = 2,
				Dock = DockStyle.Fill,
				Padding = Padding.Empty,
				Margin = Padding.Empty,
				Font = DefaultFontFactory.ApplicationDefaultFont
			};

			layoutPanel.ColumnStyles.Add(new ColumnStyle(SizeType.AutoSize));
			layoutPanel.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100f));

			layoutPanel.RowStyles.Add(new RowStyle(SizeType.Absolute, 25f));
			layoutPanel.RowStyles.Add(new RowStyle(SizeType.Percent, 100f));
			layoutPanel.RowStyles.Add(new RowStyle(SizeType.Absolute, 25f));
			layoutPanel.RowStyles.Add(new RowStyle(SizeType.Absolute, 25f));

			var label1 = ControlFactory.Label(DataBindingWizardResources.DataSetNameHeader);
			label1.Padding = new Padding(4, 4, 4, 6);
			label1.TextAlign = System.Drawing.ContentAlignment.TopLeft;
			layoutPanel.Controls.Add(label1, 0, 0);
			_nameTextBox = ControlFactory.TextBox(false);
			_nameTextBox.Dock = DockStyle.Fill;
			_nameTextBox.Margin = new Padding(1);
			layoutPanel.Controls.Add(_nameTextBox, 1, 0);

			var label2 = ControlFactory.Label(DataBindingWizardResources.JsonPathLabel);
			label2.Padding = new Padding(4, 4, 4, 6);
			label2.TextAlign = System.Drawing.ContentAlignment.TopLeft;
			layoutPanel.Controls.Add(label2, 0, 1);
			_queryEditor = new TreeQueryEditorControl() { Name = "DefaultFocus", Dock = DockStyle.Fill, Margin = new Padding(1, 5, 1, 5) };
			layoutPanel.Controls.Add(_queryEditor, 1, 1);

			var label3 = ControlFactory.Label(DataBindingWizardResources.JsonQueryLabel);
			label3.Padding = new Padding(4, 4, 4, 6);
			label3.TextAlign = System.Drawing.ContentAlignment.TopLeft;
			layoutPanel.Controls.Add(label3, 0, 2);
			_queryTextBox = ControlFactory.TextBox(false);
			_queryTextBox.Dock = DockStyle.Fill;
			_queryTextBox.Margin = new Padding(1);
			layoutPanel.Controls.Add(_queryTextBox, 1, 2);

			_selectParameter = ControlFactory.Link(DataBindingWizardResources.InsertParameter);
			_selectParameter.Dock = DockStyle.Left;
			layoutPanel.Controls.Add(_selectParameter, 0, 3);
			_validate = ControlFactory.Button(DataBindingWizardResources.ValidateCaption);
			_validate.Dock = DockStyle.Right;
			_validate.AutoSize = true;
			layoutPanel.Controls.Add(_validate, 1, 3);

			Controls.Add(layoutPanel);
			ResumeLayout(true);
		}
		#endregion

		#region Protected methods

		protected override void OnSetViewModel(DataSetItem value)
		{
			if (value != null)
			{
				_queryEditor.ViewModel = value.QueryEditor;
				// The link command gets the query box's caret position through a delegate rather
				// than a fixed value.
				AddBindings(
					value.TwoWayBind(_nameTextBox, m => m.DataSetName, (m, b) => m.DataSetName = b),
					value.TwoWayBind(_queryTextBox, m => m.Query, (m, b) => m.Query = b),
					value.Bind(m => m.IsDataSetNameValid, _nameTextBox, (p, b) => p.BackColor = b ? ControlFactory.ValidBackgroundColor : ControlFactory.InvalidBackgroundColor),
					_validate.Bind((IDelegateCommand)value.ValidateCommand),
					_selectParameter.Bind(value.LinkParameterCommand, () => _queryTextBox.SelectionStart)
					);
			}
			else
			{
				// With no model there are no bindings, so the boxes are cleared by hand and the
				// name box goes back to the valid color.
				_nameTextBox.Text = string.Empty;
				_nameTextBox.BackColor = ControlFactory.ValidBackgroundColor;
				_queryTextBox.Text = string.Empty;
			}
		}
		#endregion
	}
}
