/*
 * A tabbed WinForms control that edits a report theme through child editors for colors, major and
 * minor fonts, images and constants. Assigning Theme loads every editor from that theme and then
 * clears their dirty flags. Reading Theme first writes any pending constants edits into the
 * theme's constants dictionary. Images are copied into an observable collection, and each change
 * to it rebuilds the theme's image list. IsDirty combines the child editors' flags, and
 * ResetEditorsIsDirtyState clears them all.
 */
using System;
using System.Collections.Specialized;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.Rdl.Themes;
using GrapeCity.ActiveReports.Design.Win.Internal;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Drawing.Core;
using GrapeCity.ActiveReports.Viewer.Win;
using Image = GrapeCity.ActiveReports.Rdl.Themes.Image;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Editors.ThemeEditor
{
    [EditorBrowsable(EditorBrowsableState.Never), ToolboxItem(false)]
    public partial class ThemeEditor : UserControl
    {
        public ThemeEditor(IServiceProvider serviceProvider)
        {
            // This must be set before InitializeComponent, because the images and constants
            // editors are constructed there with this provider.
            _serviceProvider = serviceProvider;
            InitializeComponent();
            Localize();
            // A default theme gives the editors data before any Theme is assigned; the dirty reset
            // that follows keeps this initial load from counting as a user change.
            _theme = Utils.GetDefaultTheme(true);
            InitializeEditors(_theme);
            ResetEditorsIsDirtyState();
            Font = DefaultFontFactory.ApplicationDefaultFont;
            UpdateTabControlFont();
        }

        private void Localize()
        {
            tabPageImages.Text = ThemeEditorResources.Images;
            tabPageFonts.Text = ThemeEditorResources.Fonts;
            tabPageConstants.Text = ThemeEditorResources.Constants;
            tabPageColors.Text = ThemeEditorResources.Colors;
            _majorFontEditor.FontTitle = ThemeEditorResources.MajorFont;
            _minorFontEditor.FontTitle = ThemeEditorResources.MinorFont;
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public Theme Theme
        {
            get
            {
                // Grid edits reach the theme's constants dictionary only here, so reading Theme is
                // what commits them.
                if (_constantsEditor.IsDirty)
                {
                    _constantsEditor.StoreDataGridValues(_theme.ConstantsDictionary);
                }
                return _theme;
            }
            set
            {
                if (value == null)
                {
                    throw new ArgumentNullException("theme");
                }

                // The Colors tab is selected even when an equal theme is assigned, because the
                // early return below comes after it.
                tabs.SelectTab(tabPageColors);
                // An equal theme leaves the editors and their dirty flags untouched.
                if (_theme.Equals(value))
                {
                    return;
                }

                _theme = value;
                InitializeEditors(_theme);
                ResetEditorsIsDirtyState();
            }
        }

        /// <summary>
        /// The signature matches a CollectionChanged handler so it can be subscribed directly; both
        /// arguments are ignored. The theme's image list is rebuilt from scratch: removing one of
        /// three images leaves two entries, each with its bytes, the decoded image's MIME type and
        /// its name.
        /// </summary>
        private void UpdateImages(object a = null, NotifyCollectionChangedEventArgs b = null)
        {
            _theme.Images.Clear();
            foreach (ThemeDesignImage image in _imagesEditor.Images)
            {
                Image imageData = new()
                {
                    ImageData = image.ImageData,
                    MIMEType = image.Image.MimeType,
                    Name = image.Name
                };
                _theme.Images.Add(imageData);
            }
        }

        private void InitializeEditors(Theme theme)
        {
            _majorFontEditor.EditedFont = theme.Fonts.MajorFont;
            _minorFontEditor.EditedFont = theme.Fonts.MinorFont;
            var data = new ObservableCollection<ThemeDesignImage>();
            // The fonts factory comes from the service provider when it supplies IFontsFactory;
            // otherwise, or when the provider is null, FallbackFontsFactory.Instance is used.
            var factory = _serviceProvider?.GetService(typeof(IFontsFactory)) as IFontsFactory ?? FallbackFontsFactory.Instance;
            foreach (var image in theme.Images)
            {
                // The bytes are decoded for display, and the raw bytes are also kept on the design
                // image so they can be written back unchanged.
                var imageData = DesignImage.FromStream(new System.IO.MemoryStream(image.ImageData), image.MIMEType, factory);
                var themeImage = new ThemeDesignImage()
                {
                    Image = imageData,
                    Name = image.Name,
                    ImageData = image.ImageData
                };
                data.Add(themeImage);
            }
            UpdateImages();
            // The handler is attached only after the collection is filled, so the Adds above do
            // not trigger a rebuild for each image.
            data.CollectionChanged += UpdateImages;
            _imagesEditor.Images = data;
            _colorsEditor.Colors = theme.Colors;
            _constantsEditor.SetDataGridValues(theme.ConstantsDictionary);
        }

        private void UpdateTabControlFont()
        {
            // With this ratio, 144 DPI gives 1.5, so a 9pt default font becomes 13.5pt on the tab
            // headers; the pages themselves keep the unscaled default font.
            float fontRatio = DeviceDpi / 96f;
            tabs.Font = new System.Drawing.Font(DefaultFontFactory.ApplicationDefaultFont.FontFamily,
                DefaultFontFactory.ApplicationDefaultFont.Size * fontRatio,
                DefaultFont.Style);
            foreach (TabPage pageTab in tabs.TabPages)
            {
                pageTab.Font = DefaultFontFactory.ApplicationDefaultFont;
            }
        }

        /// <summary>
        /// This is true when any of the five child editors reports a change.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public bool IsDirty =>
            _colorsEditor.IsDirty
            || _minorFontEditor.IsDirty
            || _majorFontEditor.IsDirty
            || _constantsEditor.IsDirty
            || _imagesEditor.IsDirty;

        /// <summary>
        /// The constructor and the Theme setter call this after loading, so a freshly loaded theme
        /// is not reported as dirty.
        /// </summary>
        public void ResetEditorsIsDirtyState()
        {
            _colorsEditor.ResetIsDirtyState();
            _majorFontEditor.ResetIsDirtyState();
            _minorFontEditor.ResetIsDirtyState();
            _imagesEditor.ResetIsDirtyState();
            _constantsEditor.ResetIsDirtyState();
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // components can be null when nothing was added to the container.
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.tabs = new System.Windows.Forms.TabControl();
            this.tabPageColors = new System.Windows.Forms.TabPage();
            this._colorsEditor = new GrapeCity.ActiveReports.Design.DdrDesigner.Editors.ThemeEditor.ColorsEditor();
            this.tabPageFonts = new System.Windows.Forms.TabPage();
            this._minorFontEditor = new GrapeCity.ActiveReports.Design.DdrDesigner.Editors.ThemeEditor.FontEditor();
            this._majorFontEditor = new GrapeCity.ActiveReports.Design.DdrDesigner.Editors.ThemeEditor.FontEditor();
            this.tabPageImages = new System.Windows.Forms.TabPage();
            this._imagesEditor = new GrapeCity.ActiveReports.Design.DdrDesigner.Editors.ThemeEditor.ImagesEditor(this._serviceProvider);
            this.tabPageConstants = new System.Windows.Forms.TabPage();
            this._constantsEditor = new ConstantsEditor(this._serviceProvider);
            this.tabs.SuspendLayout();
            this.tabPageColors.SuspendLayout();
            this.tabPageFonts.SuspendLayout();
            this.tabPageImages.SuspendLayout();
            this.tabPageConstants.SuspendLayout();
            this.SuspendLayout();
            // 
            // tabs
            // 
            this.tabs.Controls.Add(this.tabPageColors);
            this.tabs.Controls.Add(this.tabPageFonts);
            this.tabs.Controls.Add(this.tabPageImages);
            this.tabs.Controls.Add(this.tabPageConstants);
            this.tabs.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tabs.Location = new System.Drawing.Point(0, 0);
            this.tabs.Name = "tabs";
            this.tabs.SelectedIndex = 0;
            this.tabs.Size = new System.Drawing.Size(596, 496);
            this.tabs.TabIndex = 2;
            // 
            // tabPageColors
            // 
            this.tabPageColors.BackColor = System.Drawing.Color.Transparent;
            this.tabPageColors.Controls.Add(this._colorsEditor);
            this.tabPageColors.Location = new System.Drawing.Point(4, 22);
            this.tabPageColors.Name = "tabPageColors";
            this.tabPageColors.Padding = new System.Windows.Forms.Padding(3);
            this.tabPageColors.Size = new System.Drawing.Size(588, 470);
            this.tabPageColors.TabIndex = 0;
            this.tabPageColors.Text = "Colors";
            this.tabPageColors.UseVisualStyleBackColor = true;
            // 
            // _colorsEditor
            // 
            this._colorsEditor.BackColor = System.Drawing.Color.Transparent;
            this._colorsEditor.Location = new System.Drawing.Point(19, 7);
            this._colorsEditor.Margin = new System.Windows.Forms.Padding(4);
            this._colorsEditor.Name = "_colorsEditor";
            this._colorsEditor.Size = new System.Drawing.Size(550, 445);
            this._colorsEditor.TabIndex = 0;
            // 
            // tabPageFonts
            // 
            this.tabPageFonts.BackColor = System.Drawing.Color.Transparent;
            this.tabPageFonts.Controls.Add(this._minorFontEditor);
            this.tabPageFonts.Controls.Add(this._majorFontEditor);
            this.tabPageFonts.Location = new System.Drawing.Point(4, 22);
            this.tabPageFonts.Name = "tabPageFonts";
            this.tabPageFonts.Padding = new System.Windows.Forms.Padding(3);
            this.tabPageFonts.Size = new System.Drawing.Size(588, 470);
            this.tabPageFonts.TabIndex = 1;
            this.tabPageFonts.Text = "Fonts";
            this.tabPageFonts.UseVisualStyleBackColor = true;
            // 
            // _minorFontEditor
            // 
            this._minorFontEditor.BackColor = System.Drawing.Color.Transparent;
            this._minorFontEditor.FontTitle = "Minor Font";
            this._minorFontEditor.Location = new System.Drawing.Point(9, 234);
            this._minorFontEditor.Margin = new System.Windows.Forms.Padding(4);
            this._minorFontEditor.Name = "_minorFontEditor";
            this._minorFontEditor.Size = new System.Drawing.Size(580, 230);
            this._minorFontEditor.TabIndex = 1;
            // 
            // _majorFontEditor
            // 
            this._majorFontEditor.BackColor = System.Drawing.Color.Transparent;
            this._majorFontEditor.FontTitle = "Major Font";
            this._majorFontEditor.Location = new System.Drawing.Point(9, 7);
            this._majorFontEditor.Margin = new System.Windows.Forms.Padding(4);
            this._majorFontEditor.Name = "_majorFontEditor";
            this._majorFontEditor.Size = new System.Drawing.Size(580, 230);
            this._majorFontEditor.TabIndex = 0;
            // 
            // tabPageImages
            // 
            this.tabPageImages.BackColor = System.Drawing.Color.Transparent;
            this.tabPageImages.Controls.Add(this._imagesEditor);
            this.tabPageImages.Location = new System.Drawing.Point(4, 22);
            this.tabPageImages.Name = "tabPageImages";
            this.tabPageImages.Size = new System.Drawing.Size(588, 470);
            this.tabPageImages.TabIndex = 2;
            this.tabPageImages.Text = "Images";
            this.tabPageImages.UseVisualStyleBackColor = true;
            // 
            // _imagesEditor
            // 
            this._imagesEditor.BackColor = System.Drawing.Color.Transparent;
            this._imagesEditor.Location = new System.Drawing.Point(9, 0);
            this._imagesEditor.Margin = new System.Windows.Forms.Padding(4);
            this._imagesEditor.Name = "_imagesEditor";
            this._imagesEditor.Size = new System.Drawing.Size(571, 460);
            this._imagesEditor.TabIndex = 0;
            // 
            // tabPageConstants
            // 
            this.tabPageConstants.Controls.Add(this._constantsEditor);
            this.tabPageConstants.Location = new System.Drawing.Point(4, 22);
            this.tabPageConstants.Name = "tabPageConstants";
            this.tabPageConstants.Padding = new System.Windows.Forms.Padding(3);
            this.tabPageConstants.Size = new System.Drawing.Size(588, 470);
            this.tabPageConstants.TabIndex = 3;
            this.tabPageConstants.Text = "Constants";
            this.tabPageConstants.UseVisualStyleBackColor = true;
            // 
            // _constantsEditor
            // 
            this._constantsEditor.Location = new System.Drawing.Point(9, 0);
            this._constantsEditor.Margin = new System.Windows.Forms.Padding(4);
            this._constantsEditor.Name = "_constantsEditor";
            this._constantsEditor.Size = new System.Drawing.Size(571, 460);
            this._constantsEditor.TabIndex = 0;
            // 
            // MainControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.Controls.Add(this.tabs);
            this.Name = "MainControl";
            this.Size = new System.Drawing.Size(596, 496);
            this.tabs.ResumeLayout(false);
            this.tabPageColors.ResumeLayout(false);
            this.tabPageFonts.ResumeLayout(false);
            this.tabPageImages.ResumeLayout(false);
            this.tabPageConstants.ResumeLayout(false);
            this.ResumeLayout(false);
        }
        #endregion
    }
}
