/*
 * View model for choosing a theme and a style sheet for a report item while showing a rendered
 * preview. Selections go through the private SetTheme and SetStyles into the ReportColorsModel,
 * after which UpdatePreview renders the model's StyleTree through an IPreviewRenderer and
 * publishes the bitmap through PreviewImage and PreviewImageUpdated. While IgnoreAll is set the
 * model is cleared and selection changes are ignored. The constructor applies the default theme
 * and style sheet before marking itself initialized, so nothing is rendered until then.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using GrapeCity.ActiveReports.Design.DataBindingWizard.Services;
using GrapeCity.ActiveReports.Design.DataBindingWizard.Services.ReportColors;
using GrapeCity.Viewer.Common.Model;

namespace GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels
{
	internal class ReportColorsViewModel : ActiveModel
	{
		public event Action<Bitmap> PreviewImageUpdated;

		private const string DefaultTheme = "Active";
		private const string DefaultChartStyleSheet = "Accent Colors";
		private const string DefaultTableStyleSheet = "Light Style 1 Accent 1";

		private ThemeDescriptor _selectedTheme;
		private StyleSheetDescriptor _selectedStyle;
		private IPreviewRenderer _previewRenderer;
		private Bitmap _previewImage;
		private readonly ReportColorsModel _model;
		private bool _initialized;
		private bool _ignoreAll;

		public bool IgnoreAll
		{
			get => _ignoreAll;
			set
			{
				// The model is reset or restored whether or not the value changed, and the preview
				// is redrawn each time; restoring uses the stored selections, which SetTheme and
				// SetStyles leave alone while IgnoreAll is on.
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
			get => _previewImage;
			set
			{
				// Reference comparison: assigning the same bitmap instance raises neither the
				// event nor the notification.
				if (_previewImage == value)
					return;

				_previewImage = value;
				PreviewImageUpdated?.Invoke(_previewImage);
				RaisePropertyChanged(nameof(PreviewImage));
			}
		}

		public ThemeDescriptor SelectedTheme
		{
			get => _selectedTheme;
			set
			{
				if (_selectedTheme == value)
					return;
				// While IgnoreAll is true SetTheme leaves the selection unchanged, but the
				// notification below still fires.
				SetTheme(value);
				RaisePropertyChanged(nameof(SelectedTheme));
			}
		}

		public StyleSheetDescriptor SelectedStyle
		{
			get => _selectedStyle;
			set
			{
				if (_selectedStyle == value)
					return;
				SetStyles(value);
				RaisePropertyChanged(nameof(SelectedStyle));
			}

		}

		public IList<ThemeDescriptor> Themes { get; }
		public IList<StyleSheetDescriptor> Styles { get; }

		public ReportColorsViewModel(IReportColorsProvider reportColorsProvider, ReportItemType targetType, IPreviewRendererFactory factory = null)
		{
			Themes = new List<ThemeDescriptor>(reportColorsProvider.Themes);

			_model = new ReportColorsModel(reportColorsProvider, targetType);

			// Read once, so the list holds only the sheets that had styles for targetType at
			// construction.
			Styles = _model.Styles;

			// The renderer is created before any theme or style is applied, seeded with the tree
			// root's value evaluated from the default style.
			InitializePreviewRenderer(targetType, factory);

			// Matched ignoring case; with no match the theme stays null and the styled preview is
			// not used.
			var defaultTheme = Themes.FirstOrDefault(t => t.Name.Equals(DefaultTheme, StringComparison.InvariantCultureIgnoreCase));
			if (defaultTheme != null)
				SetTheme(defaultTheme);

			// Charts default to DefaultChartStyleSheet; every other item type uses
			// DefaultTableStyleSheet.
			var defaultStyleSheetName = targetType == ReportItemType.Chart ? DefaultChartStyleSheet : DefaultTableStyleSheet;
			var defaultStyleSheet = Styles.FirstOrDefault(s => s.Name.Equals(defaultStyleSheetName, StringComparison.InvariantCultureIgnoreCase));
			if (defaultStyleSheet != null)
				SetStyles(defaultStyleSheet);

			// The UpdatePreview calls made by SetTheme and SetStyles above returned early because
			// this flag was still false.
			_initialized = true;

			// Only a TablePreviewRenderer gets an initial render here; other renderers wait for a
			// later UpdatePreview, for example through ConfigureRenderer with updatePreview set.
			if (_previewRenderer is TablePreviewRenderer)
			{
				UpdatePreview();
			}
		}

		private void InitializePreviewRenderer(ReportItemType targetType, IPreviewRendererFactory factory = null)
		{
			if (factory == null)
			{
				var rendererFactory = new PreviewRendererFactory();
				_previewRenderer = rendererFactory.GetRenderer(targetType, _model.StyleTree.Root.GetEvaluatedValue());
			}
			else
			{
				_previewRenderer = factory.GetRenderer(targetType, _model.StyleTree.Root.GetEvaluatedValue());
			}
		}

		/// <summary>
		/// Options are passed only when the renderer accepts options of type T; otherwise they are
		/// silently dropped. The preview is redrawn only when asked (callers that render the bitmap
		/// themselves leave it).
		/// </summary>
		public void ConfigureRenderer<T>(T options, bool updatePreview = false)
		{
			if (_previewRenderer is IConfigurablePreviewRenderer<T> renderer)
				renderer.Setup(options);

			if (updatePreview)
				UpdatePreview();
		}

		public IStyleNode GetStyleRootNode()
		{
			return _model.GetStyleRootNode();
		}

		public void UpdatePreview()
		{
			if (!_initialized)
				return;
			// Going through the property raises PreviewImageUpdated only when a different bitmap
			// instance is returned.
			PreviewImage = RenderPreviewBitmap();
		}

		public Bitmap RenderPreviewBitmap()
		{
			if (!_initialized)
				return null;

			// The styled tree is rendered only when both a theme and a style are selected and
			// IgnoreAll is off; otherwise the renderer gets null.
			if (SelectedTheme != null && SelectedStyle != null && !IgnoreAll)
				return _previewRenderer.Render(_model.StyleTree);
			
			return _previewRenderer.Render(null);
		}

		private void SetTheme(ThemeDescriptor theme)
		{
			if (IgnoreAll)
				return;

			_selectedTheme = theme;
			_model.SetTheme(theme?.Uri);
			UpdatePreview();
		}

		private void SetStyles(StyleSheetDescriptor style)
		{
			if (IgnoreAll)
				return;

			_selectedStyle = style;
			_model.SetStyles(style);

			// Without a selected theme the style is stored in the model but the preview is not
			// redrawn.
			if (SelectedTheme != null)
			{
				UpdatePreview();
			}
		}
	}
}
