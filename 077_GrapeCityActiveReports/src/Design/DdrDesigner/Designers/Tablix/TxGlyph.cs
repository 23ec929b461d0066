using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.DdrDesigner.Behavior;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Tablix.Designers;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.Viewer.Common;
using Point = System.Drawing.Point;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Tablix
{
    /// <summary>
    /// Представляет графический объект таблицы, (для размещения в системе поведения ActiveReports).
    /// </summary>
    internal class TxGlyph : ControlBodyGlyph
    {
        /// <summary>
        /// Проинициализовать новый экземпляр класса <see cref="TxGlyph"/>.
        /// </summary>
        /// <param name="viewModel">Модель, которая определяет состояние графического объекта.</param>
        public TxGlyph(TxViewModel viewModel) : base(viewModel.Designer.BehaviorService, viewModel.Designer)
        {
            ViewModel = viewModel;
            _behavior = ViewModel.Behavior;
        }

        private readonly TxBehavior _behavior;

        /// <summary>
        /// Определить модель, которая содержит состояние графического объекта.
        /// </summary>
        public TxViewModel ViewModel { get; private set; }

        /// <inheritdoc />
        public override Behavior.Behavior Behavior => _behavior;

        /// <inheritdoc />
        public override Guid UIContext => ViewModel.Designer.GetUIContext();

        /// <inheritdoc />
        /// <remarks>
        /// Размер границ объекта фиксирован и определяется его заголовками и подавным размещением ячеек с данными.
        /// Размер границ не наследуется от базового класса, высчитывается автоматически и не может быть изменен
        /// из системы поведения (например, перетаскиванием в дизайнере).
        /// </remarks>
        public override Rectangle Bounds
        {
            // When the view model supplies a fixed-size glyph, the bounds come from it, so moves
            // or resizes made through the behavior system do not change the reported size.
            get => ViewModel == null || ViewModel.FixedSizeGlyph == null ? base.Bounds : ViewModel.FixedSizeGlyph.GetFixedSizeBounds();
        }

        /// <inheritdoc />
        public override Rectangle ClipBounds
        {
            get
            {
                var bounds = ControlBounds;
                // Widening by one pixel keeps the right and bottom border lines inside the clip
                // area, since a rectangle's right and bottom edges fall just outside it.
                bounds.Width += 1;
                bounds.Height += 1;
                return bounds;
            }
        }

        protected internal override Rectangle ControlBounds
        {
            // The location comes from the base bounds but the size from the designer, so a 200x80
            // designer at (10,10) yields (10,10,200,80) however the glyph bounds were computed.
            get => ViewModel == null ? base.Bounds : new Rectangle(base.Bounds.Location, ViewModel.Designer.Size);
        }

        internal override IEnumerable<Glyph> GetAllSnapGlyphs()
        {
            // With no cells there is nothing to collect from children, so only the table's own
            // snap glyphs are returned.
            if (ViewModel.Cells == null || ViewModel.Cells.Count == 0)
                return base.GetAllSnapGlyphs();
            var snaps = new List<Glyph>();
            foreach (var cell in ViewModel.Cells)
            {
                snaps.AddRange(cell.ReportItemDesigner.ControlGlyph.GetAllSnapGlyphs());
            }
            // Cell snap glyphs are added before the table's own, so they come first in the list.
            snaps.AddRange(base.GetAllSnapGlyphs());
            return snaps;
        }

        /// <summary>
        /// Обновить состояние графического объекта, в соответствии с моделью.
        /// </summary>
        /// <param name="updateCells">Определяет, нужно ли перерасчитывать размер ячеек.</param>
        public void Update(bool updateCells = true)
        {
            if (updateCells)
            {
                // Clearing first means the list is rebuilt from the current cells on every update,
                // and a cell whose designer is null is simply left out.
                ViewModel.Designer.Controls.Clear();
                foreach (var cell in ViewModel.Cells) //заполняем список дочерних элеметов (все ячейки с данными)
                {
                    if (cell == null)
                        continue;
                    var reportItemDesigner = cell.ReportItemDesigner;
                    if (reportItemDesigner != null)
                        ViewModel.Designer.Controls.Add(reportItemDesigner);
                }
            }
            // This pass runs even when updateCells is false, so positions and z-order are
            // refreshed without rebuilding the child list.
            foreach (var cell in ViewModel.Cells) //обновляем размер и расположение каждой из ячеек с данными
            {
                var cellControl = cell.ReportItemDesigner;
                if (cellControl == null || cellControl.ControlGlyph == null)
                    continue;
                var bounds = ViewModel.GetCellBounds(cell);
                // Bounds are assigned only when they differ, so an unchanged cell does not get a
                // needless set.
                if (cellControl.Bounds != bounds)
                    cellControl.Bounds = bounds;
                // Each cell glyph goes behind the table glyph, and a composite cell's container
                // glyphs go behind that cell's glyph.
                BehaviorService.SendGlyphToBack(cellControl.ControlGlyph, this);
                var compositeSubDesigner = cellControl as CompositeReportItemDesignerBase;
                if (compositeSubDesigner != null)
                    foreach (var containerGlyph in compositeSubDesigner.ContainerGlyphs)
                    {
                        BehaviorService.SendGlyphToBack(containerGlyph, cellControl.ControlGlyph);
                    }
                // Nested report item designers at every depth are brought in front of their
                // parent's glyph, undoing the send-to-back for their own content.
                foreach (var subDesigner in EnumerableExtensions.GetRecursive(cellControl.Controls.OfType<ReportItemDesigner>(),
                    designer => designer.Controls.OfType<ReportItemDesigner>()))
                {
                    BehaviorService.BringGlyphToFront(subDesigner.ControlGlyph, subDesigner.Parent.ControlGlyph);
                }
            }
        }

        ///  <inheritdoc />
        /// <remarks>Курсоры вычисляются только для внешних границ таблицы, для внутренних ячеек задаются только базовые курсоры.</remarks>
        public override Cursor GetHitTest(Point p)
        {
            var ownerGlyph = (Behavior as TxBehavior).GetControlGlyphFromPoint(p);
            // Over a composite designer the cursor is returned as null and left to that designer.
            if (ownerGlyph?.ComponentDesigner is IReportItemCompositeDesigner)
                return null;
            var cell = ViewModel.GetCellFromPoint(p);
            if (cell == null) // Курсор над таблицей, но не над какой либо ячейкой
                return base.GetHitTest(p);
            var cellDesigner = cell.ReportItemDesigner;
            // Only a field-selector cell handles its own cursor; any other cell falls back to the
            // table's base cursor.
            if (cellDesigner is IFieldSelectorDesigner) // Если ячейка - дизайнер ячеек таблицы, то отдаем ей обработку курсора
                return cellDesigner.ControlGlyph.GetHitTest(p);
            return base.GetHitTest(p); // Иначе задаем базовый курсор и выйдем
        }

        internal override Cursor GetHitSelectionTest(Point p)
        {
            // Holding Shift skips the nested-selection check, so the base cursor is always
            // returned.
            if (Control.ModifierKeys != Keys.Shift)
            {
                if (TestSubCellsSelected(p))
                    return null;
            }

            // This uses GetHitTest, not a selection-specific base method.
            return base.GetHitTest(p);
        }

        /// <summary>
        /// Walks down through nested tables under the point: a non-table cell counts only if it is
        /// itself selected; a nested table counts if it is selected or has any selected cells,
        /// otherwise the walk continues inside it.
        /// </summary>
        private bool TestSubCellsSelected(Point p)
        {
            TxViewModel viewModel = ViewModel;
            bool selected = false;

            while (viewModel != null)
            {
                TxCell cell = viewModel.GetCellFromPoint(p);
                if (cell == null)
                    break;

                ReportItemDesigner cellDesigner = cell.ReportItemDesigner;
                if ((cellDesigner is TablixDesigner) == false)
                {
                    if (viewModel.Designer == null || viewModel.Designer.SelectionService == null || cellDesigner.Component == null ||
                        viewModel.Designer.SelectionService.GetComponentSelected(cellDesigner.Component) == false)
                        break;

                    selected = true;
                    break;
                }

                var tablixDesigner = (TablixDesigner)cellDesigner;
                if (tablixDesigner.ViewModel != null && tablixDesigner.SelectionService != null && cellDesigner.Component != null)
                {
                    selected = tablixDesigner.SelectionService.GetComponentSelected(cellDesigner.Component) ||
                               tablixDesigner.ViewModel.SelectedCells != null && tablixDesigner.ViewModel.SelectedCells.Cells.Count > 0;
                }

                if (selected)
                    break;

                // The next pass looks up the point in the nested table's view model; the walk
                // stops when no cell lies under the point.
                viewModel = tablixDesigner.ViewModel;
            }


            return selected;
        }

        /// <inheritdoc />
        internal override object GetObjectAtPoint(Point p)
        {
            var cell = ViewModel.GetCellFromPoint(p);
            if (cell == null)
                return base.GetObjectAtPoint(p);
            // This assumes every cell under the point has a designer.
            return cell.ReportItemDesigner.Component;
        }

        /// <inheritdoc />
        public override void Paint(PaintEventArgs e)
        {
            // A null argument raises ArgumentException rather than ArgumentNullException.
            if (e == null)
                throw new ArgumentException("Invalind PaintEventArgs", nameof(e));
            // The fixed frame is drawn before the base paint, so base drawing lands on top of it.
            if (ViewModel.FixedSizeGlyph != null) //если есть возможность отрисовать фиксированные рамки - делаем это.
                ViewModel.FixedSizeGlyph.RenderFixedSizeFrame(e.Graphics);
            base.Paint(e);
        }
    }
}
