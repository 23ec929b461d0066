/*
 * A pop-up panel of seven "add" buttons for a report explorer. Each button either runs a designer
 * menu command through the host's IMenuCommandService or calls a method on the explorer model
 * directly. UpdateModel stores the model, looks up the command service from the designer host, and
 * sets each button's visibility and enabled state from the model's type, its visible and enabled
 * node flags, and its selected item. Every click path invokes ClickAction first and then acts, so
 * a caller can react before the command or model change. OnPaint adds a light gray one-pixel
 * border around the window.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.Viewer.Win.Controls;
using ComponentCommand = GrapeCity.ActiveReports.Design.Win.Internal.ReportDesignerCommands;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	internal class ReportExplorerAddPanel : PopUpPanel
	{
		/// <summary>
		/// Invoked at the start of every button action, before any command or model change; it may
		/// be null.
		/// </summary>
		public Action ClickAction;

		/// <summary>
		/// Set in UpdateModel and null when the designer or host is missing; a null model passed to
		/// UpdateModel leaves the previous service in place.
		/// </summary>
		private IMenuCommandService _menuCommandService;
		private ReportExplorerBase _model;

		[System.Runtime.InteropServices.DllImport("User32.dll")]
		internal static extern IntPtr GetDCEx(IntPtr hwnd, IntPtr hrgnclip, int flags);

		[System.Runtime.InteropServices.DllImport("User32.dll")]
		private static extern int ReleaseDC(IntPtr hwnd, IntPtr hdc);

		/// <summary>
		/// The base paint runs first, then the border is drawn on top of it.
		/// </summary>
		protected override void OnPaint(PaintEventArgs e)
		{
			base.OnPaint(e);

			Color color = Color.FromArgb(224, 224, 224);

			IntPtr hWnd = Handle;
			IntPtr hrgnClip = default;
			// The Window flag gives a device context for the whole window rectangle rather than
			// only the client area, so the border covers the outer edge.
			var flags = DeviceContextValues.Cache | DeviceContextValues.LockWindowUpdate | DeviceContextValues.Window;

			IntPtr hdc = GetDCEx(hWnd, hrgnClip, (int)flags);
			using (var graphics = Graphics.FromHdc(hdc))
			{
				// DrawRectangle with a one-pixel pen covers width plus one pixels, so for Width
				// 200 the lines fall at x 0 and x 199, inside the window.
				Rectangle rect = new Rectangle(0, 0, Width - 1, Height - 1);
				using (Pen pen = new Pen(color, 1))
				{
					graphics.DrawRectangle(pen, rect);
				}
			}
			// Pairs with GetDCEx and runs after the Graphics built on the handle has been
			// disposed.
			ReleaseDC(hWnd, hdc);
		}

		/// <summary>
		/// InitializeComponent must run first because it creates the buttons that the later steps
		/// scale, wire and label; with a null model, UpdateModel only stores null and leaves the
		/// designer visibility.
		/// </summary>
		internal ReportExplorerAddPanel(ReportExplorerBase model = null)
		{
			InitializeComponent();
			ScaleToCurrentDpi();
			this.addDataSourceBtn.Click += (c, e) => ExecuteCommand(ComponentCommand.DataExplorerAddDataSource);
			this.addDataSetBtn.Click += (d, e) => ExecuteCommand(ComponentCommand.DataExplorerAddDataSet);
			this.addParameterBtn.Click += (e, a) => AddParameter();
			this.addSlicerBtn.Click += (f, g) => AddSlicer();
			this.addEmbeddedImageBtn.Click += (g, h) => ExecuteCommand(ComponentCommand.DataExplorerAddEmbeddedImage);
			this.addEmbeddedStylesheetBtn.Click += (a, b) => ExecuteCommand(ComponentCommand.DataExplorerAddEmbeddedStyleSheet);
			this.addCalculatedParameterBtn.Click += (a, b) => AddCalculatedField();

			this.addDataSourceBtn.Text = ExplorerResources.DataExplorerAddDataSource;
			this.addDataSetBtn.Text = ExplorerResources.DataExplorerAddDataSet;
			this.addParameterBtn.Text = ExplorerResources.DataExplorerAddParameter;
			this.addSlicerBtn.Text = ExplorerResources.DataExplorerAddSlicer;
			this.addEmbeddedImageBtn.Text = ExplorerResources.DataExplorerAddEmbeddedImage;
			this.addEmbeddedStylesheetBtn.Text = ExplorerResources.DataExplorerAddEmbeddedStyleSheet;
			this.addCalculatedParameterBtn.Text = CommonResources.CalculatedField;
			UpdateModel(model);
		}

		/// <summary>
		/// Scales the design-time values (24 by 24 images, 35 pixel text offset) to the current
		/// DPI; it reads the current values, so a second call would scale them again.
		/// </summary>
		private void ScaleToCurrentDpi()
		{
			this.addDataSourceBtn.ImageSize = DpiScaler.ScaleToCurrentDpi(this.addDataSourceBtn.ImageSize);
			this.addDataSetBtn.ImageSize = DpiScaler.ScaleToCurrentDpi(this.addDataSetBtn.ImageSize);
			this.addParameterBtn.ImageSize = DpiScaler.ScaleToCurrentDpi(this.addParameterBtn.ImageSize);
			this.addSlicerBtn.ImageSize = DpiScaler.ScaleToCurrentDpi(this.addSlicerBtn.ImageSize);
			this.addEmbeddedImageBtn.ImageSize = DpiScaler.ScaleToCurrentDpi(this.addEmbeddedImageBtn.ImageSize);
			this.addEmbeddedStylesheetBtn.ImageSize = DpiScaler.ScaleToCurrentDpi(this.addEmbeddedStylesheetBtn.ImageSize);
			this.addCalculatedParameterBtn.ImageSize = DpiScaler.ScaleToCurrentDpi(this.addCalculatedParameterBtn.ImageSize);

			this.addDataSourceBtn.HorizontalTextOffset = DpiScaler.ScaleToCurrentDpiX(this.addDataSourceBtn.HorizontalTextOffset);
			this.addDataSetBtn.HorizontalTextOffset = DpiScaler.ScaleToCurrentDpiX(this.addDataSetBtn.HorizontalTextOffset);
			this.addParameterBtn.HorizontalTextOffset = DpiScaler.ScaleToCurrentDpiX(this.addParameterBtn.HorizontalTextOffset);
			this.addSlicerBtn.HorizontalTextOffset = DpiScaler.ScaleToCurrentDpiX(this.addSlicerBtn.HorizontalTextOffset);
			this.addEmbeddedImageBtn.HorizontalTextOffset = DpiScaler.ScaleToCurrentDpiX(this.addEmbeddedImageBtn.HorizontalTextOffset);
			this.addEmbeddedStylesheetBtn.HorizontalTextOffset = DpiScaler.ScaleToCurrentDpiX(this.addEmbeddedStylesheetBtn.HorizontalTextOffset);
			this.addCalculatedParameterBtn.HorizontalTextOffset = DpiScaler.ScaleToCurrentDpiX(this.addCalculatedParameterBtn.HorizontalTextOffset);
		}

		/// <summary>
		/// A DdrExplorerModel adds the parameter through the menu command, which also runs
		/// ClickAction first.
		/// </summary>
		private void AddParameter()
		{
			if (this._model is DdrExplorerModel)
			{
				this.ExecuteCommand(ComponentCommand.DataExplorerAddParameter);
				return;
			}

			// For other models ClickAction runs before the model is changed. A model that is not
			// a section report model gets only ClickAction.
			this.ClickAction?.Invoke();
			if (this._model is GrapeCity.ActiveReports.Design.ReportExplorer.ArFlatExplorerModel model)
			{
				model.AddNewParameter();
			}
		}

		/// <summary>
		/// For a DdrExplorerModel the slicer comes from the menu command; any other model gets only
		/// ClickAction.
		/// </summary>
		private void AddSlicer()
		{
			if (this._model is DdrExplorerModel)
			{
				this.ExecuteCommand(ComponentCommand.DataExplorerAddSlicer);
				return;
			}

			this.ClickAction?.Invoke();
		}

		/// <summary>
		/// Only an ArFlatExplorerModel gets a new calculated field; for any other model only
		/// ClickAction runs.
		/// </summary>
		private void AddCalculatedField()
		{
			this.ClickAction?.Invoke();
			if (this._model is GrapeCity.ActiveReports.Design.ReportExplorer.ArFlatExplorerModel model)
			{
				model.AddNewCalculatedField();
			}
		}

		internal void UpdateModel(ReportExplorerBase model)
		{
			this._model = model;
			if (this._model == null)
			{
				return;
			}

			// If the designer or host is null the cast yields null, and ExecuteCommand then only
			// runs ClickAction.
			this._menuCommandService = (IMenuCommandService)this._model.ReportDesigner?.DesignerHost?.GetService(typeof(IMenuCommandService));

			// Visibility needs both a ReportExplorer2 model and the DataSourceAndFields flag;
			// enabled state depends only on the DataSources flag.
			this.addDataSourceBtn.Visible = this._model is ReportExplorer2 && this._model.VisibleNodes.HasFlag(ReportExplorerNodes.DataSourceAndFields);
			this.addDataSourceBtn.Enabled = this._model.EnabledNodes.HasFlag(ReportExplorerEnabledNodes.DataSources);
			// The data set button shows only when the selected item is a data set not tied to a
			// shared data set, or is a valid data source.
			this.addDataSetBtn.Visible = this._model is ReportExplorer2 && this._model.SelectedItem != null &&
				((this._model.SelectedItem.Tag is GrapeCity.ActiveReports.PageReportModel.IDataSet dataSet && dataSet.SharedDataSet == null) ||
				(this._model.SelectedItem.Tag is GrapeCity.ActiveReports.PageReportModel.DataSource && this._model.SelectedItem.Valid));
			// A nonzero VisibleNodes means at least one node kind is shown.
			this.addEmbeddedImageBtn.Visible = this._model is ReportExplorer2 && this._model.VisibleNodes != 0;
			this.addEmbeddedStylesheetBtn.Visible = this._model is ReportExplorer2 && this._model.VisibleNodes != 0;
			this.addParameterBtn.Visible = this._model.VisibleNodes.HasFlag(ReportExplorerNodes.Parameters);
			this.addParameterBtn.Enabled = this._model.EnabledNodes.HasFlag(ReportExplorerEnabledNodes.Parameters);
			this.addSlicerBtn.Visible = this._model.SlicersNodeVisible;
			this.addSlicerBtn.Enabled = this._model.SlicersNodeEnabled;
			// The button is visible only for a section report model (ArFlatExplorerModel), on which
			// AddCalculatedField acts.
			this.addCalculatedParameterBtn.Visible = this._model is GrapeCity.ActiveReports.Design.ReportExplorer.ArFlatExplorerModel;
		}

		/// <summary>
		/// With a null id or no command service, only ClickAction runs.
		/// </summary>
		private void ExecuteCommand(CommandID id)
		{
			this.ClickAction?.Invoke();
			if (id != null && this._menuCommandService != null)
			{
				this._menuCommandService.GlobalInvoke(id);
			}
		}

		/// <summary>
		/// Disposes the components container when it exists, then lets the base release the rest.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}

			base.Dispose(disposing);
		}

		/// <summary>
		/// Creates the seven buttons with identical styling; the resource manager applies each
		/// button's position and size.
		/// </summary>
		private void InitializeComponent()
		{
			ComponentResourceManager resources = new ComponentResourceManager(typeof(ReportExplorerAddPanel));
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
			// $this
			// 
			resources.ApplyResources(this, "$this");
			this.BackColor = Color.FromArgb(241, 241, 241);
			this.AutoScaleMode = AutoScaleMode.Dpi;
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

		private IContainer components;
		private ToolHoverButton addDataSourceBtn;
		private ToolHoverButton addDataSetBtn;
		private ToolHoverButton addParameterBtn;
		private ToolHoverButton addSlicerBtn;
		private ToolHoverButton addEmbeddedImageBtn;
		private ToolHoverButton addEmbeddedStylesheetBtn;
		private ToolHoverButton addCalculatedParameterBtn;
	}
}
