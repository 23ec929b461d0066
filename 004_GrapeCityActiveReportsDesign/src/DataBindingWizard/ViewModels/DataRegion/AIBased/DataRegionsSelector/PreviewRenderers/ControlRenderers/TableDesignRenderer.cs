/*
 * Previews a table report item with a chosen style. Setup keeps the table and snapshots its
 * styles. Each Render(styleTree) restores that snapshot before applying the tree's "Table" node,
 * so styles from an earlier choice do not remain. CreateBitmap paints the table cell by cell, and
 * the base Render sends the item and this painting through the shared renderer core.
 */
using GrapeCity.ActiveReports.Design.DataBindingWizard.Services.ReportColors;
using GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels.DataRegion.AIBased.DataRegionsSelector.PreviewRenderers.Base;
using GrapeCity.ActiveReports.Design.DdrDesigner.Behavior;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Table;
using GrapeCity.ActiveReports.PageReportModel;
using System.Collections.Generic;
using System.ComponentModel.Design;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using StyleValues = GrapeCity.ActiveReports.Design.Win.Internal.StyleValueSet;

namespace GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels.DataRegion.AIBased.DataRegionsSelector.PreviewRenderers.ControlRenderers
{
    using Table = GrapeCity.ActiveReports.PageReportModel.Table;
    internal sealed class TableDesignRenderer : BaseDesignRenderer
    {
        private Table? _reportItem;
        private Dictionary<ReportItem, Style>? _savedStyles;

        public TableDesignRenderer(StyleValues defaultStyle, IRendererCore rendererCore) : base(defaultStyle, rendererCore)
        {
        }

        public override void Setup(AIBasedWizardPreviewOptions options)
        {
            base.Setup(options);
            _reportItem = options.Descriptor.ReportItem as Table;
            _savedStyles = _reportItem != null
                ? StyleTree.SaveStyles(_reportItem)
                : null;
        }

        public override Bitmap Render(StyleTree? styleTree)
        {
            if (_savedStyles != null)
            {
                StyleTree.RestoreStyles(_savedStyles);
            }

            var chartNode = GetStyleNode(styleTree, "Table");

            // With no matching node, the table is rendered in its restored original style.
            chartNode?.ApplyStyle(_reportItem!);

            return Render();
        }

        public override ReportItem GetReportItem()
        {
            return _reportItem;
        }

        public override Bitmap CreateBitmap(IDesigner designer)
        {
            var visualItem = designer as TableDesigner;
            if (visualItem == null)
            {
                // A designer of any other type gives a blank 100x100 bitmap.
                return new Bitmap(100, 100);
            }

            // Sized from the table designer; each cell is drawn at its own bounds on this bitmap.
            var bmp = new Bitmap(visualItem.Width, visualItem.Height);

            using var graphics = Graphics.FromImage(bmp);

            // Each cell's designer is cast to TextBoxDesigner, so a cell holding any other
            // designer type throws InvalidCastException. The background is filled before the glyph
            // paints, so the cell content lands on top of the cell color.
            foreach (var cell in ((Win.Internal.IGridDesigner)visualItem).Cells.Select(x => (TextBoxDesigner)x.Designer))
            {
                graphics.FillRectangle(cell.BackgroundBrush, cell.Bounds);
                cell.ControlGlyph.Paint(new PaintEventArgs(graphics, cell.Bounds));
            }

            return bmp;
        }
    }
}
