/*
 * Shows a fixed-size modal dialog that hosts the theme editor control with OK and Cancel buttons.
 * The caller sets Theme before showing it and reads Theme and IsDirty afterwards, both passed
 * straight through to the control.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.Design.DdrDesigner.Editors.ThemeEditor;
using GrapeCity.ActiveReports.Rdl.Themes;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	internal class ThemeEditorDialog : Form
	{
		private readonly IServiceProvider _serviceProvider;
		private IContainer components;
		private GrapeCity.ActiveReports.Design.DdrDesigner.Editors.ThemeEditor.ThemeEditor mainControl1;
		private Button btnCancel;
		private Button btnOK;

		public ThemeEditorDialog(IServiceProvider serviceProvider)
		{
			// Must be set before InitializeComponent, which builds the editor control with this
			// provider. Localize runs afterwards to replace the English button and title text set
			// in InitializeComponent.
			_serviceProvider = serviceProvider;
			InitializeComponent();
			this.Font = GrapeCity.ActiveReports.Viewer.Win.DefaultFontFactory.ApplicationDefaultFont;
			Localize();
		}

		private void Localize()
		{
			btnOK.Text = CommonResources.OK;
			btnCancel.Text = CommonResources.Cancel;
			this.Text = GrapeCity.ActiveReports.Design.Resources.CommonResources.ThemeEditorFormText;
		}

		public bool IsDirty => mainControl1.IsDirty;

		public Theme Theme
		{
			get => mainControl1.Theme;
			set => mainControl1.Theme = value;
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
			mainControl1 = new GrapeCity.ActiveReports.Design.DdrDesigner.Editors.ThemeEditor.ThemeEditor(_serviceProvider);
			btnCancel = new Button();
			btnOK = new Button();
			this.SuspendLayout();
			// 
			// mainControl1
			// 
			mainControl1.Dock = DockStyle.Top;
			mainControl1.Location = new Point(0, 0);
			mainControl1.Name = "mainControl1";
			mainControl1.Size = new Size(584, 496);
			mainControl1.TabIndex = 0;
			// 
			// btnCancel
			// 
			btnCancel.DialogResult = DialogResult.Cancel;
			btnCancel.Location = new Point(497, 508);
			btnCancel.Name = "btnCancel";
			btnCancel.Size = new Size(75, 25);
			btnCancel.TabIndex = 1;
			btnCancel.Text = "Cancel";
			btnCancel.UseVisualStyleBackColor = true;
			// 
			// btnOK
			// 
			btnOK.DialogResult = DialogResult.OK;
			btnOK.Location = new Point(417, 508);
			btnOK.Name = "btnOK";
			btnOK.Size = new Size(75, 25);
			btnOK.TabIndex = 2;
			btnOK.Text = "OK";
			btnOK.UseVisualStyleBackColor = true;
			// 
			// ThemeEditorForm
			// 
			this.AcceptButton = btnOK;
			this.AutoScaleDimensions = new SizeF(6f, 13f);
			this.AutoScaleMode = AutoScaleMode.Font;
			this.CancelButton = btnCancel;
			this.ClientSize = new Size(584, 545);
			this.Controls.Add(btnOK);
			this.Controls.Add(btnCancel);
			this.Controls.Add(mainControl1);
			this.FormBorderStyle = FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "ThemeEditorForm";
			this.StartPosition = FormStartPosition.CenterParent;
			this.Text = "Theme Editor";
			this.ResumeLayout(false);
		}
	}
}
