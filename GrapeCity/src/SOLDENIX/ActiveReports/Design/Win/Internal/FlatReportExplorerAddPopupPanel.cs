/*
 * Hosts seven hover buttons for adding items to a report explorer, draws its own grey border over
 * the window frame, and sends each click either to a designer menu command or to a method on the
 * explorer model. The constructor attaches click handlers and resource text to the buttons, then
 * calls UpdateModel. UpdateModel stores the model, gets the IMenuCommandService from the model's
 * designer host, and works out which buttons are visible and enabled. Every click path runs
 * ClickAction before any command or model call. UpdateModel can be called again later to point the
 * panel at a different model.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Viewer.Win.Controls;
using System.ComponentModel.Design;
using GrapeCity.ActiveReports.Design;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	using Action = global::System.Action;
	/// <summary>
	/// Popup listing the explorer's add actions, shown or hidden according to the current explorer
	/// model.
	/// </summary>
	internal class FlatReportExplorerAddPopupPanel : PopUpPanel
	{
		/// <summary>
		/// Callback run at the start of every button click, before the command or model call; when
		/// null it is skipped.
		/// </summary>
		public Action ClickAction;

		/// <summary>
		/// Set by UpdateModel from the designer host; while it is null, ExecuteCommand sends
		/// nothing.
		/// </summary>
		private IMenuCommandService _menuCommandService;
		/// <summary>
		/// Current explorer model; its runtime type decides button visibility and how the
		/// parameter, slicer and calculated field clicks are handled.
		/// </summary>
		private ExplorerModelBase _model;
		private System.ComponentModel.IContainer components;
		private GrapeCity.ActiveReports.Viewer.Win.Controls.ToolHoverButton addDataSourceBtn;
		private GrapeCity.ActiveReports.Viewer.Win.Controls.ToolHoverButton addDataSetBtn;
		private GrapeCity.ActiveReports.Viewer.Win.Controls.ToolHoverButton addParameterBtn;
		private GrapeCity.ActiveReports.Viewer.Win.Controls.ToolHoverButton addSlicerBtn;
		private GrapeCity.ActiveReports.Viewer.Win.Controls.ToolHoverButton addEmbeddedImageBtn;
		private GrapeCity.ActiveReports.Viewer.Win.Controls.ToolHoverButton addEmbeddedStylesheetBtn;
		private GrapeCity.ActiveReports.Viewer.Win.Controls.ToolHoverButton addCalculatedParameterBtn;

		/// <summary>
		/// GetDCEx and ReleaseDC are used as a pair in OnPaint: the DC obtained there is released
		/// before the same call returns.
		/// </summary>
		[DllImport("User32.dll")]
		internal static extern IntPtr GetDCEx(IntPtr hWnd, IntPtr hrgnClip, int flags);

		[DllImport("User32.dll")]
		private static extern int ReleaseDC(IntPtr hWnd, IntPtr hDC);

		/// <summary>
		/// Paints the normal client content first, then draws a light grey outline on top of the
		/// window edge.
		/// </summary>
		protected override void OnPaint(PaintEventArgs e)
		{
			base.OnPaint(e);
			var border = Color.FromArgb(224, 224, 224);
			var hWnd = this.Handle;
			var hrgnClip = IntPtr.Zero;
			// DCX_WINDOW gives a device context for the whole window, including the non-client
			// area, so the border can be drawn over the FixedSingle frame and not just inside the
			// client area.
			const uint flags = (uint)(DeviceContextValues.DCX_WINDOW | DeviceContextValues.DCX_CACHE | DeviceContextValues.DCX_LOCKWINDOWUPDATE);
			var hdc = GetDCEx(hWnd, hrgnClip, (int)flags);
			using (var graphics = Graphics.FromHdc(hdc))
			{
				// Width - 1 and Height - 1 keep the one-pixel outline inside the window; for a
				// 200x150 panel it runs from (0,0) to (199,149).
				var itemRectangle = new Rectangle(0, 0, Width - 1, Height - 1);
				using (var pen = new Pen(border, 1))
				{
					graphics.DrawRectangle(pen, itemRectangle);
				}
			}
			// Returns the DC to the system after the Graphics that wrapped it has been disposed by
			// the using block.
			ReleaseDC(hWnd, hdc);
		}

		/// <summary>
		/// The model may be null, in which case the buttons keep the state InitializeComponent and
		/// its resources gave them.
		/// </summary>
		internal FlatReportExplorerAddPopupPanel(ExplorerModelBase model = null)
		{
			InitializeComponent();
			// Data source, data set, embedded image and stylesheet clicks go only through the menu
			// command service; parameter, slicer and calculated field clicks branch on the model
			// type.
			addDataSourceBtn.Click += (_, __) => ExecuteCommand(ReportDesignerCommands.DataExplorerAddDataSource);
			addDataSetBtn.Click += (_, __) => ExecuteCommand(ReportDesignerCommands.DataExplorerAddDataSet);
			addParameterBtn.Click += (_, __) => AddParameter();
			addSlicerBtn.Click += (_, __) => AddSlicer();
			addEmbeddedImageBtn.Click += (_, __) => ExecuteCommand(ReportDesignerCommands.DataExplorerAddEmbeddedImage);
			addEmbeddedStylesheetBtn.Click += (_, __) => ExecuteCommand(ReportDesignerCommands.DataExplorerAddEmbeddedStyleSheet);
			addCalculatedParameterBtn.Click += (_, __) => AddCalculatedField();
			addDataSourceBtn.Text = CommonResources.DataExplorerAddDataSource;
			addDataSetBtn.Text = CommonResources.DataExplorerAddDataSet;
			addParameterBtn.Text = CommonResources.DataExplorerAddParameter;
			addSlicerBtn.Text = CommonResources.DataExplorerAddSlicer;
			addEmbeddedImageBtn.Text = CommonResources.DataExplorerAddEmbeddedImage;
			addEmbeddedStylesheetBtn.Text = CommonResources.DataExplorerAddEmbeddedStyleSheet;
			addCalculatedParameterBtn.Text = CommonResources.CalculatedField;
			// Must run after InitializeComponent, because UpdateModel sets properties on the
			// buttons it creates.
			UpdateModel(model);

		}

		private void AddParameter()
		{
			// Only the flat tree routes through a designer command. Every other model closes the
			// panel first and then adds the parameter directly, and that direct add happens only
			// when the model is a ReportExplorer3.
			if (_model is FlatReportExplorerTree)
			{
				ExecuteCommand(ReportDesignerCommands.DataExplorerAddParameter);
			}
			else
			{
				ClickAction?.Invoke();
				if (_model is ReportExplorer3 explorer)
					explorer.AddNewParameter();
			}
		}

		private void AddSlicer()
		{
			if (_model is FlatReportExplorerTree)
			{
				ExecuteCommand(ReportDesignerCommands.DataExplorerAddSlicer);
			}
			else
			{
				// Outside the flat tree, this only runs the click callback and adds no slicer.
				ClickAction?.Invoke();
			}
		}

		/// <summary>
		/// Has no command path: after the callback, only a ReportExplorer3 model gets a new
		/// calculated field.
		/// </summary>
		private void AddCalculatedField()
		{
			ClickAction?.Invoke();
			if (_model is ReportExplorer3 explorer)
				explorer.AddNewCalculatedField();
		}

		/// <summary>
		/// Can be called repeatedly; each non-null model sets Visible on all seven buttons again.
		/// </summary>
		internal void UpdateModel(ExplorerModelBase m)
		{
			_model = m;
			// With a null model, the previous command service and button states stay as they were.
			if (_model != null)
			{
				if (_model.ReportDesigner != null)
				{
					var host = _model.ReportDesigner.DesignerHost;
					this._menuCommandService = host?.GetService(typeof(IMenuCommandService)) as IMenuCommandService;
				}
				else
				{
					// Clearing the service turns later commands into no-ops instead of sending
					// them to a stale designer host.
					this._menuCommandService = null;
				}

				// Visibility and enabled state are set separately, so a button can be shown but
				// greyed out.
				addDataSourceBtn.Visible = _model is ReportExplorerTree && _model.VisibleNodes.HasFlag(ReportExplorerNodes.DataSourceAndFields);
				// Enabled depends only on EnabledNodes, not on the model type, unlike Visible
				// above.
				addDataSourceBtn.Enabled = _model.EnabledNodes.HasFlag(ReportExplorerEnabledNodes.DataSources);

				// Shown only in the tree view when a data set that has no shared data set is
				// selected, or a valid data source is selected.
				addDataSetBtn.Visible =
					_model is ReportExplorerTree &&
					_model.SelectedItem != null &&
					(_model.SelectedItem.Tag is IDataSet ds && ds.SharedDataSet == null ||
					_model.SelectedItem.Tag is DataSource && _model.SelectedItem.Valid);
				// VisibleNodes != default is true when at least one node flag is set; with no
				// flags, both this button and the stylesheet button are hidden.
				addEmbeddedImageBtn.Visible = _model is ReportExplorerTree && _model.VisibleNodes != default;

				addEmbeddedStylesheetBtn.Visible = _model is ReportExplorerTree && _model.VisibleNodes != default;

				// Unlike the data source, data set, image and stylesheet buttons, the parameter
				// and slicer buttons do not require a ReportExplorerTree model.
				addParameterBtn.Visible = _model.VisibleNodes.HasFlag(ReportExplorerNodes.Parameters);
				addParameterBtn.Enabled = _model.EnabledNodes.HasFlag(ReportExplorerEnabledNodes.Parameters);

				addSlicerBtn.Visible = _model.SlicersNodeVisible;
				addSlicerBtn.Enabled = _model.SlicersNodeEnabled;
				// The type test also matches classes derived from ReportExplorer2.
				addCalculatedParameterBtn.Visible = _model is ReportExplorer2;
			}
		}

		private void ExecuteCommand(CommandID id)
		{
			// The callback runs before the command, even when the id is null or no command service
			// is available.
			ClickAction?.Invoke();
			if (id != null)
			{
				_menuCommandService?.GlobalInvoke(id);
			}
		}

		/// <summary>
		/// Disposing is true on an explicit Dispose call, so components is released only then; the
		/// base Dispose handles the rest.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (components != null)
					components.Dispose();
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// Creates the seven buttons with the same hover colour, image size and text offset, and
		/// applies their layout from resources. It then adds them to Controls in the reverse of
		/// their declaration order.
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FlatReportExplorerAddPopupPanel));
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
			this.addDataSourceBtn.ActiveColor = System.Drawing.Color.Empty;
			this.addDataSourceBtn.ActiveFontColor = System.Drawing.Color.Black;
			resources.ApplyResources(this.addDataSourceBtn, "addDataSourceBtn");
			this.addDataSourceBtn.FlatAppearance.BorderSize = 0;
			this.addDataSourceBtn.HorizontalHotkeyTextOffset = 0;
			this.addDataSourceBtn.HorizontalTextOffset = 35;
			this.addDataSourceBtn.HotkeyText = null;
			this.addDataSourceBtn.HoverColor = System.Drawing.Color.FromArgb(((int)(((byte)(216)))), ((int)(((byte)(216)))), ((int)(((byte)(216)))));
			this.addDataSourceBtn.HoverFontColor = System.Drawing.Color.Empty;
			this.addDataSourceBtn.ImagePosition = new System.Drawing.Point(10, 3);
			this.addDataSourceBtn.ImageSize = new System.Drawing.Size(24, 24);
			this.addDataSourceBtn.IsTextShown = true;
			this.addDataSourceBtn.Name = "addDataSourceBtn";
			this.addDataSourceBtn.NonActiveColor = System.Drawing.Color.Empty;
			this.addDataSourceBtn.NonActiveFontColor = System.Drawing.Color.Black;
			this.addDataSourceBtn.UseVisualStyleBackColor = true;
			// 
			// addDataSetBtn
			// 
			this.addDataSetBtn.Active = false;
			this.addDataSetBtn.ActiveColor = System.Drawing.Color.Empty;
			this.addDataSetBtn.ActiveFontColor = System.Drawing.Color.Empty;
			resources.ApplyResources(this.addDataSetBtn, "addDataSetBtn");
			this.addDataSetBtn.FlatAppearance.BorderSize = 0;
			this.addDataSetBtn.HorizontalHotkeyTextOffset = 0;
			this.addDataSetBtn.HorizontalTextOffset = 35;
			this.addDataSetBtn.HotkeyText = null;
			this.addDataSetBtn.HoverColor = System.Drawing.Color.FromArgb(((int)(((byte)(216)))), ((int)(((byte)(216)))), ((int)(((byte)(216)))));
			this.addDataSetBtn.HoverFontColor = System.Drawing.Color.Empty;
			this.addDataSetBtn.ImagePosition = new System.Drawing.Point(10, 3);
			this.addDataSetBtn.ImageSize = new System.Drawing.Size(24, 24);
			this.addDataSetBtn.IsTextShown = true;
			this.addDataSetBtn.Name = "addDataSetBtn";
			this.addDataSetBtn.NonActiveColor = System.Drawing.Color.Empty;
			this.addDataSetBtn.NonActiveFontColor = System.Drawing.Color.Empty;
			this.addDataSetBtn.UseVisualStyleBackColor = true;
			// 
			// addParameterBtn
			// 
			this.addParameterBtn.Active = false;
			this.addParameterBtn.ActiveColor = System.Drawing.Color.Empty;
			this.addParameterBtn.ActiveFontColor = System.Drawing.Color.Empty;
			resources.ApplyResources(this.addParameterBtn, "addParameterBtn");
			this.addParameterBtn.FlatAppearance.BorderSize = 0;
			this.addParameterBtn.HorizontalHotkeyTextOffset = 0;
			this.addParameterBtn.HorizontalTextOffset = 35;
			this.addParameterBtn.HotkeyText = null;
			this.addParameterBtn.HoverColor = System.Drawing.Color.FromArgb(((int)(((byte)(216)))), ((int)(((byte)(216)))), ((int)(((byte)(216)))));
			this.addParameterBtn.HoverFontColor = System.Drawing.Color.Empty;
			this.addParameterBtn.ImagePosition = new System.Drawing.Point(10, 3);
			this.addParameterBtn.ImageSize = new System.Drawing.Size(24, 24);
			this.addParameterBtn.IsTextShown = true;
			this.addParameterBtn.Name = "addParameterBtn";
			this.addParameterBtn.NonActiveColor = System.Drawing.Color.Empty;
			this.addParameterBtn.NonActiveFontColor = System.Drawing.Color.Empty;
			this.addParameterBtn.UseVisualStyleBackColor = true;
			// 
			// addSlicerBtn
			// 
			this.addSlicerBtn.Active = false;
			this.addSlicerBtn.ActiveColor = System.Drawing.Color.Empty;
			this.addSlicerBtn.ActiveFontColor = System.Drawing.Color.Empty;
			resources.ApplyResources(this.addSlicerBtn, "addSlicerBtn");
			this.addSlicerBtn.FlatAppearance.BorderSize = 0;
			this.addSlicerBtn.HorizontalHotkeyTextOffset = 0;
			this.addSlicerBtn.HorizontalTextOffset = 35;
			this.addSlicerBtn.HotkeyText = null;
			this.addSlicerBtn.HoverColor = System.Drawing.Color.FromArgb(((int)(((byte)(216)))), ((int)(((byte)(216)))), ((int)(((byte)(216)))));
			this.addSlicerBtn.HoverFontColor = System.Drawing.Color.Empty;
			this.addSlicerBtn.ImagePosition = new System.Drawing.Point(10, 3);
			this.addSlicerBtn.ImageSize = new System.Drawing.Size(24, 24);
			this.addSlicerBtn.IsTextShown = true;
			this.addSlicerBtn.Name = "addSlicerBtn";
			this.addSlicerBtn.NonActiveColor = System.Drawing.Color.Empty;
			this.addSlicerBtn.NonActiveFontColor = System.Drawing.Color.Empty;
			this.addSlicerBtn.UseVisualStyleBackColor = true;
			// 
			// addEmbeddedImageBtn
			// 
			this.addEmbeddedImageBtn.Active = false;
			this.addEmbeddedImageBtn.ActiveColor = System.Drawing.Color.Empty;
			this.addEmbeddedImageBtn.ActiveFontColor = System.Drawing.Color.Empty;
			resources.ApplyResources(this.addEmbeddedImageBtn, "addEmbeddedImageBtn");
			this.addEmbeddedImageBtn.FlatAppearance.BorderSize = 0;
			this.addEmbeddedImageBtn.HorizontalHotkeyTextOffset = 0;
			this.addEmbeddedImageBtn.HorizontalTextOffset = 35;
			this.addEmbeddedImageBtn.HotkeyText = null;
			this.addEmbeddedImageBtn.HoverColor = System.Drawing.Color.FromArgb(((int)(((byte)(216)))), ((int)(((byte)(216)))), ((int)(((byte)(216)))));
			this.addEmbeddedImageBtn.HoverFontColor = System.Drawing.Color.Empty;
			this.addEmbeddedImageBtn.ImagePosition = new System.Drawing.Point(10, 3);
			this.addEmbeddedImageBtn.ImageSize = new System.Drawing.Size(24, 24);
			this.addEmbeddedImageBtn.IsTextShown = true;
			this.addEmbeddedImageBtn.Name = "addEmbeddedImageBtn";
			this.addEmbeddedImageBtn.NonActiveColor = System.Drawing.Color.Empty;
			this.addEmbeddedImageBtn.NonActiveFontColor = System.Drawing.Color.Empty;
			this.addEmbeddedImageBtn.UseVisualStyleBackColor = true;
			// 
			// addEmbeddedStylesheetBtn
			// 
			this.addEmbeddedStylesheetBtn.Active = false;
			this.addEmbeddedStylesheetBtn.ActiveColor = System.Drawing.Color.Empty;
			this.addEmbeddedStylesheetBtn.ActiveFontColor = System.Drawing.Color.Empty;
			resources.ApplyResources(this.addEmbeddedStylesheetBtn, "addEmbeddedStylesheetBtn");
			this.addEmbeddedStylesheetBtn.FlatAppearance.BorderSize = 0;
			this.addEmbeddedStylesheetBtn.HorizontalHotkeyTextOffset = 0;
			this.addEmbeddedStylesheetBtn.HorizontalTextOffset = 35;
			this.addEmbeddedStylesheetBtn.HotkeyText = null;
			this.addEmbeddedStylesheetBtn.HoverColor = System.Drawing.Color.FromArgb(((int)(((byte)(216)))), ((int)(((byte)(216)))), ((int)(((byte)(216)))));
			this.addEmbeddedStylesheetBtn.HoverFontColor = System.Drawing.Color.Empty;
			this.addEmbeddedStylesheetBtn.ImagePosition = new System.Drawing.Point(10, 3);
			this.addEmbeddedStylesheetBtn.ImageSize = new System.Drawing.Size(24, 24);
			this.addEmbeddedStylesheetBtn.IsTextShown = true;
			this.addEmbeddedStylesheetBtn.Name = "addEmbeddedStylesheetBtn";
			this.addEmbeddedStylesheetBtn.NonActiveColor = System.Drawing.Color.Empty;
			this.addEmbeddedStylesheetBtn.NonActiveFontColor = System.Drawing.Color.Empty;
			this.addEmbeddedStylesheetBtn.UseVisualStyleBackColor = true;
			// 
			// addCalculatedParameterBtn
			// 
			this.addCalculatedParameterBtn.Active = false;
			this.addCalculatedParameterBtn.ActiveColor = System.Drawing.Color.Empty;
			this.addCalculatedParameterBtn.ActiveFontColor = System.Drawing.Color.Empty;
			resources.ApplyResources(this.addCalculatedParameterBtn, "addCalculatedParameterBtn");
			this.addCalculatedParameterBtn.FlatAppearance.BorderSize = 0;
			this.addCalculatedParameterBtn.HorizontalHotkeyTextOffset = 0;
			this.addCalculatedParameterBtn.HorizontalTextOffset = 35;
			this.addCalculatedParameterBtn.HotkeyText = null;
			this.addCalculatedParameterBtn.HoverColor = System.Drawing.Color.FromArgb(((int)(((byte)(216)))), ((int)(((byte)(216)))), ((int)(((byte)(216)))));
			this.addCalculatedParameterBtn.HoverFontColor = System.Drawing.Color.Empty;
			this.addCalculatedParameterBtn.ImagePosition = new System.Drawing.Point(10, 3);
			this.addCalculatedParameterBtn.ImageSize = new System.Drawing.Size(24, 24);
			this.addCalculatedParameterBtn.IsTextShown = true;
			this.addCalculatedParameterBtn.Name = "addCalculatedParameterBtn";
			this.addCalculatedParameterBtn.NonActiveColor = System.Drawing.Color.Empty;
			this.addCalculatedParameterBtn.NonActiveFontColor = System.Drawing.Color.Empty;
			this.addCalculatedParameterBtn.UseVisualStyleBackColor = true;
			// 
			// $this
			// 
			resources.ApplyResources(this, "$this");
			this.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(241)))), ((int)(((byte)(241)))), ((int)(((byte)(241)))));
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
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
	}
}
