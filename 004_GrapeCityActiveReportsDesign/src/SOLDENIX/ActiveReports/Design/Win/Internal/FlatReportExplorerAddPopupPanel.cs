/*
 * Hosts a popup of "add" buttons for a report explorer. UpdateModel stores the explorer model,
 * looks up the designer's menu command service and sets each button's visibility and enabled state
 * from the model's type and node flags. Every click path invokes ClickAction first, then either
 * sends a designer command through the stored service or calls the model directly. OnPaint draws a
 * light border around the panel.
 */
using System;
using System.ComponentModel.Design;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design;
using GrapeCity.ActiveReports.Viewer.Win.Controls;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	internal partial class FlatReportExplorerAddPopupPanel : PopUpPanel
	{
		protected override void OnPaint(PaintEventArgs e)
		{
			base.OnPaint(e);
			Color clr = Color.FromArgb(224, 224, 224);
			IntPtr hDC = Handle;
			IntPtr hrgn = IntPtr.Zero;
			// Window makes GetDCEx return a device context for the whole window rectangle, not
			// just the client area, so the border covers the panel's outer edge.
			DeviceContextValues deviceContextValue = DeviceContextValues.Cache | DeviceContextValues.Window | DeviceContextValues.LockWindowUpdate;

			IntPtr windowDC = GetDCEx(hDC, hrgn, (int)deviceContextValue);
			try
			{
				using (Graphics g = Graphics.FromHdc(windowDC))
				{
					// DrawRectangle includes its far edge, so a 200x100 panel needs a 199x99
					// rectangle to draw on pixels 0 through 199 and 0 through 99.
					Rectangle rect = new Rectangle(0, 0, Width - 1, Height - 1);

					using (Pen pn = new Pen(clr, 1))
					{
						g.DrawRectangle(pn, rect);
					}
				}
			}
			finally
			{
				// Releasing in finally frees the device context even if drawing throws.
				ReleaseWindowDC(hDC, windowDC);
			}
		}

		[DllImport("user32.dll", EntryPoint = "ReleaseDC")]
		private static extern int ReleaseWindowDC(IntPtr hWnd, IntPtr hDC);

		private void AddParameter()
		{
			// Data explorer models add parameters through the designer command; other models
			// invoke ClickAction and add directly when they are ArExplorerModel.
			if (_model is DataExplorerModel)
			{
				ExecuteCommand(DataExplorerCommands.DataExplorerAddParameter);
				return;
			}

			ClickAction?.Invoke();
			if (_model is ArExplorerModel parametersModel)
			{
				parametersModel.AddNewParameter();
			}
		}

		private void AddSlicer()
		{
			if (_model is DataExplorerModel)
			{
				ExecuteCommand(DataExplorerCommands.DataExplorerAddSlicer);
				return;
			}

			ClickAction?.Invoke();
		}

		private void AddCalculatedField()
		{
			ClickAction?.Invoke();
			if (_model is ArExplorerModel calcFieldsModel)
			{
				calcFieldsModel.AddNewCalculatedField();
			}
		}

		internal void UpdateModel(ExplorerModel model)
		{
			_model = model;

			// A null model leaves the buttons and the previous command service as they were.
			if (_model == null)
			{
				return;
			}

			// Cleared first so a model without a designer host does not keep the previous model's
			// service.
			_menuCommandService = null;
			IDesignerHost host = _model.ReportDesigner?.DesignerHost;
			if (host != null)
			{
				_menuCommandService =
					(IMenuCommandService)host.GetService(typeof(IMenuCommandService));
			}

			addDataSourceBtn.Visible = _model is DataWizardRunner &&
				_model.VisibleNodes.HasFlag(ReportExplorerNodes.DataSourceAndFields);
			addDataSourceBtn.Enabled = _model.EnabledNodes.HasFlag(ReportExplorerEnabledNodes.DataSources);

			// Shown only for a selected data set not bound to a shared data set, or for a valid
			// data source.
			addDataSetBtn.Visible = _model is DataWizardRunner && _model.SelectedItem != null &&
				(_model.SelectedItem.Tag is GrapeCity.ActiveReports.PageReportModel.IDataSet dataSet && dataSet.SharedDataSet == null ||
				_model.SelectedItem.Tag is GrapeCity.ActiveReports.PageReportModel.DataSource && _model.SelectedItem.Valid);

			// Any nonzero VisibleNodes value shows these two buttons.
			addEmbeddedImageBtn.Visible = _model is DataWizardRunner && _model.VisibleNodes != 0;
			addEmbeddedStylesheetBtn.Visible = _model is DataWizardRunner && _model.VisibleNodes != 0;

			addParameterBtn.Visible = _model.VisibleNodes.HasFlag(ReportExplorerNodes.Parameters);
			addParameterBtn.Enabled = _model.EnabledNodes.HasFlag(ReportExplorerEnabledNodes.Parameters);

			addSlicerBtn.Visible = _model.SlicersNodeVisible;
			addSlicerBtn.Enabled = _model.SlicersNodeEnabled;

			addCalculatedParameterBtn.Visible = _model is ActiveReportsExplorerModel;
		}

		private void ExecuteCommand(CommandID command)
		{
			ClickAction?.Invoke();

			// With a null command or no command service, only ClickAction runs.
			if (command != null)
			{
				if (_menuCommandService != null)
				{
					_menuCommandService.GlobalInvoke(command);
				}
			}
		}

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
			System.ComponentModel.ComponentResourceManager resources =
				new System.ComponentModel.ComponentResourceManager(
				typeof(FlatReportExplorerAddPopupPanel));
			this.addDataSourceBtn = new ToolHoverButton();
			this.addDataSetBtn = new ToolHoverButton();
			this.addParameterBtn = new ToolHoverButton();
			this.addSlicerBtn = new ToolHoverButton();
			this.addEmbeddedImageBtn = new ToolHoverButton();
			this.addEmbeddedStylesheetBtn = new ToolHoverButton();
			this.addCalculatedParameterBtn = new ToolHoverButton();
			this.SuspendLayout();

			this.addDataSourceBtn.Active = false;
			this.addDataSourceBtn.ActiveColor = Color.Empty;
			this.addDataSourceBtn.ActiveFontColor = Color.Black;
			resources.ApplyResources(this.addDataSourceBtn, "addDataSourceBtn");
			this.addDataSourceBtn.FlatAppearance.BorderSize = 0;
			this.addDataSourceBtn.HorizontalHotkeyTextOffset = 0;
			this.addDataSourceBtn.HorizontalTextOffset = 35;
			this.addDataSourceBtn.HotkeyText = null;
			this.addDataSourceBtn.HoverColor = Color.FromArgb(216, 216, 216);
			this.addDataSourceBtn.HoverFontColor = Color.Empty;
			this.addDataSourceBtn.ImagePosition = new Point(10, 3);
			this.addDataSourceBtn.ImageSize = new Size(24, 24);
			this.addDataSourceBtn.IsTextShown = true;
			this.addDataSourceBtn.Name = "addDataSourceBtn";
			this.addDataSourceBtn.NonActiveColor = Color.Empty;
			this.addDataSourceBtn.NonActiveFontColor = Color.Black;
			this.addDataSourceBtn.UseVisualStyleBackColor = true;
			this.addDataSourceBtn.Click += new EventHandler(this.AddDataSourceBtn_Click);

			this.addDataSetBtn.Active = false;
			this.addDataSetBtn.ActiveColor = Color.Empty;
			this.addDataSetBtn.ActiveFontColor = Color.Empty;
			resources.ApplyResources(this.addDataSetBtn, "addDataSetBtn");
			this.addDataSetBtn.FlatAppearance.BorderSize = 0;
			this.addDataSetBtn.HorizontalHotkeyTextOffset = 0;
			this.addDataSetBtn.HorizontalTextOffset = 35;
			this.addDataSetBtn.HotkeyText = null;
			this.addDataSetBtn.HoverColor = Color.FromArgb(216, 216, 216);
			this.addDataSetBtn.HoverFontColor = Color.Empty;
			this.addDataSetBtn.ImagePosition = new Point(10, 3);
			this.addDataSetBtn.ImageSize = new Size(24, 24);
			this.addDataSetBtn.IsTextShown = true;
			this.addDataSetBtn.Name = "addDataSetBtn";
			this.addDataSetBtn.NonActiveColor = Color.Empty;
			this.addDataSetBtn.NonActiveFontColor = Color.Empty;
			this.addDataSetBtn.UseVisualStyleBackColor = true;
			this.addDataSetBtn.Click += new EventHandler(this.AddDataSetBtn_Click);

			this.addParameterBtn.Active = false;
			this.addParameterBtn.ActiveColor = Color.Empty;
			this.addParameterBtn.ActiveFontColor = Color.Empty;
			resources.ApplyResources(this.addParameterBtn, "addParameterBtn");
			this.addParameterBtn.FlatAppearance.BorderSize = 0;
			this.addParameterBtn.HorizontalHotkeyTextOffset = 0;
			this.addParameterBtn.HorizontalTextOffset = 35;
			this.addParameterBtn.HotkeyText = null;
			this.addParameterBtn.HoverColor = Color.FromArgb(216, 216, 216);
			this.addParameterBtn.HoverFontColor = Color.Empty;
			this.addParameterBtn.ImagePosition = new Point(10, 3);
			this.addParameterBtn.ImageSize = new Size(24, 24);
			this.addParameterBtn.IsTextShown = true;
			this.addParameterBtn.Name = "addParameterBtn";
			this.addParameterBtn.NonActiveColor = Color.Empty;
			this.addParameterBtn.NonActiveFontColor = Color.Empty;
			this.addParameterBtn.UseVisualStyleBackColor = true;
			this.addParameterBtn.Click += new EventHandler(this.AddParameterBtn_Click);

			this.addSlicerBtn.Active = false;
			this.addSlicerBtn.ActiveColor = Color.Empty;
			this.addSlicerBtn.ActiveFontColor = Color.Empty;
			resources.ApplyResources(this.addSlicerBtn, "addSlicerBtn");
			this.addSlicerBtn.FlatAppearance.BorderSize = 0;
			this.addSlicerBtn.HorizontalHotkeyTextOffset = 0;
			this.addSlicerBtn.HorizontalTextOffset = 35;
			this.addSlicerBtn.HotkeyText = null;
			this.addSlicerBtn.HoverColor = Color.FromArgb(216, 216, 216);
			this.addSlicerBtn.HoverFontColor = Color.Empty;
			this.addSlicerBtn.ImagePosition = new Point(10, 3);
			this.addSlicerBtn.ImageSize = new Size(24, 24);
			this.addSlicerBtn.IsTextShown = true;
			this.addSlicerBtn.Name = "addSlicerBtn";
			this.addSlicerBtn.NonActiveColor = Color.Empty;
			this.addSlicerBtn.NonActiveFontColor = Color.Empty;
			this.addSlicerBtn.UseVisualStyleBackColor = true;
			this.addSlicerBtn.Click += new EventHandler(this.AddSlicerBtn_Click);

			this.addEmbeddedImageBtn.Active = false;
			this.addEmbeddedImageBtn.ActiveColor = Color.Empty;
			this.addEmbeddedImageBtn.ActiveFontColor = Color.Empty;
			resources.ApplyResources(this.addEmbeddedImageBtn, "addEmbeddedImageBtn");
			this.addEmbeddedImageBtn.FlatAppearance.BorderSize = 0;
			this.addEmbeddedImageBtn.HorizontalHotkeyTextOffset = 0;
			this.addEmbeddedImageBtn.HorizontalTextOffset = 35;
			this.addEmbeddedImageBtn.HotkeyText = null;
			this.addEmbeddedImageBtn.HoverColor = Color.FromArgb(216, 216, 216);
			this.addEmbeddedImageBtn.HoverFontColor = Color.Empty;
			this.addEmbeddedImageBtn.ImagePosition = new Point(10, 3);
			this.addEmbeddedImageBtn.ImageSize = new Size(24, 24);
			this.addEmbeddedImageBtn.IsTextShown = true;
			this.addEmbeddedImageBtn.Name = "addEmbeddedImageBtn";
			this.addEmbeddedImageBtn.NonActiveColor = Color.Empty;
			this.addEmbeddedImageBtn.NonActiveFontColor = Color.Empty;
			this.addEmbeddedImageBtn.UseVisualStyleBackColor = true;
			this.addEmbeddedImageBtn.Click += new EventHandler(this.AddEmbeddedImageBtn_Click);

			this.addEmbeddedStylesheetBtn.Active = false;
			this.addEmbeddedStylesheetBtn.ActiveColor = Color.Empty;
			this.addEmbeddedStylesheetBtn.ActiveFontColor = Color.Empty;
			resources.ApplyResources(this.addEmbeddedStylesheetBtn, "addEmbeddedStylesheetBtn");
			this.addEmbeddedStylesheetBtn.FlatAppearance.BorderSize = 0;
			this.addEmbeddedStylesheetBtn.HorizontalHotkeyTextOffset = 0;
			this.addEmbeddedStylesheetBtn.HorizontalTextOffset = 35;
			this.addEmbeddedStylesheetBtn.HotkeyText = null;
			this.addEmbeddedStylesheetBtn.HoverColor = Color.FromArgb(216, 216, 216);
			this.addEmbeddedStylesheetBtn.HoverFontColor = Color.Empty;
			this.addEmbeddedStylesheetBtn.ImagePosition = new Point(10, 3);
			this.addEmbeddedStylesheetBtn.ImageSize = new Size(24, 24);
			this.addEmbeddedStylesheetBtn.IsTextShown = true;
			this.addEmbeddedStylesheetBtn.Name = "addEmbeddedStylesheetBtn";
			this.addEmbeddedStylesheetBtn.NonActiveColor = Color.Empty;
			this.addEmbeddedStylesheetBtn.NonActiveFontColor = Color.Empty;
			this.addEmbeddedStylesheetBtn.UseVisualStyleBackColor = true;
			this.addEmbeddedStylesheetBtn.Click += new EventHandler(this.AddEmbeddedStylesheetBtn_Click);

			this.addCalculatedParameterBtn.Active = false;
			this.addCalculatedParameterBtn.ActiveColor = Color.Empty;
			this.addCalculatedParameterBtn.ActiveFontColor = Color.Empty;
			resources.ApplyResources(this.addCalculatedParameterBtn, "addCalculatedParameterBtn");
			this.addCalculatedParameterBtn.FlatAppearance.BorderSize = 0;
			this.addCalculatedParameterBtn.HorizontalHotkeyTextOffset = 0;
			this.addCalculatedParameterBtn.HorizontalTextOffset = 35;
			this.addCalculatedParameterBtn.HotkeyText = null;
			this.addCalculatedParameterBtn.HoverColor = Color.FromArgb(216, 216, 216);
			this.addCalculatedParameterBtn.HoverFontColor = Color.Empty;
			this.addCalculatedParameterBtn.ImagePosition = new Point(10, 3);
			this.addCalculatedParameterBtn.ImageSize = new Size(24, 24);
			this.addCalculatedParameterBtn.IsTextShown = true;
			this.addCalculatedParameterBtn.Name = "addCalculatedParameterBtn";
			this.addCalculatedParameterBtn.NonActiveColor = Color.Empty;
			this.addCalculatedParameterBtn.NonActiveFontColor = Color.Empty;
			this.addCalculatedParameterBtn.UseVisualStyleBackColor = true;
			this.addCalculatedParameterBtn.Click += new EventHandler(this.AddCalculatedParameterBtn_Click);

			resources.ApplyResources(this, "$this");
			this.BackColor = Color.FromArgb(241, 241, 241);
			this.AutoScaleMode = AutoScaleMode.Font;
			this.BorderStyle = BorderStyle.FixedSingle;
			this.Controls.Add(this.addCalculatedParameterBtn);
			this.Controls.Add(this.addEmbeddedStylesheetBtn);
			this.Controls.Add(this.addEmbeddedImageBtn);
			this.Controls.Add(this.addParameterBtn);
			this.Controls.Add(this.addSlicerBtn);
			this.Controls.Add(this.addDataSetBtn);
			this.Controls.Add(this.addDataSourceBtn);
			this.Name = "FlatReportExplorerAddPopupPanel";
			this.ResumeLayout(false);
		}

		/// <summary>
		/// Four buttons map directly to designer commands; the parameter, slicer and
		/// calculated-field buttons go through helpers that choose by model type.
		/// </summary>
		private void AddDataSourceBtn_Click(object sender, EventArgs e)
		{
			ExecuteCommand(DataExplorerCommands.DataExplorerAddDataSource);
		}

		private void AddDataSetBtn_Click(object sender, EventArgs e)
		{
			ExecuteCommand(DataExplorerCommands.DataExplorerAddDataSet);
		}

		private void AddParameterBtn_Click(object sender, EventArgs e)
		{
			AddParameter();
		}

		private void AddSlicerBtn_Click(object sender, EventArgs e)
		{
			AddSlicer();
		}

		private void AddEmbeddedImageBtn_Click(object sender, EventArgs e)
		{
			ExecuteCommand(DataExplorerCommands.DataExplorerAddEmbeddedImage);
		}

		private void AddEmbeddedStylesheetBtn_Click(object sender, EventArgs e)
		{
			ExecuteCommand(DataExplorerCommands.DataExplorerAddEmbeddedStyleSheet);
		}

		private void AddCalculatedParameterBtn_Click(object sender, EventArgs e)
		{
			AddCalculatedField();
		}
	}
}
