/*
 * Provides the designer page that edits a page report's embedded images, filling the page with a
 * single editor control. The editor shows the images in a grid with image, name and MIME type
 * columns, bound to a wrapper collection that is rebuilt from the report's "EmbeddedImages"
 * property on every RebindGrid call. The toolbar's Open button and AddItem lead to a file dialog;
 * the file is read as base64, validated, checked against existing names and added before the grid
 * is rebound. Replacing an image inside the grid, deleting a row, entering the grid or moving the
 * current cell all raise ItemChanged so listeners can refresh their state.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using GrapeCity.ActiveReports;
using GrapeCity.ActiveReports.Design.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers;
using GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DataWindowControls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.Drawing.Core;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Design.Win.Internal;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers
{
    /// <summary>
    /// Designer Page that represents Report Resources
    /// </summary>
    internal class ReportResourcesPage : ReportPageBase
    {
        private EmbeddedImagesEditor _embeddedImagesEditor;

        public ReportResourcesPage(ReportDesigner designer) : base(designer)
        {
            InitializeComponent();
        }

        private void InitializeComponent()
        {
            _embeddedImagesEditor = new EmbeddedImagesEditor(ReportDesigner) { Dock = DockStyle.Fill };
            using (new SuspendLayoutTransaction(this))
            {
                Controls.Clear();
                Controls.Add(_embeddedImagesEditor);
            }
        }

        /// <summary>
        /// The context identifier this page reports, taken from the embedded-images entry of
        /// SmartPanelContexts.
        /// </summary>
        public override Guid UserContext => SmartPanelContexts.ReportEmbeddedImagesSPContext;

        /// <summary>
        /// ReportPageBase that contains a editor for embedded images collection for PageReport
        /// </summary>
        private sealed class EmbeddedImagesEditor : ReportPageBase, INonSortableCollectionEditor
        {
            #region Fileds

            /// <summary>
            /// Replaced by a new wrapper on each RebindGrid call, so a reference returned earlier
            /// by GetEntries is no longer the grid's data source afterwards.
            /// </summary>
            private DesignEmbeddedImageCollection _designEmbeddedImages;
            private CollectionToolbar _collectionToolbar;
            /// <summary>
            /// Set only at the end of the constructor; AddItem and Delete return without doing
            /// anything until then.
            /// </summary>
            private readonly bool _isInitialized;

            private const int IMAGE_COLUMN_WIDTH = 120; 
            private DataGridView _gridEmbeddedImages;
            private AssociatedControlGroup _controlGroup;
            private ToolbarButton _openImageButton;

            private static readonly string[] _mimeTypes = new[]
            {
                "image/bmp", "image/jpeg", "image/gif",
                "image/png", "image/emf", "image/wmf",
                "image/x-emf", "image/x-wmf", "image/svg+xml",
            };

            /// <summary>
            /// Enumerates mime types present in the combobox
            /// </summary>
            static IEnumerable<string> PopulateMimeTypeCombo()
            {
                // The expression entry comes first, ahead of the nine fixed MIME types, so the
                // drop-down holds ten items.
                yield return CommonResources.ValueExpression;
                foreach (var mimeType in _mimeTypes)
                    yield return mimeType;
            }
            #endregion

            #region Constructor

            public EmbeddedImagesEditor(ReportDesigner designer)
                : base(designer)
            {
                InitializeComponent();
                // Marks construction as complete, which turns on AddItem and Delete.
                _isInitialized = true;
            }

            private void InitializeComponent()
            {
                _openImageButton = new ToolbarButton(ServiceProvider)
                {
                    Alignment = LeftRightAlignment.Left,
                    Text = CommonResources.Open,
                    Image = Images.CmdOpen
                };
                _collectionToolbar = new CollectionToolbar(this, string.Empty, ServiceProvider);
                _collectionToolbar.Items.Add(_openImageButton);
                _collectionToolbar.ItemCommand += CollectionToolbarItemCommand;
                _collectionToolbar.Dock = DockStyle.Top;

                _gridEmbeddedImages = DataGridEx.SmartPanelGrid(ServiceProvider);
                _gridEmbeddedImages.TabIndex = 0;
                _gridEmbeddedImages.Height = 440;
                _gridEmbeddedImages.Width = 295;
                _gridEmbeddedImages.Enter += OnGridSelectionChanged;
                _gridEmbeddedImages.CurrentCellChanged += OnGridSelectionChanged;

                _gridEmbeddedImages.Dock = DockStyle.Fill;
                _gridEmbeddedImages.RowHeadersVisible = false;
                _gridEmbeddedImages.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.AutoSize;

                DataGridEmbeddedImageColumn imageColumn = new DataGridEmbeddedImageColumn(ServiceProvider);
                imageColumn.ImageFileChanged += OnImageFileChanged;
                imageColumn.DataPropertyName = "ImageData";
                imageColumn.HeaderText = DesignEmbeddedImage.ImageDataColumnHeaderText;
                imageColumn.Width = IMAGE_COLUMN_WIDTH;
                _gridEmbeddedImages.Columns.Add(imageColumn);

                DataGridViewTextBoxColumn nameColumn = new DataGridViewTextBoxColumn();
                nameColumn.DataPropertyName = "Name";
                nameColumn.HeaderText = DesignEmbeddedImage.NameColumnHeaderText;
                nameColumn.Width = (_gridEmbeddedImages.Width - imageColumn.Width) / 2 - 5;
                nameColumn.AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
                _gridEmbeddedImages.Columns.Add(nameColumn);

                DataGridViewComboboxColumnEx mimeColumn = new DataGridViewComboboxColumnEx(ServiceProvider);
                mimeColumn.DataPropertyName = "MIMEType";
                mimeColumn.HeaderText = DesignEmbeddedImage.MIMETypeColumnHeaderText;
                mimeColumn.DropDownItems = PopulateMimeTypeCombo().ToArray();
                mimeColumn.DropDownStyle = ComboBoxStyle.DropDown;
                mimeColumn.AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
                mimeColumn.Width = (_gridEmbeddedImages.Width - imageColumn.Width) / 2 - 5;

                _gridEmbeddedImages.Columns.Add(mimeColumn);
                _gridEmbeddedImages.RowTemplate.Height = 75;

                using (new SuspendLayoutTransaction(this))
                {
                    Controls.Clear();
                    Controls.Add(_gridEmbeddedImages);
                    Controls.Add(_collectionToolbar);
                    RebindGrid();
                }
            }

            private void CollectionToolbarItemCommand(ToolbarEx toolbar, ToolbarEx.ItemCommandArgs e)
            {
                if (e.Item == _openImageButton)
                {
                    AddItem();
                }
            }

            private void RebindGrid()
            {
                // The grid is hidden while its source is swapped, and the finally block shows it
                // again even if building the wrapper throws.
                _gridEmbeddedImages.Hide();
                try
                {
                    var pd = Properties.GetPropertyDescriptor("EmbeddedImages");
                    var source = Properties["EmbeddedImages"];
                    var imagesService = ServiceProvider.GetService(typeof(IMasterContentService)) as IMasterContentService;
                    // If the property value is not an EmbeddedImageCollection, the cast yields
                    // null and null is passed to the wrapper.
                    _designEmbeddedImages = new DesignEmbeddedImageCollection(Report, pd, source as EmbeddedImageCollection, imagesService);
                    _gridEmbeddedImages.DataBindings.Clear();
                    _gridEmbeddedImages.DataSource = _designEmbeddedImages;
                    // Every rebind notifies listeners, which includes the initial bind during
                    // construction.
                    OnItemChanged();
                }
                finally
                {
                    _gridEmbeddedImages.Show();
                }
            }
            #endregion

            #region INonSortableCollectionEditor Members

            public ICollection GetEntries()
            {
                return _designEmbeddedImages;
            }

            public event EventHandler ItemChanged;
            private void OnItemChanged()
            {
                ItemChanged?.Invoke(this, EventArgs.Empty);
            }

            public void AddItem()
            {
                // Ignored until construction has completed.
                if (!_isInitialized)
                    return;
                
                AddEmbeddedImage();
            }

            public void Delete()
            {
                if (!_isInitialized)
                    return;

                // Re-checks CanDelete, so RemoveEmbeddedImage can rely on a valid current row.
                if (!CanDelete)
                    return;

                RemoveEmbeddedImage();
            }

            public bool CanDelete
            {
                get
                {
                    // The null-conditional check covers both a grid that has not been created yet
                    // and a grid with no current row.
                    if (_gridEmbeddedImages?.CurrentRow == null)
                        return false;
                    var rowIndex = _gridEmbeddedImages.CurrentRow.Index;
                    // Rows at or past Count, such as a grid's new-row placeholder, cannot be
                    // deleted; neither can rows with no image data or rows marked read-only.
                    return rowIndex >= 0 && rowIndex < _designEmbeddedImages.Count &&
                           !IsNullOrEmptyRow(rowIndex) && !IsReadonlyRow(rowIndex);
                }
            }

            private void RemoveEmbeddedImage()
            {
                var selectedIndex = _gridEmbeddedImages.CurrentRow.Index;
                if (selectedIndex < _designEmbeddedImages.Count)
                {
                    _designEmbeddedImages.Remove(_designEmbeddedImages[selectedIndex]);
                }
                // Rebinding rebuilds the wrapper from the report property, so the grid shows the
                // collection as it is after removal.
                RebindGrid();
            }

            private void AddEmbeddedImage()
            {
                var ofd = new OpenFileDialog { Filter = CommonResources.ImageFilesFilter, Multiselect = false };
                if (ofd.ShowDialog() != DialogResult.OK)
                    return;

                var imageFile = new FileInfo(ofd.FileName);
                string imageName = Path.GetFileNameWithoutExtension(ofd.FileName);
                // Throws FileNotFoundException if the chosen file no longer exists.
                string imageData = GetImageData(imageFile);

                EmbeddedImage newImage = new EmbeddedImage { ImageData = imageData, Name = imageName, MIMEType = MimeTypeResolver.FromExtension(imageFile.Extension) };
                // Falls back to the shared provider's fonts factory when none is registered as a
                // service.
                var fonts = this.GetService(typeof(IFontsFactory)) as IFontsFactory ?? FontsFactoryProvider.Instance;
                if (!ImageValidation.IsValid(newImage, fonts))
                {
                    ImageValidation.ShowInvalidImageMsgBox();
                    return;
                }
                var designEmbeddedImage = new DesignEmbeddedImage(_designEmbeddedImages, newImage, false);

                // Names are compared exactly against the underlying collection; picking "logo.png"
                // when an image named "logo" already exists shows the error and adds nothing.
                if (_designEmbeddedImages._realCollection.Any(existing => existing.Name == imageName))
                {
                    MessageBox.Show(string.Format(CommonResources.ErrorDublicateImageName, imageName), CommonResources.ErrorString, MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return;
                }

                _designEmbeddedImages.Add(designEmbeddedImage);
                // After the item is added, its Name is rewritten with ToFileName, which strips
                // only the last extension, so "chart.v2.png" becomes "chart.v2".
                _designEmbeddedImages.NotifyListItemChanged(designEmbeddedImage);
                designEmbeddedImage.Name = ToFileName(imageFile);
                designEmbeddedImage.MIMEType = MimeTypeResolver.FromExtension(imageFile.Extension);
                RebindGrid();
            }

            private static string GetImageData(FileInfo image)
            {
                if (image.Exists)
                {
                    using (FileStream fs = new FileStream(image.FullName, FileMode.Open, FileAccess.Read))
                    {
                        // The whole file is read into memory in one buffer sized from the stream
                        // length.
                        byte[] b = new byte[fs.Length];
                        fs.Read(b, 0, (int) fs.Length);
                        fs.Close();
                        return Convert.ToBase64String(b);
                    }
                }
                throw new FileNotFoundException("Image file not found");
            }

            private bool IsNullOrEmptyRow(int index)
            {
                // Any index beyond Count is treated as empty.
                if (_designEmbeddedImages.Count < index)
                    return true;
                var image = _designEmbeddedImages[index];
                if (image == null)
                    return true;
                // Rows without image data count as empty, which keeps them out of CanDelete.
                if (image.ImageData == null || image.ImageData.Length == 0)
                    return true;
                return false;
            }

            private bool IsReadonlyRow(int index)
            {
                if (_designEmbeddedImages.Count < index)
                    return true;
                var image = _designEmbeddedImages[index];
                if (image == null)
                    return true;
                if (string.IsNullOrEmpty(image.ImageData))
                    return true;
                // Rows with image data are read-only only when the image itself reports
                // IsReadonly.
                return image.IsReadonly;
            }

            private void OnImageFileChanged(object sender, EmbeddedImageFileArgs e)
            {
                EmbeddedImageFileArgs fileInfo = e;
                // The row to update is taken from the grid's current cell at the moment the column
                // raises the event.
                int index = _gridEmbeddedImages.CurrentCell.RowIndex;
                if (fileInfo.ImageFile == null || string.IsNullOrEmpty(fileInfo.ImageData))
                    return;
                // A null MIME type from an unknown extension is passed to validation as an empty
                // string.
                var mimeType = MimeTypeResolver.FromExtension(fileInfo.ImageFile.Extension) ?? string.Empty;
                var fonts = this.GetService(typeof(IFontsFactory)) as IFontsFactory ?? FontsFactoryProvider.Instance;
                if (!ImageValidation.IsValid(e, mimeType, fonts))
                {
                    ImageValidation.ShowInvalidImageMsgBox();
                    return;
                }
                // The same duplicate-name rule as when adding applies, using the new file's name
                // without extension.
                if (_designEmbeddedImages._realCollection.Any(existing => existing.Name == Path.GetFileNameWithoutExtension(fileInfo.ImageFile.FullName)))
                {
                    MessageBox.Show(string.Format(CommonResources.ErrorDublicateImageName, Path.GetFileNameWithoutExtension(fileInfo.ImageFile.FullName)), 
                        CommonResources.ErrorString, MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return;
                }
                // Image data is replaced first; name and MIME type follow only when the file
                // supplies a name and an extension.
                _designEmbeddedImages[index].ImageData = fileInfo.ImageData;

                if (!string.IsNullOrEmpty(fileInfo.ImageFile.Name))
                {
                    _designEmbeddedImages[index].Name = ToFileName(fileInfo.ImageFile);
                }
                if (!string.IsNullOrEmpty(fileInfo.ImageFile.Extension))
                {
                    _designEmbeddedImages[index].MIMEType = MimeTypeResolver.FromExtension(fileInfo.ImageFile.Extension);
                }
                // Listeners are notified without rebinding, because the edit went through the
                // existing wrapper items.
                OnItemChanged();
            }

            private void OnGridSelectionChanged(object sender, EventArgs e)
            {
                OnItemChanged();
            }

            /// <summary>
            /// Cuts at the last dot: "photo.jpeg" gives "photo", "README" has no dot and is
            /// returned unchanged, and ".png" gives an empty string.
            /// </summary>
            private static string ToFileName(FileSystemInfo file)
            {
                var name = file.Name;
                var idx = name.LastIndexOf('.');
                if (idx < 0)
                    return name;
                return name.Substring(0, idx);
            }

            /// <summary>
            /// Compares with the invariant culture, ignoring case, and returns true only when
            /// Compare reports equality.
            /// </summary>
            private static bool AreStringsEqualIgnoreCase(string first, string second)
            {
                return String.Compare(first, second, StringComparison.InvariantCultureIgnoreCase) == 0;
            }
            #endregion
        }
    }
}
