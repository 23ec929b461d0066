/*
 * Shows a popup panel of "add" buttons for a report or data explorer. UpdateModel stores the
 * explorer model. It also looks up the designer's menu command service and decides which buttons
 * are shown or enabled. Each button click first runs ClickAction. It then either issues a global
 * menu command through that service or calls a method on the model, depending on the model's
 * runtime type. OnPaint draws a light grey frame over the whole window. OnHandleCreated scales
 * image sizes and text offsets for the current DPI.
 */
using System;
using System.ComponentModel.Design;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.ActiveReports.Viewer.Win;
using GrapeCity.ActiveReports.Viewer.Win.Controls;

namespace GrapeCity.ActiveReports.Design.ReportExplorer
{
    internal partial class FlatReportExplorerAddPopupPanel : PopUpPanel
    {
        /// <summary>
        /// Runs before every button's own action, once per click, including for buttons whose
        /// action is only this callback.
        /// </summary>
        public Action ClickAction;
        /// <summary>
        /// Stays null when there is no model, designer or designer host, and then ExecuteCommand
        /// only runs ClickAction.
        /// </summary>
        private IMenuCommandService _menuCommandService;
        private ExplorerTreeBase _model;
        /// <summary>
        /// Remembers the handle already DPI-scaled, so a repeated OnHandleCreated with the same
        /// handle does not scale the sizes a second time.
        /// </summary>
        private IntPtr _lastHandle = IntPtr.Zero;

        [DllImport("User32.dll", EntryPoint="GetDCEx")]
        internal static extern IntPtr GetDCEx(IntPtr hWnd, IntPtr hRgn, int flags);

        [DllImport("User32.dll", EntryPoint="ReleaseDC")]
        internal static extern int ReleaseDC(IntPtr hWnd, IntPtr hDC);

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            Color borderColor = Color.FromArgb(224, 224, 224);
            // Gets a device context for the whole window with the flags value shown, so the frame
            // can be drawn over the panel's full area. It is released at the end of this method.
            IntPtr dc = GetDCEx(this.Handle, IntPtr.Zero, 1027);
            using (Graphics gr = Graphics.FromHdc(dc))
            {
                // Width and height are reduced by one because a one-pixel pen draws one pixel past
                // the rectangle's size. On a 200x100 panel the frame covers pixels 0..199 and
                // 0..99.
                var rect = new Rectangle(0, 0, this.Width - 1, this.Height - 1);
                using (Pen pen = new Pen(borderColor, 1))
                {
                    gr.DrawRectangle(pen, rect);
                }
            }
            ReleaseDC(this.Handle, dc);
        }

        internal FlatReportExplorerAddPopupPanel(ExplorerTreeBase model = null)
        {
            InitializeComponent();
            Font = GrapeCity.ActiveReports.Viewer.Win.DefaultFontFactory.ApplicationDefaultFont;

            // Handlers close over the panel, so they always read the current _model and
            // _menuCommandService set by UpdateModel.
            addDataSourceBtn.Click += (sender, e) => ExecuteCommand(ExplorerCommands.DataExplorerAddDataSource);
            addDataSetBtn.Click += (sender, e) => ExecuteCommand(ExplorerCommands.DataExplorerAddDataSet);
            addParameterBtn.Click += (sender, e) => AddParameter();
            addSlicerBtn.Click += (sender, e) => AddSlicer();
            addEmbeddedImageBtn.Click += (sender, e) => ExecuteCommand(ExplorerCommands.DataExplorerAddEmbeddedImage);
            addEmbeddedStylesheetBtn.Click += (sender, e) => ExecuteCommand(ExplorerCommands.DataExplorerAddEmbeddedStyleSheet);
            addCalculatedParameterBtn.Click += (sender, e) => AddCalculatedField();

            addDataSourceBtn.Text = GrapeCity.ActiveReports.Design.Resources.ExplorerResources.DataExplorerAddDataSource;
            addDataSetBtn.Text = GrapeCity.ActiveReports.Design.Resources.ExplorerResources.DataExplorerAddDataSet;
            addParameterBtn.Text = GrapeCity.ActiveReports.Design.Resources.ExplorerResources.DataExplorerAddParameter;
            addSlicerBtn.Text = GrapeCity.ActiveReports.Design.Resources.ExplorerResources.DataExplorerAddSlicer;
            addEmbeddedImageBtn.Text = GrapeCity.ActiveReports.Design.Resources.ExplorerResources.DataExplorerAddEmbeddedImage;
            addEmbeddedStylesheetBtn.Text = GrapeCity.ActiveReports.Design.Resources.ExplorerResources.DataExplorerAddEmbeddedStyleSheet;
            addCalculatedParameterBtn.Text = Design.Resources.CommonResources.CalculatedField;

            // Calling UpdateModel here sets the initial button state. A null model leaves the
            // designer defaults untouched.
            this.UpdateModel(model);
        }

        protected override void OnHandleCreated(EventArgs e)
        {
            base.OnHandleCreated(e);

            if (Handle == _lastHandle)
                return;

            _lastHandle = Handle;
            // Scaling is skipped in the forms designer so the stored designer values keep their
            // unscaled sizes.
            if (!DesignMode)
                ScaleToCurrentDpi();
        }

