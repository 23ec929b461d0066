/*
 * Shows a popup panel of "add" buttons for a report explorer and sends each click either to a
 * designer menu command or straight to the explorer model. UpdateModel must run first: it stores
 * the model, looks up the menu command service from the designer host, and sets each button's
 * visibility and enabled state from the model's type and node flags. Clicks call ClickAction
 * before anything else, then dispatch by model type. OnPaint draws a light grey one-pixel border
 * over the panel.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Viewer.Win.Controls;
using Size = System.Drawing.Size;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	internal partial class ReportExplorerAddPopup : PopUpPanel
	{
		protected override void OnPaint(PaintEventArgs a)
		{
			base.OnPaint(a);
			Color borderColor = Color.FromArgb(224, 224, 224);
			// The Window flag asks for a device context covering the whole window rectangle rather
			// than only the client area, so the border is drawn at the outer edge.
			IntPtr handle = this.Handle;
			IntPtr region = IntPtr.Zero;
			DeviceContextValues flags = DeviceContextValues.Window | DeviceContextValues.Cache | DeviceContextValues.LockWindowUpdate;
			IntPtr hdc = GetDCEx(handle, region, (Int32)flags);
			using (Graphics graphics = Graphics.FromHdc(hdc))
			{
				// DrawRectangle draws one pixel wider and taller than the size it is given, so
				// Width - 1 and Height - 1 keep the right and bottom edges inside the window.
				Rectangle rect = new Rectangle(0, 0, this.Width - 1, this.Height - 1);
				using (Pen pen = new Pen(borderColor, 1))
				{
					graphics.DrawRectangle(pen, rect);
				}
			}
			// The device context from GetDCEx must be released after drawing; without this each
			// paint would hold one.
			ReleaseWindowDC(handle, hdc);
		}

		[DllImport("user32.dll", EntryPoint = "ReleaseDC")]
		private static extern int ReleaseWindowDC(IntPtr hWnd, IntPtr hDC);
		/// <summary>
		/// Each call rescales the current values, so a second call would scale the 24x24 icons and
		/// 35-pixel text offsets again.
		/// </summary>
		private void ScaleToCurrentDpi()
		{
			this.addDataSourceBtn.ImageSize = DpiScaler.ScaleToCurrentDpi(this.addDataSourceBtn.ImageSize);
			this.addParameterBtn.ImageSize = DpiScaler.ScaleToCurrentDpi(this.addParameterBtn.ImageSize);
			this.addSlicerBtn.ImageSize = DpiScaler.ScaleToCurrentDpi(this.addSlicerBtn.ImageSize);
			this.addEmbeddedImageBtn.ImageSize = DpiScaler.ScaleToCurrentDpi(this.addEmbeddedImageBtn.ImageSize);
			this.addEmbeddedStylesheetBtn.ImageSize = DpiScaler.ScaleToCurrentDpi(this.addEmbeddedStylesheetBtn.ImageSize);
			this.addCalculatedParameterBtn.ImageSize = DpiScaler.ScaleToCurrentDpi(this.addCalculatedParameterBtn.ImageSize);
			this.addDataSourceBtn.HorizontalTextOffset = DpiScaler.ScaleToCurrentDpiX(this.addDataSourceBtn.HorizontalTextOffset);
			this.addParameterBtn.HorizontalTextOffset = DpiScaler.ScaleToCurrentDpiX(this.addParameterBtn.HorizontalTextOffset);
			this.addSlicerBtn.HorizontalTextOffset = DpiScaler.ScaleToCurrentDpiX(this.addSlicerBtn.HorizontalTextOffset);
			this.addEmbeddedImageBtn.HorizontalTextOffset = DpiScaler.ScaleToCurrentDpiX(this.addEmbeddedImageBtn.HorizontalTextOffset);
			this.addEmbeddedStylesheetBtn.HorizontalTextOffset = DpiScaler.ScaleToCurrentDpiX(this.addEmbeddedStylesheetBtn.HorizontalTextOffset);
			this.addCalculatedParameterBtn.HorizontalTextOffset = DpiScaler.ScaleToCurrentDpiX(this.addCalculatedParameterBtn.HorizontalTextOffset);
		}
		/// <summary>
		/// For a DataExplorerModel, ExecuteCommand both fires ClickAction and sends the command.
		/// Other models fire ClickAction here, and only an ArReportExplorerModel adds a parameter
		/// directly.
		/// </summary>
		private void AddParameter()
		{
			if (this._model is DataExplorerModel)
				ExecuteCommand(ReportCommands.DataExplorerAddParameter);
			else
			{
				this.ClickAction?.Invoke();
				if (this._model is ArReportExplorerModel arReportExplorerModel)
				{
					arReportExplorerModel.AddNewParameter();
				}
			}
		}
		private void AddSlicer()
		{
			// For models other than DataExplorerModel, only ClickAction runs and no slicer is
			// added here.
			if (this._model is DataExplorerModel)
			{
				ExecuteCommand(ReportCommands.DataExplorerAddSlicer);
				return;
			}
			ClickAction?.Invoke();
		}
		private void AddCalculatedField()
		{
			this.ClickAction?.Invoke();
			if (this._model is ArReportExplorerModel arReportExplorerModel)
			{
				arReportExplorerModel.AddNewCalculatedField();
			}
		}

		internal void UpdateModel(ExplorerModel model)
		{
			this._model = model;
			// On a null model the buttons and the command service keep the state from the previous
			// call.
			if (this._model == null) return;
			_menuCommandService = this._model.ReportDesigner?.DesignerHost?.GetService(typeof(IMenuCommandService)) as IMenuCommandService;
			addDataSourceBtn.Visible = this._model is DataSetTree && this._model.VisibleNodes.HasFlag(ReportExplorerNodes.DataSourceAndFields);
			addDataSourceBtn.Enabled = this._model.EnabledNodes.HasFlag(ReportExplorerEnabledNodes.DataSources);
			// Shown only when the selection is a data set not based on a shared data set, or a
			// valid data source.
			addDataSetBtn.Visible = this._model is DataSetTree && this._model.SelectedItem != null && (this._model.SelectedItem.Tag is IDataSet dataSet && dataSet.SharedDataSet == null || this._model.SelectedItem.Tag is DataSource && this._model.SelectedItem.Valid);
			addEmbeddedImageBtn.Visible = this._model is DataSetTree && this._model.VisibleNodes != ReportExplorerNodes.None;
			addEmbeddedStylesheetBtn.Visible = this._model is DataSetTree && this._model.VisibleNodes != ReportExplorerNodes.None;
			addParameterBtn.Visible = this._model.VisibleNodes.HasFlag(ReportExplorerNodes.Parameters);
			addParameterBtn.Enabled = this._model.EnabledNodes.HasFlag(ReportExplorerEnabledNodes.Parameters);
			addSlicerBtn.Visible = _model.SlicersNodeVisible;
			addSlicerBtn.Enabled = _model.SlicersNodeEnabled;
			// Only an ActiveReportsModel gets the calculated field button.
			addCalculatedParameterBtn.Visible = this._model is ActiveReportsModel;
		}

		/// <summary>
		/// ClickAction runs even when the command is null or no menu command service was found; in
		/// both cases nothing else happens.
		/// </summary>
		private void ExecuteCommand(CommandID cd)
		{
			ClickAction?.Invoke();
			if (cd == null) return;

			_menuCommandService?.GlobalInvoke(cd);
		}

		protected override void Dispose(bool a)
		{
			if (a)
			{
				if (components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose(a);
		}
		private void InitializeComponent()
		{
			ComponentResourceManager resources = new ComponentResourceManager(typeof(ReportExplorerAddPopup));
			this.addDataSourceBtn = new ToolHoverButton();
			this.addDataSetBtn = new ToolHoverButton();
			this.addParameterBtn = new ToolHoverButton();
			this.addSlicerBtn = new ToolHoverButton(); 
			this.addEmbeddedImageBtn = new ToolHoverButton();
			this.addEmbeddedStylesheetBtn = new ToolHoverButton();
			this.addCalculatedParameterBtn = new ToolHoverButton();
			this.SuspendLayout();
			// 
			// addDataSourceBtn
			// 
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
			// 
			// addDataSetBtn
			// 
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
			// 
			// addParameterBtn
			// 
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
			// 
			// addSlicerBtn
			// 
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
			// 
			// addEmbeddedImageBtn
			// 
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
			// 
			// addEmbeddedStylesheetBtn
			// 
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
			// 
			// addCalculatedParameterBtn
			// 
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
			// 
			// ReportExplorerAddPopup
			// 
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
		/// The data source, data set, image and stylesheet buttons map straight to command IDs.
		/// Parameter, slicer and calculated field clicks go through helpers that check the model
		/// type.
		/// </summary>
		private void addDataSourceBtn_Click(object sender, EventArgs e)
		{
			ExecuteCommand(ReportCommands.DataExplorerAddDataSource);
		}

		private void addDataSetBtn_Click(object sender, EventArgs e)
		{
			ExecuteCommand(ReportCommands.DataExplorerAddDataSet);
		}

		private void addParameterBtn_Click(object sender, EventArgs e)
		{
			this.AddParameter();
		}

		private void addSlicerBtn_Click(object sender, EventArgs e)
		{
			this.AddSlicer();
		}

		private void addEmbeddedImageBtn_Click(object sender, EventArgs e)
		{
			ExecuteCommand(ReportCommands.DataExplorerAddEmbeddedImage);
		}

		private void addEmbeddedStylesheetBtn_Click(object sender, EventArgs e)
		{
			ExecuteCommand(ReportCommands.DataExplorerAddEmbeddedStyleSheet);
		}

		/// <summary>
		/// The calculated parameter button adds a calculated field through AddCalculatedField.
		/// </summary>
		private void addCalculatedParameterBtn_Click(object sender, EventArgs e)
		{
			this.AddCalculatedField();
		}
	}
}
