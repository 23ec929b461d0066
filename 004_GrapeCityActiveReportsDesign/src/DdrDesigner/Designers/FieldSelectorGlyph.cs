/*
 * Base glyph for report items that draw a field selector icon in their top-right corner. The icon
 * bitmap is built lazily once per glyph and cached, and its size fixes the clickable bounds. The
 * same FieldSelectorBounds drives the hand cursor here and the right-click menu in
 * FieldSelectorBehavior.
 */
using System.Drawing;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.DdrDesigner.Behavior;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools.Drawing;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools.Util;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.Design.Win.Internal;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers
{
    internal abstract class FieldSelectorGlyph : ControlBodyGlyph
    {
        #region Fields (1) 

        private Bitmap _fieldSelectorBitmap;

        #endregion Fields 

        protected FieldSelectorGlyph(BehaviorService behaviorService, ReportItemDesigner component)
            : base(behaviorService, component, null)
        {
        }

        #region Properties (4) 

        public Rectangle FieldSelectorBounds
        {
            get
            {
                // Without a designer the bounds are empty, so no point hits the icon.
                if (ComponentDesigner == null) return new Rectangle();
                // Example: Bounds.Right 200, Bounds.Top 50 and a 17-pixel-wide bitmap give X =
                // 200-18 = 182 and Y = 51, one pixel inside the top-right corner.
                return new Rectangle(Bounds.Right - (FieldSelectorBitmap.Width + 1), Bounds.Top + 1,
                    FieldSelectorBitmap.Width, FieldSelectorBitmap.Height);
            }
        }

        /// <summary>
        /// Created on first access as a transparent copy of the shared resource passed through
        /// DpiScaler with a 17×17 size, then reused.
        /// </summary>
        protected Bitmap FieldSelectorBitmap =>
            _fieldSelectorBitmap ?? (_fieldSelectorBitmap =
                DpiScaler.ScaleToCurrentDpi(ImageTools.MakeTransparentCopy(CommonResources.FieldSelector), new Size(17, 17)));


        #endregion Properties 

        #region Methods (1) 

        public override Cursor GetHitTest(Point p)
        {
            var designer = ComponentDesigner as IFieldSelectorDesigner;

            // The hand cursor appears only while the selector is shown and the point is over the
            // icon; otherwise the base hit test decides.
            if (designer != null && designer.ShowFieldSelector && FieldSelectorBounds.Contains(p))

                return Cursors.Hand;
            return base.GetHitTest(p);
        }

        #endregion Methods 
    }
}
