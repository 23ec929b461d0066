/*
 * Hosts the colour, font, image and constants editors on tabs and keeps them bound to one Theme.
 * Assigning Theme loads every editor from it through InitializeEditors and clears their dirty
 * flags. Images flow back into the theme whenever the image collection changes, while constants
 * are copied in only when Theme is read. IsDirty reports whether any editor has changed since the
 * last reset.
 */
using System;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.IO;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.Drawing.Core;
using GrapeCity.ActiveReports.Rdl.Themes;
using GrapeCity.ActiveReports.Viewer.Win;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Editors.ThemeEditor
{
    /// <summary>
    /// The theme editor user control which contains all the controls for each part of the theme editor.
    /// </summary>
    [ToolboxItem(false)]
    public partial class ThemeEditor : UserControl
    {
        /// <summary>
        /// The theme currently being edited. It starts as the default theme, including its logo
        /// image.
        /// </summary>
        private Theme _theme;

        private readonly IServiceProvider _serviceProvider;

        /// <summary>
        /// Initializes a new instance of the <see cref="ThemeEditor"/>.
        /// </summary>
        public ThemeEditor(IServiceProvider serviceProvider)
        {
            // Must be stored before InitializeComponent, which passes it to the images and
            // constants editor constructors.
            _serviceProvider = serviceProvider;
            InitializeComponent();
            this.Font = DefaultFontFactory.ApplicationDefaultFont;
            // Replaces the designer's fixed tab and font titles with resource strings.
            Localize();
            _theme = Utils.GetDefaultTheme(true);
            InitializeEditors(_theme);
            // Loading a theme is not an edit, so the flags start cleared.
            ResetEditorsIsDirtyState();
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

        /// <summary>
        /// Sets or gets the current value of the theme.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public Theme Theme
        {
            get
            {
                // Constants stay in the grid until the theme is read here. They are written into
                // the theme's dictionary only when that editor is dirty.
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

                // The first tab is selected on every assignment, even when the new theme equals
                // the current one.
                tabs.SelectTab(tabPageColors);

                // An equal theme leaves the editors and their dirty flags as they are.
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
        /// Rebuilds the theme's image list from the editor's collection, keeping its order. The
        /// optional parameters let this method serve both as a CollectionChanged handler and as a
        /// plain call. Each byte array is shared with the editor's item rather than copied, and the
        /// MIME type comes from the decoded design image.
        /// </summary>
        private void UpdateImages(object sender = null, NotifyCollectionChangedEventArgs e = null)
        {
            _theme.Images.Clear();
            foreach (ThemeDesignImage themeDesignImage in _imagesEditor.Images)
            {
                Image image = new Image()
                {
                    ImageData = themeDesignImage.ImageData,
                    MIMEType = themeDesignImage.Image.MimeType,
                    Name = themeDesignImage.Name
                };
                _theme.Images.Add(image);
            }
        }

        private void InitializeEditors(Theme theme)
        {
            // Fonts
            _majorFontEditor.EditedFont = theme.Fonts.MajorFont;
            _minorFontEditor.EditedFont = theme.Fonts.MinorFont;

            // Images
            var designImages = new ObservableCollection<ThemeDesignImage>();
            // The font factory comes from the service provider when one is given and offers it;
            // otherwise it comes from the shared provider instance. It is passed to
            // DesignImage.FromStream for decoding.
            IFontsFactory fontFactory = _serviceProvider?.GetService(typeof(IFontsFactory)) as IFontsFactory 
                                        ?? GrapeCity.ActiveReports.Design.Win.Internal.FontsFactoryProvider.Instance;
            foreach (Rdl.Themes.Image image in theme.Images)
            {
                DesignImage designImage = DesignImage.FromStream(new MemoryStream(image.ImageData), image.MIMEType, fontFactory);
                var item = new ThemeDesignImage
                {
                    Image = designImage,
                    Name = image.Name,
                    ImageData = image.ImageData,
                };
                designImages.Add(item);
            }

            UpdateImages();
            // The handler is attached before the collection reaches the editor. As a result, the
            // clear and re-add done by the Images setter already rebuilds the theme's images from
            // it.
            designImages.CollectionChanged += UpdateImages;
            _imagesEditor.Images = designImages;

            // Colors
            _colorsEditor.Colors = theme.Colors;

            // Constants
            _constantsEditor.SetDataGridValues(theme.ConstantsDictionary);
        }

        /// <summary>
        /// Gets a value indicating whether the state of the editor has been changed.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public bool IsDirty =>
            _colorsEditor.IsDirty || _minorFontEditor.IsDirty
            || _majorFontEditor.IsDirty || _constantsEditor.IsDirty
            || _imagesEditor.IsDirty;

        /// <summary>
        /// Marks current editors state as unmodified.
        /// </summary>
        public void ResetEditorsIsDirtyState()
        {
            // Clears the flags of all five editors, the same five that IsDirty combines.
            _colorsEditor.ResetIsDirtyState();
            _majorFontEditor.ResetIsDirtyState();
            _minorFontEditor.ResetIsDirtyState();
            _imagesEditor.ResetIsDirtyState();
            _constantsEditor.ResetIsDirtyState();
        }
    }
}
