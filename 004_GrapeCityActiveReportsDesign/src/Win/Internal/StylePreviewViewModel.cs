/*
 * Drives a style preview for a report item: the user picks a theme and a style sheet, the choices
 * go into a ReportStyleModel, and a PreviewRenderer2 draws a bitmap published through PreviewImage
 * and the PreviewImageUpdated event. The constructor selects a default theme and sheet by name,
 * and _initialized blocks rendering until that setup is done. IgnoreAll overrides the selections
 * by clearing theme and styles in the model, while the selected values are kept so turning it off
 * restores them.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels;
using GrapeCity.Viewer.Common.Model;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	using IPreviewRendererFactory = GrapeCity.ActiveReports.Design.DataBindingWizard.Services.ReportColors.IPreviewRendererFactory;
	internal class StylePreviewViewModel : ActiveModel
	{
		private const string DefaultTheme = "Active";
		private const string DefaultChartStyleSheet = "Accent Colors";
		private const string DefaultTableStyleSheet = "Light Style 1 Accent 1";
		private ThemeDescriptor _selectedTheme;
		private StyleSheetDescriptor _selectedStyle;
		private PreviewRenderer2 _previewRenderer;
		private Bitmap _previewImage;
		private readonly ReportStyleModel _model;
		private bool _initialized;
		private bool _ignoreAll;

		public event Action<Bitmap> PreviewImageUpdated;

		public bool IgnoreAll
		{
			get => _ignoreAll;
			set
			{
				// The model is updated directly here because SetTheme and SetStyles return early
				// while IgnoreAll is true.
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
				// Assigning the same bitmap instance does nothing, so listeners are not notified
				// again.
				if (ReferenceEquals(_previewImage, value)) return;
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
				// SetTheme drops the value while IgnoreAll is set, yet the change event below is
				// still raised.
				if (ReferenceEquals(_selectedTheme, value)) return;
				SetTheme(value);
				RaisePropertyChanged(nameof(SelectedTheme));
			}
		}

		public StyleSheetDescriptor SelectedStyle
		{
			get => _selectedStyle;
			set
			{
				if (ReferenceEquals(_selectedStyle, value)) return;
				SetStyles(value);
				RaisePropertyChanged(nameof(SelectedStyle));
			}
		}

		public IList<ThemeDescriptor> Themes { get; }
		public IList<StyleSheetDescriptor> Styles { get; }

		public StylePreviewViewModel(ReportColorsProvider reportColorsProvider, ReportItemType targetType, IPreviewRendererFactory factory = null)
		{
			{
				Themes = new List<ThemeDescriptor>(reportColorsProvider.Themes);
				_model = new ReportStyleModel(reportColorsProvider, targetType);
				Styles = _model.Styles;

				// The renderer is created from the style tree root before any theme or sheet is
				// applied.
				InitializePreviewRenderer(targetType, factory);

				var theme = Themes.FirstOrDefault(t => t.Name.Equals(DefaultTheme, StringComparison.InvariantCultureIgnoreCase));
				if (theme != null)
				{
					// Runs while _initialized is false, so SetTheme and SetStyles only store
					// selections here and do not render.
					SetTheme(theme);
				}
				var defaultStyleSheet = targetType == ReportItemType.Chart ? DefaultChartStyleSheet : DefaultTableStyleSheet;
				var s = Styles.FirstOrDefault(s => s.Name.Equals(defaultStyleSheet, StringComparison.InvariantCultureIgnoreCase));
				if (s != null)
				{
					SetStyles(s);
				}
			}
			_initialized = true;
			// Only a table renderer gets a first render here; other renderers wait for a later
			// UpdatePreview, for example from ConfigureRenderer.
			if (_previewRenderer is TableStylePreview)
			{
				UpdatePreview();
			}
		}

		private void InitializePreviewRenderer(ReportItemType targetType, IPreviewRendererFactory factory = null)
		{
			if (factory == null)
			{
				var innerFactory = new ReportItemRendererFactory2();
				// Without a factory, ReportItemRendererFactory2 chooses the renderer for the item
				// type.
				_previewRenderer = innerFactory.GetRenderer(targetType, _model.StyleTree.Root.GetEvaluatedValue());
				return;
			}
			_previewRenderer = factory.GetRenderer(targetType, _model.StyleTree.Root.GetEvaluatedValue());
		}

		public void ConfigureRenderer<T>(T options, bool updatePreview)
		{
			// Options are applied only when the renderer accepts this options type; otherwise they
			// are dropped, but a preview can still be requested.
			if (_previewRenderer is ConfigurableRenderer<T> r)
			{
				r.Setup(options);
			}

			if (updatePreview)
			{
				UpdatePreview();
			}
		}

		public StyleNode GetStyleRootNode()
		{
			return _model.GetStyleRootNode();
		}

		public void UpdatePreview()
		{
			if (!_initialized)
			{
				// We should not update preview prior to initialization
				return;
			}
			PreviewImage = RenderPreviewBitmap();
		}

		public Bitmap RenderPreviewBitmap()
		{
			if (!_initialized)
			{
				//we should not render prior to initialization
				return null;
			}

			// The styled tree is used only when both a theme and a sheet are selected and
			// IgnoreAll is off; otherwise the renderer gets null.
			if (_selectedTheme != null && _selectedStyle != null && !IgnoreAll)
			{
				return _previewRenderer.Render(_model.StyleTree);
			}

			return _previewRenderer.Render(null);
		}

		private void SetTheme(ThemeDescriptor theme)
		{
			if (IgnoreAll)
			{
				return;
			}

			_selectedTheme = theme;
			_model.SetTheme(theme?.Uri);
			UpdatePreview();
		}

		private void SetStyles(StyleSheetDescriptor style)
		{
			if (IgnoreAll)
			{
				return;
			}

			_selectedStyle = style;
			_model.SetStyles(style);

			// Without a selected theme no preview is rendered here, since RenderPreviewBitmap
			// needs both selections before it uses the styles.
			if (SelectedTheme != null)// we need to update preview
			{
				UpdatePreview();
			}
		}
	}
}
