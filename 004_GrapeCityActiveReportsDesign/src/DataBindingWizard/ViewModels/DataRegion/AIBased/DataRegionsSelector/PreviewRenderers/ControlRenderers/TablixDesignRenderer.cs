/*
 * Produces preview bitmaps for a Tablix report item. Setup takes the item from the preview options
 * and snapshots its styles. Render restores that snapshot, applies the style tree's "Tablix" node
 * and delegates to the base renderer. CreateBitmap paints the designer's cells into a new bitmap.
 * Setup must run before Render, which reads the item and snapshot that Setup stores.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using GrapeCity.ActiveReports.Design.DataBindingWizard.Services.ReportColors;
using GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels.DataRegion.AIBased.DataRegionsSelector.PreviewRenderers.Base;
using ds = GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Tablix;
using GrapeCity.ActiveReports.PageReportModel;
using StyleValues = GrapeCity.ActiveReports.Design.Win.Internal.StyleValueSet;

namespace GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels.DataRegion.AIBased.DataRegionsSelector.PreviewRenderers.ControlRenderers
{
    internal class TablixDesignRenderer : BaseDesignRenderer
    {
        private GrapeCity.ActiveReports.PageReportModel.Tablix _reportItem;
        private Dictionary<ReportItem, Style> _savedStyles;

        public TablixDesignRenderer(StyleValues defaultStyle, IRendererCore rendererCore)
            : base(defaultStyle, rendererCore)
        {
        }

        public override void Setup(AIBasedWizardPreviewOptions options)
        {
            base.Setup(options);
            _reportItem = options.Descriptor.ReportItem as GrapeCity.ActiveReports.PageReportModel.Tablix;
            // The snapshot is taken once here, and nothing is saved when the item is not a Tablix.
            _savedStyles = _reportItem != null ? StyleTree.SaveStyles(_reportItem) : null;
        }

        public override Bitmap Render(StyleTree styleTree)
        {
            if (_savedStyles != null)
            {
                // Restoring first makes each render start from the styles as they were at Setup,
                // so styles applied by an earlier call do not carry over.
                StyleTree.RestoreStyles(_savedStyles);
            }
            var styleNode = GetStyleNode(styleTree, "Tablix");
            if (styleNode != null)
            {
                styleNode.ApplyStyle(_reportItem);
            }

            return Render();
        }
        public override ReportItem GetReportItem() => _reportItem;

        public override Bitmap CreateBitmap(System.ComponentModel.Design.IDesigner designer)
        {
            if (!(designer is ds.TablixDesigner tablixDesigner))
            {
                // A blank 100×100 bitmap is returned for any designer that is not a
                // TablixDesigner.
                return new Bitmap(100, 100);
            }
            Bitmap image = new Bitmap(tablixDesigner.Width, tablixDesigner.Height);
            using (Graphics graphics = Graphics.FromImage(image))
            {
                // The direct cast needs every cell's ReportItemDesigner to be a TextBoxDesigner;
                // each cell's background is filled first and its glyph is then painted within the
                // cell's bounds.
                foreach (var cell in tablixDesigner.ViewModel.Cells.Select(x =>
                    (GrapeCity.ActiveReports.Design.DdrDesigner.Designers.TextBoxDesigner)x.ReportItemDesigner))
                {
                    graphics.FillRectangle(cell.BackgroundBrush, cell.Bounds);

                    cell.ControlGlyph.Paint(new System.Windows.Forms.PaintEventArgs(graphics, cell.Bounds));
                }
            }

            return image;
        }
    }
}
