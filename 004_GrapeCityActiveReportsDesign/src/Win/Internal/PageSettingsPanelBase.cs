/*
 * Base for page settings panels that owns the preview picture box and its PagePreviewRenderer. The
 * constructor rejects a null view model, then creates the picture box before the renderer, because
 * the renderer captures it. The renderer's delegates read width, height and margins from the view
 * model at each paint, so derived panels only call UpdatePreview after changing the model.
 * Painting starts only after a derived class calls SubscribeOnModelChanges, and the preview
 * appears wherever it places the group from CreatePreviewLayout.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.Viewer.Common;
using GrapeCity.ActiveReports.Design.DataBindingWizard;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	using IImageReportOptions = GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels.IPageSettings;

	internal abstract class PageSettingsPanelBase : BindableControl
	{
		private PictureBox pictureBox;
		private IImageReportOptions pageSettingsViewModel;

		protected PagePreviewRenderer PreviewRenderer;

		protected abstract void BindToModel();

		protected abstract void InitializeComponent();
		protected abstract void SetTabIndexes();

		public PageSettingsPanelBase(IImageReportOptions viewModel, DesignControlFactory ui) : base(ui)
		{
			pageSettingsViewModel = viewModel ?? throw new ArgumentNullException(nameof(viewModel));
			pictureBox = DesignControlFactory.PictureBox();
			PreviewRenderer = CreatePreviewRenderer();
		}

		protected IImageReportOptions ViewModel => pageSettingsViewModel;

		/// <summary>
		/// Virtual so derived panels can add more subscriptions. An override that skips the base
		/// call leaves the preview unpainted.
		/// </summary>
		protected virtual void SubscribeOnModelChanges()
		{
			pictureBox.Paint += PreviewOnPaint;
		}

		private PagePreviewRenderer CreatePreviewRenderer()
		{
			return new PagePreviewRenderer(
				() =>
				{
					// When Width is not valid, Length.Empty is converted instead, so the renderer
					// never gets a value from the invalid length.
					if (!pageSettingsViewModel.Width.IsValid)
					{
						Length defaultLength = Length.Empty;
						return defaultLength.ToPoints();
					}

					return pageSettingsViewModel.Width.ToPoints();
				},
				() =>
				{
					// Same fallback as for width, applied to Height.
					if (!pageSettingsViewModel.Height.IsValid)
					{
						Length defaultLength = Length.Empty;
						return defaultLength.ToPoints();
					}

					return pageSettingsViewModel.Height.ToPoints();
				},
				() => pageSettingsViewModel.MarginValue, pictureBox);
		}

		/// <summary>
		/// Draws with the paint event's Graphics, so the output goes straight onto the box's
		/// surface on each repaint.
		/// </summary>
		protected void PreviewOnPaint(object sender, PaintEventArgs e)
		{
			if (pictureBox == null)
			{
				return;
			}

			PreviewRenderer.Draw(e.Graphics);
		}

		/// <summary>
		/// Refresh invalidates the box and repaints it at once, which raises Paint and so runs
		/// PreviewOnPaint.
		/// </summary>
		protected void UpdatePreview()
		{
			pictureBox.Refresh();
		}

		protected string CreateLengthRepresents(Length value)
		{
			return value.ToString();
		}

		/// <summary>
		/// Keeps the control's left, top and right margins and replaces only the bottom with the
		/// factory default.
		/// </summary>
		protected Padding CreateInternalMargin(Control control)
		{
			return new Padding(
				control.Margin.Left,
				control.Margin.Top,
				control.Margin.Right,
				DesignControlFactory.DefaultMarginValue);
		}

		protected GroupBox CreatePreviewLayout()
		{
			GroupBox paperPreview = CreatePreviewGroup();
			paperPreview.Margin = CreateInternalMargin(paperPreview);
			return paperPreview;
		}

		/// <summary>
		/// The picture box is placed inside a titled group docked to fill its cell.
		/// </summary>
		private GroupBox CreatePreviewGroup()
		{
			GroupBox previewGroup = DesignControlFactory.Group(
				DataBindingWizardResources.PreviewGroupTitlePageSettings,
				pictureBox);
			previewGroup.Dock = DockStyle.Fill;
			return previewGroup;
		}
	}
}
