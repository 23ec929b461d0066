/*
 * Shared base for page-settings wizard pages. It owns the preview picture box and a renderer that
 * reads paper size and margins from the view model at every paint, plus helpers for margins and
 * the preview group. Derived pages supply the controls, bindings and tab order. They call
 * SubscribeOnModelChanges so painting goes through the renderer, and UpdatePreview after changes
 * to force a repaint.
 */
#nullable enable
using System;
using System.Drawing;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.Viewer.Common;

namespace GrapeCity.ActiveReports.Design.DataBindingWizard.Views
{
    internal abstract class PageSettingsPageBase : DataWizardPanel
    {
        private readonly PictureBox pictureBox;
        private readonly IPageSettings pageSettingsViewModel;

        protected IPageSettings ViewModel => pageSettingsViewModel;
        /// <summary>
        /// Built in the constructor, before any derived constructor body runs.
        /// </summary>
        protected PageSettingsPreviewRenderer PreviewRenderer;

        protected abstract void BindToModel();
        protected abstract void InitializeComponent();
        protected abstract void SetTabIndexes();

        public PageSettingsPageBase(IPageSettings viewModel, DataWizardUiFactory ui) : base(ui)
        {
            // A null view model fails here rather than later inside the renderer's callbacks.
            pageSettingsViewModel = viewModel ?? throw new ArgumentNullException(nameof(viewModel));
            pictureBox = DataWizardUiFactory.PictureBox();
            PreviewRenderer = CreatePreviewRenderer();
        }

        protected virtual void SubscribeOnModelChanges()
        {
            // Without this handler the picture box never draws the paper; derived constructors
            // call it.
            pictureBox.Paint += PreviewOnPaint;
        }

        private PageSettingsPreviewRenderer CreatePreviewRenderer()
        {
            // The lambdas run again on each draw, so the preview follows later changes without
            // rebuilding the renderer. An invalid width or height is drawn as Length.Empty
            // converted to points.
            return new PageSettingsPreviewRenderer(
                getPaperWidth: () => pageSettingsViewModel.Width.IsValid
                    ? pageSettingsViewModel.Width.ToPoints()
                    : Length.Empty.ToPoints(), // paper dimensions in points
                getPaperHeight: () => pageSettingsViewModel.Height.IsValid
                    ? pageSettingsViewModel.Height.ToPoints()
                    : Length.Empty.ToPoints(),
                getMargins: () => pageSettingsViewModel.MarginValue,
                pictureBox);
        }

        protected void PreviewOnPaint(object sender, PaintEventArgs e)
        {
            if (pictureBox == null)
                return;

            PreviewRenderer.Draw(e.Graphics);
        }

        protected void UpdatePreview()
        {
            // Refresh repaints the control at once, which raises Paint and so runs PreviewOnPaint.
            pictureBox.Refresh();
        }

        protected string CreateLengthRepresents(Length value)
        {
            return value.ToString();
        }

        protected Padding CreateInternalMargin(Control control)
        {
            // Keeps the left, top and right margins and replaces only the bottom with the
            // factory's default margin value.
            return new Padding(control.Margin.Left, control.Margin.Top, control.Margin.Right, DataWizardUiFactory.DefaultMarginValue);
        }

        protected GroupBox CreatePreviewLayout()
        {
            var group = CreatePreviewGroup();
            group.Margin = CreateInternalMargin(group);
            return group;
        }

        private GroupBox CreatePreviewGroup()
        {
            var group = DataWizardUiFactory.Group(DataBindingWizardResources.PreviewGroupTitlePageSettings, pictureBox);
            group.Dock = DockStyle.Fill;
            return group;
        }
    }
}
