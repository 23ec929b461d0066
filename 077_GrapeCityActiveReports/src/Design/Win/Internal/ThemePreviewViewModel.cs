/*
 * Lets the user pick a theme and a style sheet for one report item type and renders a preview
 * bitmap of the result. The constructor copies the themes, builds a ReportStyleModel, reads its
 * Styles once and gets a renderer from the factory. It then selects the default theme and sheet by
 * case-insensitive name. _initialized stays false until construction ends, so the constructor
 * never renders, and the first image comes from a later UpdatePreview or change. While IgnoreAll
 * is on, the model has no theme or styles and new selections are ignored.
 */
using GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels;
using GrapeCity.Viewer.Common.Model;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
    internal class ThemePreviewViewModel: ActiveModel
    {
        private const string DefaultTheme = "Active";
        private const string DefaultChartStyleSheet = "Accent Colors";
        private const string DefaultTableStyleSheet = "Light Style 1 Accent 1";
        private ThemeDescriptor _selectedTheme;
        private StyleSheetDescriptor _selectedStyle;
        private readonly IReportItemRenderer _previewRenderer;
        private Bitmap _previewImage;
        private readonly ReportStyleModel _model;
        private bool _initialized;
        private bool _ignoreAll;

        /// <summary>
        /// Turning this on clears the model but keeps the stored selections, so turning it off
        /// restores them and renders again.
        /// </summary>
        public bool IgnoreAll
        {
            get { return _ignoreAll; }
            set
            {
                SetProperty(ref _ignoreAll, value);
                if (_ignoreAll)
                {
                    _model.SetTheme(null);
                    _model.SetStyles(null);
                }
                else
                {
                    _model.SetTheme(_selectedTheme?.Uri);
                    _model.SetStyles(_selectedStyle);
                }
                UpdatePreview();
            }
        }

        public Bitmap PreviewImage
        {
            get { return _previewImage; }
            set
            {
                // Assigning the same bitmap instance raises no notice.
                if (ReferenceEquals(_previewImage, value))
                    return;
                _previewImage = value;
                RaisePropertyChanged(nameof(PreviewImage));
            }
        }

        public ThemeDescriptor SelectedTheme
        {
            get { return _selectedTheme; }
            set
            {
                if (ReferenceEquals(_selectedTheme, value))
                    return;
                // With IgnoreAll on, SetTheme keeps the old theme, but the change notice is still
                // raised.
                SetTheme(value);
                RaisePropertyChanged(nameof(SelectedTheme));
            }
        }

        public StyleSheetDescriptor SelectedStyle
        {
            get { return _selectedStyle; }
            set
            {
                if (ReferenceEquals(_selectedStyle, value))
                    return;
                SetStyles(value);
                RaisePropertyChanged(nameof(SelectedStyle));
            }
        }
        public IList<ThemeDescriptor> Themes { get; }
        public IList<StyleSheetDescriptor> Styles { get; }

        public ThemePreviewViewModel(IDataBindingWizardService reportColorsProvider, ReportItemType reportItemType)
        {
            Themes = new List<ThemeDescriptor>(reportColorsProvider.Themes);
            _model = new ReportStyleModel(reportColorsProvider, reportItemType);
            // This list is captured once. Because ReportStyleModel.Styles builds new descriptors
            // on each read, SelectedStyle must be given items from this list.
            Styles = _model.Styles;
            // The renderer is created from the root's evaluated value taken at this point, before
            // any default theme or sheet is applied.
            _previewRenderer = RendererFactory.GetRenderer(reportItemType, _model.StyleTree.Root.GetEvaluatedValue());
            var themeDefault = Themes.FirstOrDefault(c => c.Name.Equals(DefaultTheme, StringComparison.InvariantCultureIgnoreCase));
            if (themeDefault != null)
            {
                SetTheme(themeDefault);
            }
            var defaultStyleSheet = reportItemType == ReportItemType.Chart ? DefaultChartStyleSheet : DefaultTableStyleSheet;
            var styleDefault = Styles.FirstOrDefault(f => f.Name.Equals(defaultStyleSheet, StringComparison.InvariantCultureIgnoreCase));
            if (styleDefault != null)
            {
                SetStyles(styleDefault);
            }
            _initialized = true;
        }

        /// <summary>
        /// The call applies only when the renderer is a ConfigurableRenderer of exactly T.
        /// Otherwise the configuration is ignored.
        /// </summary>
        public void ConfigureRenderer<T>(T configuration)
        {
            if (_previewRenderer is ConfigurableRenderer<T> r)
            {
                r.Setup(configuration);
            }
        }

        public IStyleNode GetStyleRootNode()
        {
            return _model.GetStyleRootNode();
        }

        public void UpdatePreview()
        {
            if (!_initialized)
                return;
            // No image is produced unless both a theme and a style sheet are selected.
            PreviewImage = _selectedTheme == null || _selectedStyle == null ? null : _previewRenderer.Render(_model.StyleTree);
        }

        private void SetTheme(ThemeDescriptor theme)
        {
            if (IgnoreAll)
                return;
            _selectedTheme = theme;
            _model.SetTheme(theme?.Uri);
            UpdatePreview();
        }

        private void SetStyles(StyleSheetDescriptor styles)
        {
            if (IgnoreAll)
                return;
            _selectedStyle = styles;
            _model.SetStyles(styles);
            // Without a selected theme no preview is rendered, so choosing a sheet alone leaves
            // the image unchanged.
            if (SelectedTheme != null)
            {
                UpdatePreview();
            }
        }
    }
}
