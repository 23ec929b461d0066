/*
 * Base class for preview renderers that draw a report item through a shared IRendererCore.
 * Subclasses supply the item and the painting of its designer. Render passes both as delegates to
 * the core, together with the current PreviewSize, and the core places the item in its report and
 * scales the result.
 */
using GrapeCity.ActiveReports.Design.DataBindingWizard.Services.ReportColors;
using GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels.DataRegion.AIBased.DataRegionsSelector.PreviewRenderers.Base;
using GrapeCity.ActiveReports.PageReportModel;
using System;
using System.ComponentModel.Design;
using System.Drawing;
using StyleValues = GrapeCity.ActiveReports.Design.Win.Internal.StyleValueSet;

namespace GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels.DataRegion.AIBased.DataRegionsSelector.PreviewRenderers.ControlRenderers
{
    internal abstract class BaseDesignRenderer : ConfigurablePreviewRenderer<AIBasedWizardPreviewOptions>
    {
        private readonly IRendererCore _rendererCore;

        public abstract ReportItem GetReportItem();

        public abstract Bitmap CreateBitmap(IDesigner designer);

        public BaseDesignRenderer(StyleValues styleValues, IRendererCore rendererCore)
            : base(styleValues)
        {
            _rendererCore = rendererCore ?? throw new ArgumentNullException(nameof(rendererCore));
        }

        /// <summary>
        /// Returns null when there is no tree or when the tree has no node for the given type key,
        /// so callers then apply no style.
        /// </summary>
        public IStyleNode? GetStyleNode(StyleTree? styleTree, string type)
        {
            return styleTree == null || !styleTree.TryFindNode(type, out var outputNode)
                ? null
                : outputNode;
        }


        public override void Setup(AIBasedWizardPreviewOptions options)
        {
            // When the options carry no size, PreviewSize keeps its current value.
            if (options.PreviewSize.HasValue)
                PreviewSize = options.PreviewSize.Value;
        }

        public Bitmap Render()
        {
            var renderOption = new RenderOptions(GetReportItem, CreateBitmap, PreviewSize);
            return _rendererCore.Render(renderOption);
        }
    }
}
