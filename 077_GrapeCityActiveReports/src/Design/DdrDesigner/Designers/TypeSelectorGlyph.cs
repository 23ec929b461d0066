/*
 * Draws the type selector on a report component in the designer and reports which type lies under
 * the mouse. The glyph owns a TypeSelectorInfo built from the given types and lays it out again
 * whenever its Bounds differ from the ones last laid out. It then paints the background, borders,
 * title and each type's image and caption. Hit-testing reuses the areas from that last layout, so
 * it matches what was painted.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.DdrDesigner.Behavior;
using GrapeCity.ActiveReports.Design.Win.Internal;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers
{
    internal sealed class TypeSelectorGlyph : ControlBodyGlyph
    {
        private readonly ReportComponentDesigner _designer;
        private readonly TypeSelectorInfo _typeSelectorInfo;
        /// <summary>
        /// Bounds used for the last layout. It starts empty, so the first paint with non-empty
        /// bounds triggers a layout.
        /// </summary>
        private RectangleF _lastBoundsLayout;
        private readonly Behavior.Behavior _behavior;

        public override Behavior.Behavior Behavior
        {
            get { return _behavior; }
        }

        internal override bool CanBeTransparent
        {
            get { return false; }
        }

        public TypeSelectorGlyph(ReportComponentDesigner cd, Behavior.Behavior b, List<TypeInfo> types)
            : base(cd.BehaviorService, cd)
        {
            _designer = cd;
            _typeSelectorInfo = new TypeSelectorInfo(cd, types);
            _behavior = b;
        }

        private void Update()
        {
            _typeSelectorInfo.Layout(Bounds);
            _lastBoundsLayout = Bounds;
        }

        public override void Paint(PaintEventArgs pe)
        {
            base.Paint(pe);

            if (PaintSelectionOnly(pe))
                return;

            // Layout creates a Graphics and measures text, so it runs only when the bounds have
            // changed, not on every paint.
            if (_lastBoundsLayout != Bounds)
                Update();

            pe.Graphics.FillRectangle(TypeSelectorInfo.BackgroundColorBrush, Bounds);
            DesignerHelpers.RenderBorders(pe.Graphics, _designer);

            // When no grid shape fits the bounds, only the background and borders are drawn.
            if (!_typeSelectorInfo.HasTypesToRender)
                return;

            using (var format = new StringFormat(StringFormat.GenericDefault))
            {
                format.Alignment = StringAlignment.Center;

                pe.Graphics.DrawString(
                    _typeSelectorInfo.Text,
                    TypeSelectorInfo.TitleFont,
                    TypeSelectorInfo.ForeColorBrush,
                    _typeSelectorInfo.TextArea,
                    format);

                foreach (TypeInfo typeInfo in _typeSelectorInfo.TypeInfos)
                {
                    pe.Graphics.DrawImage(typeInfo.Image, typeInfo.ImageArea);
                    pe.Graphics.DrawString(
                        typeInfo.Text,
                        TypeSelectorInfo.ChartTypeFont,
                        TypeSelectorInfo.ForeColorBrush,
                        typeInfo.TextArea, format);
                }
            }
        }

        internal TypeInfo GetTypeAtPoint(Point p)
        {
            // Points outside the glyph return null without asking the selector.
            if (Bounds.Contains(p))
            {
                TypeInfo typeInfo = _typeSelectorInfo.HitTest(p);
                if (typeInfo != null)
                    return typeInfo;
            }
            return null;
        }

        public override Cursor GetHitTest(Point p)
        {
            return GetTypeAtPoint(p) == null ? base.GetHitTest(p) : Cursors.Hand;
        }
    }
}
