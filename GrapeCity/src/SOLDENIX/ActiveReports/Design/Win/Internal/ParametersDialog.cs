/*
 * Shows a parameter collection editor, a named-item list paired with a report-parameter editor, in
 * a form with OK and Cancel. The constructor calls SaveState on the view model before any control
 * is built. When the form closes with any result other than OK, CancelChanges is called. An OK
 * close is blocked until Validate succeeds.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.DataBindingWizard;
using GrapeCity.ActiveReports.Design.Resources;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	internal class ParametersDialog : Form
	{
		public ParametersDialog(ParameterCollectionEditor viewModel, ControlFactory ui)
		{
			this._viewModel = viewModel;
			this._ui = ui;
			// Runs before InitializeComponent, so the saved state comes before any edit made
			// through the grid.
			this._viewModel.SaveState();
			this.InitializeComponent();
		}

		private void InitializeComponent()
		{
			base.SuspendLayout();
			this.AutoScaleMode = AutoScaleMode.Dpi;
			this.AutoScaleDimensions = new SizeF(96f, 96f);
			this.components = new Container();
			this.Text = DataBindingWizardResources.ParametersTitle;
			this.BackColor = Color.White;
			base.FormClosing += this.OnFormClosing;
			CollectionEditorPanel<ParameterViewModel2> parametersGrid = new CollectionEditorPanel<ParameterViewModel2>(this._viewModel, this._ui, new CollectionItemsPanel<ParameterViewModel2>(this._viewModel, this._ui, "Name"), new ReportParameterEditor(this._ui))
			{
				Dock = DockStyle.Fill
			};
			parametersGrid.Margin = new Padding(18, 0, 18, 10);
			parametersGrid.Size = new Size(442, 292);
			this._okButton = ControlFactory.Button(DataBindingWizardResources.OKCaption, delegate(Button a)
			{
				a.Dock = DockStyle.Left;
			});
			this._okButton.DialogResult = DialogResult.OK;
			Button button = ControlFactory.Button(CommonSmartPanel.CancelButtonCaption, delegate(Button a)
			{
				a.Dock = DockStyle.Left;
			});
			button.DialogResult = DialogResult.Cancel;
			base.AcceptButton = this._okButton;
			base.CancelButton = button;
			this._okButton.Click += this.OkButton_Click;
			TableLayoutPanel tableLayoutPanel = new TableLayoutPanel
			{
				RowCount = 3,
				ColumnCount = 1,
				Dock = DockStyle.Fill,
				Margin = Padding.Empty,
				Padding = Padding.Empty,
				ColumnStyles = 
				{
					ControlFactory.ColumnPercent(100)
				},
				RowStyles = 
				{
					new RowStyle(SizeType.AutoSize),
					new RowStyle(SizeType.Percent, 100f),
					new RowStyle(SizeType.Absolute, 1f),
					new RowStyle(SizeType.AutoSize)
				}
			};
			Label label = ControlFactory.Header(DataBindingWizardResources.ParametersPanelHeader);
			label.TextAlign = ContentAlignment.MiddleLeft;
			label.Margin = new Padding(14, 0, 18, 0);
			tableLayoutPanel.Controls.Add(label, 0, 0);
			tableLayoutPanel.Controls.Add(parametersGrid, 0, 1);
			this._buttonsPanel = new TableLayoutPanel
			{
				Height = 60,
				BackColor = ControlFactory.ButtonsPanelBackColor,
				Padding = LayoutConstants.ButtonPanelPadding,
				Dock = DockStyle.Fill,
				Margin = Padding.Empty,
				BorderStyle = System.Windows.Forms.BorderStyle.None,
				RowCount = 1,
				RowStyles = 
				{
					new RowStyle(SizeType.Percent, 100f)
				},
				ColumnStyles = 
				{
					ControlFactory.ColumnPercent(100),
					ControlFactory.ColumnGap(),
					ControlFactory.ColumnAuto(),
					ControlFactory.ColumnGap(),
					ControlFactory.ColumnAuto(),
					ControlFactory.ColumnGap(),
					ControlFactory.ColumnAuto()
				}
			};
			this._buttonsPanel.Controls.Add(this._okButton, 2, 0);
			this._buttonsPanel.Controls.Add(button, 4, 0);
			tableLayoutPanel.Controls.Add(ControlFactory.HorizontalSplitter(), 0, 2);
			tableLayoutPanel.Controls.Add(this._buttonsPanel, 0, 3);
			base.Controls.Add(tableLayoutPanel);
			Form form = this;
			Size defaultAdvancedSize = ControlFactory.DefaultAdvancedSize;
			defaultAdvancedSize.Height = ControlFactory.DefaultAdvancedSize.Height + 60;
			form.MinimumSize = defaultAdvancedSize;
			this.MinimizeBox = false;
			this.MaximizeBox = false;
			this.Icon = null;
			this.ShowIcon = false;
			base.ResumeLayout(true);
		}

		private void OnFormClosing(object sender, FormClosingEventArgs e)
		{
			// The Cancel button, Escape and the window's close box all reach this branch.
			if (base.DialogResult != DialogResult.OK)
			{
				this._viewModel.CancelChanges();
				return;
			}
			if (!this._viewModel.Validate())
			{
				// Keeps the form open so that invalid parameters can be corrected.
				e.Cancel = true;
			}
		}

		private void OkButton_Click(object sender, EventArgs e)
		{
			base.DialogResult = DialogResult.OK;
			base.Close();
		}

		private void ClearBindings()
		{
			this.bindings.ForEach(delegate(IDisposable a)
			{
				if (a != null)
				{
					a.Dispose();
				}
			});
			this.bindings.Clear();
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				this.ClearBindings();
				TableLayoutPanel buttonsPanel = this._buttonsPanel;
				if (buttonsPanel != null)
				{
					buttonsPanel.Dispose();
				}
				this.bindings = null;
				this._viewModel = null;
			}
			if (disposing && this.components != null)
			{
				this.components.Dispose();
			}
			base.Dispose(disposing);
		}

		private readonly ControlFactory _ui;

		private Button _okButton;

		private TableLayoutPanel _buttonsPanel;

		private List<IDisposable> bindings = new List<IDisposable>();

		private ParameterCollectionEditor _viewModel;

		private IContainer components;
	}
}
