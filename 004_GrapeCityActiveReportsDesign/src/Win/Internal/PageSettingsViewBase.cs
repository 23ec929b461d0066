/*
 * Base for page-settings panels: holds the view model and a picture box that a PagePreviewRenderer
 * draws. The renderer pulls width, height and margin from the view model through delegates on
 * every paint, so UpdatePreview only has to refresh the picture box. A derived class calls
 * SubscribeOnModelChanges to hook painting and uses CreatePreviewLayout to place the picture box.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.DataBindingWizard;
using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	using PageSettingsViewModel = GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels.PageSettingsViewModel;
	internal abstract partial class PageSettingsViewBase : BindingPanel
	{
		public PageSettingsViewBase(PageSettingsViewModel viewModel, ControlFactory creator)
			: base(creator)
		{
			// A null view model throws ArgumentNullException; the picture box is created before
			// the renderer because the renderer is handed it.
			this.pageSettingsViewModel = viewModel ?? throw new ArgumentNullException(nameof(viewModel));
			this.pictureBox = ControlFactory.PictureBox();
			previewRenderer = CreatePreviewRenderer();
		}

		protected PageSettingsViewModel ViewModel => pageSettingsViewModel;

		protected virtual void SubscribeOnModelChanges()
		{
			pictureBox.Paint += PreviewOnPaint;
		}

		private PagePreviewRenderer CreatePreviewRenderer()
		{
			// An invalid width or height falls back to Length.Empty in points, so the renderer
			// still gets a number.
			return new PagePreviewRenderer(
				() => pageSettingsViewModel.Width.IsValid ? pageSettingsViewModel.Width.ToPoints() : Length.Empty.ToPoints(),
				() => pageSettingsViewModel.Height.IsValid ? pageSettingsViewModel.Height.ToPoints() : Length.Empty.ToPoints(),
				() => pageSettingsViewModel.MarginValue,
				this.pictureBox);
		}

		protected void PreviewOnPaint(object sender, PaintEventArgs e)
		{
			if (pictureBox is null) return;
			previewRenderer.Draw(e.Graphics);
		}

		protected void UpdatePreview()
		{
			pictureBox.Refresh();
		}

		protected string CreateLengthRepresents(Length length) => length.ToString();

		/// <summary>
		/// Left, top and right margins are kept, and the bottom is set to
		/// ControlFactory.DefaultMarginValue.
		/// </summary>
		protected Padding CreateInternalMargin(Control control) =>
			new Padding(control.Margin.Left, control.Margin.Top, control.Margin.Right, ControlFactory.DefaultMarginValue);

		protected GroupBox CreatePreviewLayout()
		{
			var group = CreatePreviewGroup();
			group.Margin = CreateInternalMargin(group);
			return group;
		}

		private GroupBox CreatePreviewGroup()
		{
			var group = ControlFactory.Group(
				DataBindingWizardResources.PreviewGroupTitlePageSettings, pictureBox);

			// Docked to the top, so the group keeps its own height instead of stretching to fill
			// the table cell.
			group.Dock = DockStyle.Top;
			return group;
		}
	}
}