        private void ScaleToCurrentDpi()
        {
            addDataSourceBtn.ImageSize = DpiScaling.Scale(this, addDataSourceBtn.ImageSize);
            addParameterBtn.ImageSize = DpiScaling.Scale(this, addParameterBtn.ImageSize);
            addSlicerBtn.ImageSize = DpiScaling.Scale(this, addSlicerBtn.ImageSize);
            addEmbeddedImageBtn.ImageSize = DpiScaling.Scale(this, addEmbeddedImageBtn.ImageSize);
            addEmbeddedStylesheetBtn.ImageSize = DpiScaling.Scale(this, addEmbeddedStylesheetBtn.ImageSize);
            addCalculatedParameterBtn.ImageSize = DpiScaling.Scale(this, addCalculatedParameterBtn.ImageSize);

            addDataSourceBtn.HorizontalTextOffset = DpiScaling.Scale(this, addDataSourceBtn.HorizontalTextOffset);
            addParameterBtn.HorizontalTextOffset = DpiScaling.Scale(this, addParameterBtn.HorizontalTextOffset);
            addSlicerBtn.HorizontalTextOffset = DpiScaling.Scale(this, addSlicerBtn.HorizontalTextOffset);
            addEmbeddedImageBtn.HorizontalTextOffset = DpiScaling.Scale(this, addEmbeddedImageBtn.HorizontalTextOffset);
            addEmbeddedStylesheetBtn.HorizontalTextOffset = DpiScaling.Scale(this, addEmbeddedStylesheetBtn.HorizontalTextOffset);
            addCalculatedParameterBtn.HorizontalTextOffset = DpiScaling.Scale(this, addCalculatedParameterBtn.HorizontalTextOffset);
        }

        private void AddParameter()
        {
            // A data-explorer model goes through the menu command. Any other model runs
            // ClickAction and then adds the parameter directly, but only if it is a
            // ReportExplorer2.
            if (this._model is DataExplorerModel)
            {
                ExecuteCommand(ExplorerCommands.DataExplorerAddParameter);
            }
            else
            {
                ClickAction?.Invoke();
                if (_model is ReportExplorer2 custom)
                    custom.AddNewParameter();
            }
        }

        private void AddSlicer()
        {
            if (this._model is DataExplorerModel)
            {
                ExecuteCommand(ExplorerCommands.DataExplorerAddSlicer);
                return;
            }
            // For models that are not a DataExplorerModel, clicking only runs ClickAction.
            ClickAction?.Invoke();
        }

        private void AddCalculatedField()
        {
            ClickAction?.Invoke();
            if (_model is ReportExplorer2 custom)
                custom.AddNewCalculatedField();
        }

        /// <summary>
        /// With a null model, only _model is cleared; button states and the cached command service
        /// keep their earlier values.
        /// </summary>
        internal void UpdateModel(ExplorerTreeBase model)
        {
            this._model = model;
            if (_model != null)
            {
                _menuCommandService = (IMenuCommandService)_model.ReportDesigner?.DesignerHost?.GetService(typeof(IMenuCommandService));

                addDataSourceBtn.Visible = this._model is ReportExplorerTree && this._model.VisibleNodes.HasFlag(ReportExplorerNodes.DataSourceAndFields);
                addDataSourceBtn.Enabled = this._model.EnabledNodes.HasFlag(ReportExplorerEnabledNodes.DataSources);
                // Because && binds tighter than ||, the button shows when the selected item is a
                // data set with no shared data set, or is a data source whose Valid is true.
                // Either case also needs a ReportExplorerTree. A selected shared data set hides
                // it.
                addDataSetBtn.Visible = this._model is ReportExplorerTree &&
                                        (this._model.SelectedItem?.Tag is PageReportModel.IDataSet &&
                                         (this._model.SelectedItem?.Tag as PageReportModel.IDataSet).SharedDataSet == null ||
                                         (this._model.SelectedItem?.Tag is PageReportModel.DataSource && this._model.SelectedItem.Valid)
                                        );
                addEmbeddedImageBtn.Visible = this._model is ReportExplorerTree && this._model.VisibleNodes != ReportExplorerNodes.None;
                addEmbeddedStylesheetBtn.Visible = this._model is ReportExplorerTree && this._model.VisibleNodes != ReportExplorerNodes.None;
                addParameterBtn.Visible = this._model.VisibleNodes.HasFlag(ReportExplorerNodes.Parameters);
                addParameterBtn.Enabled = this._model.EnabledNodes.HasFlag(ReportExplorerEnabledNodes.Parameters);
                addSlicerBtn.Visible = _model.SlicersNodeVisible;
                addSlicerBtn.Enabled = _model.SlicersNodeEnabled;
                // Only a ReportExplorerPresenter shows the calculated-field button; its Enabled
                // state is never changed here.
                addCalculatedParameterBtn.Visible = this._model is ReportExplorerPresenter;
            }
        }

        private void ExecuteCommand(CommandID id)
        {
            ClickAction?.Invoke();
            // ClickAction still runs when id is null, and also when there is no command service.
            if (id != null)
            {
                _menuCommandService?.GlobalInvoke(id);
            }
        }
    }
}
