using System;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers;
using GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.ActiveReports.Drawing;
using GrapeCity.ActiveReports.Drawing.Core;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls
{
    /// <summary>
    /// The Editor control used to load image to <see cref="PictureBox"/> control
    /// to display the embedded images previously persisted as Base64 string.
    /// </summary>
    internal sealed class EmbeddedImagePictureBox : UserControl, IDataGridViewEditingControl
    {
        /// <summary>
        /// Set by Init, which the owning cell calls on every edit start, so these reflect the
        /// latest cell's services and handler.
        /// </summary>
        private IServiceProvider _serviceProvider;
        private ITextMetricsProvider _metricsProvider;
        private ButtonEx _ellipseButton;
        private OpenFileDialog _openFileDialog;
        private string _imageData;
        private DesignImage _image;
        private Action<object, EmbeddedImageFileArgs> _changesHandler;

        public void Init(IServiceProvider serviceProvider, ITextMetricsProvider metricsProvider, Action<object, EmbeddedImageFileArgs> changesHandler)
        {
            _serviceProvider = serviceProvider;
            _metricsProvider = metricsProvider;
            _changesHandler = changesHandler;
            // Init runs once per edit session, but the layout must be built only once per control
            // instance.
            CreateLayout();
        }

        private void CreateLayout()
        {
            // The control is reused across edits; without this guard every Init would add another
            // button and dialog.
            if (Controls.Count > 0)
            {
                return;
            }
            _ellipseButton = new ButtonEx(_serviceProvider, null);
            _openFileDialog = new OpenFileDialog();
            SuspendLayout();
            // 
            // openFileDialog
            // 
            _openFileDialog.Filter = CommonResources.ImageFilesFilter;
            _openFileDialog.Multiselect = false;
            _openFileDialog.CheckFileExists = true;
            _openFileDialog.CheckPathExists = true;
            // 
            // ellipseButton
            // 
            _ellipseButton.FlatStyle = FlatStyle.Flat;
            _ellipseButton.Visible = true;
            _ellipseButton.Text = "...";
            _ellipseButton.Click += ellipseButton_Click;
            _ellipseButton.Dock = System.Windows.Forms.DockStyle.Right;
            _ellipseButton.Width = 24;
            Controls.Add(_ellipseButton);
            Size = new Size(110, 75);
            ResumeLayout(false);
        }

        public string ImageData
        {
            get => _imageData;
            set
            {
                // Skipping equal values avoids decoding and rebuilding the preview image when the
                // grid re-assigns the same text.
                if (!string.Equals(_imageData, value))
                {
                    _imageData = value;
                    UpdatePictureControl();
                }
            }
        }

        public FileInfo ImageFile { get; private set; }

        /// <summary>
        /// Load the image to memory stream from the base64 string value
        /// and initialize the image control with it.
        /// </summary>
        private void UpdatePictureControl()
        {
            // The previous preview owns native resources, so it is released before being replaced
            // or cleared.
            if (_image != null)
            {
                _image.Dispose();
                _image = null;
            }
            if (!string.IsNullOrEmpty(ImageData))
            {
                // Convert.FromBase64String throws FormatException on text that is not valid
                // Base64.
                using var ms = new MemoryStream(Convert.FromBase64String(ImageData));
                var fontsFactory = (GetService(typeof(IFontsFactory))) as IFontsFactory
                    ?? FontsFactoryProvider.Instance;
                // An empty MIME type is passed here, while the grid cell passes the row's
                // MIMEType.
                _image = DesignImage.FromStream(ms, string.Empty, fontsFactory);
            }
            else
            {
                // Empty or null data gives the empty image, so OnPaint still has a non-null image
                // to draw.
                _image = DesignImage.Empty;
            }
            Invalidate();
        }

        /// <summary>
        /// Show the file dialog to select an external image file and initialize
        /// the image controle to display the image.
        /// </summary>
        private void ellipseButton_Click(object sender, EventArgs e)
        {
            if (_openFileDialog.ShowDialog(this) == DialogResult.OK)
            {
                SetImageData(_openFileDialog.FileName);
            }
        }

        /// <summary>
        /// Valide the file for an image file, and raise the value change event
        /// for the control and being the writting process of the base64 string persistence.
        /// </summary>
        /// <param name="fileName"></param>
        private void SetImageData(string fileName)
        {
            var fileInfo = new FileInfo(fileName);
            // When the file no longer exists, the change handler still fires with the current
            // ImageFile and ImageData.
            if (File.Exists(fileName))
            {
                using FileStream fs = new(fileName, FileMode.Open, FileAccess.Read);
                byte[] data = new byte[fs.Length];
                // The cast to int limits reads to files under 2 GB; a single Read may also return
                // fewer bytes than requested.
                fs.Read(data, 0, (int)fs.Length);
                fs.Close();
                var base64ImageData = Convert.ToBase64String(data);
                var imageFileData = new EmbeddedImageFileArgs(fileInfo, base64ImageData);
                // An unknown extension yields an empty MIME type rather than null.
                var mime = MimeTypeResolver.FromExtension(fileInfo.Extension) ?? String.Empty;
                IFontsFactory fontsFactory = (GetService(typeof(IFontsFactory))) as IFontsFactory
                    ?? FontsFactoryProvider.Instance;
                // check whether is valid image or not
                if (!ImageValidation.IsValid(imageFileData, mime, fontsFactory))
                {
                    // A file that fails validation leaves ImageFile, ImageData and the cell
                    // untouched and raises no change.
                    ImageValidation.ShowInvalidImageMsgBox();
                    return;
                }
                // ImageFile is set before ImageData so the preview refresh and change args see a
                // matching pair.
                ImageFile = fileInfo;
                ImageData = base64ImageData;
            }
            _changesHandler?.Invoke(this, new EmbeddedImageFileArgs(ImageFile, ImageData));
            // Both flags must be set, or the grid will not commit the new value when editing ends.
            EditingControlValueChanged = true;
            EditingControlDataGridView.NotifyCurrentCellDirty(true);
        }

        /// <summary>
        /// Paint the image as live control.
        /// </summary>
        /// <param name="e"></param>
        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            if (_image != null)
            {
                // The client rectangle is converted from pixels to twips at the current DPI because
                // the image draws in twips.
                _image.Draw(e.Graphics, _metricsProvider, ClientRectangle.FromPxToTwips(e.Graphics.DpiX, e.Graphics.DpiY), System.Drawing.RectangleF.Empty);
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (_image != null)
                {
                    _image.Dispose();
                    _image = null;
                }
            }
            base.Dispose(disposing);
        }

        #region DataGridView Editing Control implement methods
        /// <summary>
        /// DataGridView reference to the grid.
        /// </summary>
        public DataGridView EditingControlDataGridView { get; set; }

        /// <summary>
        /// Hosting cell value.
        /// </summary>
        public object EditingControlFormattedValue
        {
            get => ImageData;
            // The grid passes the cell's formatted value, which is a string or null.
            set => ImageData = (string)value;
        }

        /// <summary>
        /// Hosting cell row index.
        /// </summary>
        public int EditingControlRowIndex { get; set; }

        /// <summary>
        /// Value change flag for the editor.
        /// </summary>
        public bool EditingControlValueChanged { get; set; }

        /// <summary>
        /// Default cursor.
        /// </summary>
        public Cursor EditingPanelCursor => Cursor;

        /// <summary>
        /// Repositioning flag.
        /// </summary>
        public bool RepositionEditingControlOnValueChange => false;

        public void ApplyCellStyleToEditingControl(DataGridViewCellStyle dataGridViewCellStyle)
        {
        }

        public bool EditingControlWantsInputKey(Keys key, bool dataGridViewWantsInputKey)
        {
            // Returning false leaves all keys to the grid, since the control takes no text input.
            return false;
        }

        public object GetEditingControlFormattedValue(DataGridViewDataErrorContexts context)
        {
            return EditingControlFormattedValue;
        }

        public void PrepareEditingControlForEdit(bool selectAll)
        {
        }
        #endregion
    }

    /// <summary>
    /// Carries the chosen file and its Base64 contents to ImageFileChanged listeners; either may be
    /// null.
    /// </summary>
    internal sealed class EmbeddedImageFileArgs
    {
        public readonly FileInfo ImageFile;
        public readonly string ImageData;

        public EmbeddedImageFileArgs(FileInfo imageFile, string imageData)
        {
            ImageFile = imageFile;
            ImageData = imageData;
        }
    }
}
