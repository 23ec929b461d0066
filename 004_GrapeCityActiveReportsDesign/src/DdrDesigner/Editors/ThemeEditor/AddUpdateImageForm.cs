/*
 * A dialog for adding or editing one named image in a theme, writing each accepted change straight
 * onto the ThemeDesignImage it was given. The name box is checked against every other image in the
 * collection, and the image can be loaded from a file on disk. UpdateControls refreshes the
 * preview and OK button after construction and after each load, and name validation re-evaluates
 * OK as well. OK is enabled only when the image has a name, a MIME type and a loaded image.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.ActiveReports.Drawing.Core;
using GrapeCity.ActiveReports.Viewer.Win;
using System.IO;
using System.Windows.Forms;
using System.Xml;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Editors.ThemeEditor
{
    internal sealed partial class AddUpdateImageForm : Form
    {
        private AddUpdateImageForm(IServiceProvider serviceProvider)
        {
            _serviceProvider = serviceProvider;

            InitializeComponent();

            // Assigned after InitializeComponent, so this font replaces whatever font the designer
            // code set.
            Font = global::GrapeCity.ActiveReports.Viewer.Win.DefaultFontFactory.ApplicationDefaultFont;
        }

        public AddUpdateImageForm(IServiceProvider serviceProvider, ThemeDesignImage image, ThemeDesignImage originImage, ICollection<ThemeDesignImage> images)
            : this(serviceProvider)
        {
            _image = image;
            _images = images;
            _originImage = originImage;
            UpdateControls();
        }

        /// <summary>
        /// A null Image gives a null MimeType and so fails here. The DesignImage.Empty sentinel
        /// also counts as having no image.
        /// </summary>
        private bool ValidImage => !string.IsNullOrEmpty(_image.Name) && !string.IsNullOrEmpty(_image.Image?.MimeType) && _image.Image != DesignImage.Empty;

        private void UpdateControls()
        {
            txtName.Text = _image.Name;
            // With no real image, the preview keeps its current picture, and the Paint handler
            // draws an outline instead.
            if (_image.Image != DesignImage.Empty)
            {
                if (_image.Image != null)
                {
                    pictureBoxPreview.Image = _image.GetImageThumbnail(ThumbnailSize, ThumbnailSize, NativeMethods.ActiveBorderColor);
                }
            }

            btnOk.Enabled = ValidImage;
        }

        private void OnNameValidating(object sender, CancelEventArgs e)
        {
            if (string.IsNullOrEmpty(txtName.Text))
            {
                e.Cancel = true;
                errorProvider.SetError(txtName, ThemeEditorResources.EmptyImageNameMessage);
                return;
            }

            foreach (var image in _images)
            {
                // The entry equal to originImage is skipped, so saving an edited image under its
                // own name is allowed. The comparison is case-sensitive, so "Logo" and "logo" do
                // not clash.
                if (image != _originImage && string.Compare(image.Name, txtName.Text, System.StringComparison.CurrentCulture) == 0)
                {
                    e.Cancel = true;
                    errorProvider.SetError(txtName, ThemeEditorResources.DuplicateImageNameMessage);
                    return;
                }
            }

            e.Cancel = false;
            errorProvider.SetError(txtName, string.Empty);
            // The name is committed to the image only once it is non-empty and unique. An invalid
            // entry leaves the old name in place.
            _image.Name = txtName.Text;

            btnOk.Enabled = ValidImage;
        }

        private void OnSelectImage(object sender, System.EventArgs e)
        {
            using (OpenFileDialog dialog = new OpenFileDialog())
            {
                dialog.Filter = ThemeEditorResources.OpenImageFilter;
                dialog.CheckFileExists = true;

                if (dialog.ShowDialog() == DialogResult.OK)
                {
                    var fileInfo = new FileInfo(dialog.FileName);
                    using (var fileStream = fileInfo.OpenRead())
                    {
                        try
                        {
                            using (var ms = new MemoryStream())
                            {
                                fileStream.CopyTo(ms);
                                // Rewinds the copied stream so FromStream reads it from the first
                                // byte.
                                ms.Position = 0;
                                var mimeType = GetMimeFromExtension(fileInfo.Extension);
                                // Uses the host's font factory when the service provider offers
                                // one, otherwise the shared default.
                                var fontsFactory = _serviceProvider?.GetService(typeof(IFontsFactory)) as IFontsFactory ?? FontsFactoryProvider.Instance;
                                _image.Image = DesignImage.FromStream(ms, mimeType, fontsFactory);
                                // ToArray returns the whole buffer whatever the position, so the
                                // raw file bytes are stored alongside the decoded image.
                                _image.ImageData = ms.ToArray();
                                UpdateControls();
                            }
                        }
                        catch (System.Exception ex) when (ex is System.ArgumentException || ex is XmlException)
                        {
                            // Image and ImageData are assigned only after FromStream returns, so a
                            // rejected file leaves the previous image untouched.
                            MessageBox.Show(this, ThemeEditorResources.InvalidImageMessage, ThemeEditorResources.InvalidImageCaption);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Matching ignores case, so ".PNG" gives "image/png". Any unlisted extension, such as
        /// ".tif", falls back to "image/bmp".
        /// </summary>
        private static string GetMimeFromExtension(string extension)
        {
            switch (extension.ToLowerInvariant())
            {
                case ".bmp":
                    return "image/bmp";
                case ".jpg":
                case ".jpeg":
                case ".jpe":
                    return "image/jpeg";
                case ".gif":
                    return "image/gif";
                case ".png":
                    return "image/png";
                case ".svg":
                    return "image/svg+xml";
                default:
                    return "image/bmp";
            }
        }

        private void pictureBoxPreview_Paint(object sender, PaintEventArgs e)
        {
            base.OnPaint(e);
            // Without a valid image the preview box would be blank, so a border marks its area.
            if (!ValidImage)
            {
                ControlPaint.DrawBorder(e.Graphics, pictureBoxPreview.ClientRectangle, NativeMethods.ActiveBorderColor, ButtonBorderStyle.Solid);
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
    }
}
