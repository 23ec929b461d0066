using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Behavior
{
    /// <summary>
    /// <see cref="Glyph"/> object that represents the surface of an <see cref="ReportItemContainer"/> object
    /// on a design surface.
    /// </summary>
    public partial class ContainerGlyph : Glyph, IDisposable
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ContainerGlyph"/> class.
        /// </summary>
        /// <param name="behavior">The <see cref="Behavior"/> that is associated with this glyph.</param>
        /// <param name="designer">The designer that is shown in this container glyph.</param>
        /// <param name="adapter">The <see cref="ReportItemContainerAdapter"/> to be represented by this <see cref="ContainerGlyph"/>.</param>
        /// <exception cref="ArgumentNullException"><paramref name="adapter"/> is null -or- <paramref name="designer"/> is null.</exception>
        public ContainerGlyph(Behavior behavior, ReportItemDesigner designer, ReportItemContainerAdapter adapter)
            : base(behavior)
        {
            // Both checks run before any field is set, so a failed construction never leaves a
            // half-built glyph.
            if (adapter == null)
            {
                throw new ArgumentNullException("adapter");
            }
            if (designer == null)
            {
                throw new ArgumentNullException("designer");
            }
            _designer = designer;
            _adapter = adapter;
        }

        internal override bool CanBeTransparent
        {
            get { return true; }
        }

        /// <summary>
        /// Returns the cursor that should be set when the mouse hovers over this Glyph.
        /// </summary>
        /// <param name="point">The point to test.</param>
        /// <returns>The cursor of the behavior, or null if the point is outside this glyph.</returns>
        public override Cursor GetHitTest(Point point)
        {
            if (!Bounds.Contains(point))
            {
                return null;
            }
            return Behavior.Cursor;
        }

        /// <summary>
        /// Draws this <see cref="Glyph"/> using the supplied paint event arguments.
        /// </summary>
        /// <param name="pe">A <see cref="PaintEventArgs"/> that provides the information necessary to draw this <see cref="Glyph"/>.</param>
        public override void Paint(PaintEventArgs pe)
        {
            // When only the selection is to be painted, background and grid are both skipped.
            if (PaintSelectionOnly(pe)) return;

            if (_designer.IsTransparent)
            {
                // The body background image is drawn through this glyph only when the parent is
                // also transparent; otherwise the nearest opaque ancestor's brush stands in.
                if (_designer.BodyDesigner.DesignBackgroundImage != null && _designer.IsTransparentParent)
                {
                    DesignerUtilities.FillBackgroundThroughRectangle(pe.Graphics, _designer.MetricsProvider, _designer.BodyDesigner.DesignBackgroundImage, _designer.BodyDesigner.ControlGlyph.Bounds, Bounds);
                }
                else
                {
                    pe.Graphics.FillRectangle(GetParentBrush(), Bounds);
                }
            }
            else
            {
                pe.Graphics.FillRectangle(BackgroundBrush, Bounds);
            }

            if (_designer.ReportDesigner.DrawGrid)
            {
                // Graphics state is saved so the translation below cannot leak into glyphs painted
                // after this one, even if grid drawing throws.
                var containerGlyphState = pe.Graphics.Save();
                try
                {
                    pe.Graphics.TranslateTransform(Bounds.Left, Bounds.Top);
                    // The grid is sized from the glyph bounds and drawn from the glyph
                    // origin after the translation.
                    DesignerUtilities.DrawGrid(
                        pe.Graphics,
                        new Rectangle(0, 0, Bounds.Width, Bounds.Height),
                        _designer.ReportDesigner,
                        DesignerUtilities.GetBackgroundColor(_designer), _designer.ConversionService, DesignerUtilities.NeedsMajorLines(_designer.Component));
                }
                finally
                {
                    pe.Graphics.Restore(containerGlyphState);
                }
            }
        }

        /// <summary>
        /// Walks up through transparent designers to the first opaque one or a section; a section
        /// ends the walk even if transparent. Falls back to the window brush when no brush is
        /// found.
        /// </summary>
        internal Brush GetParentBrush()
        {
            ReportComponentDesigner reportComponentDesigner = _designer;
            while (reportComponentDesigner != null)
            {
                if (reportComponentDesigner is SectionDesigner)
                {
                    return reportComponentDesigner.BackgroundBrush ?? SystemBrushes.Window;
                }
                if (reportComponentDesigner.IsTransparent)
                {
                    reportComponentDesigner = reportComponentDesigner.Parent;
                    continue;
                }
                return reportComponentDesigner.BackgroundBrush ?? SystemBrushes.Window;
            }
            return SystemBrushes.Window;
        }

        /// <summary>
        /// Gets the designer control that this Glyph is associated with.
        /// </summary>
        public override Control ComponentDesigner
        {
            get { return _designer; }
        }

        /// <summary>
        /// Gets the <see cref="ReportItemContainerAdapter"/> to be represented by this <see cref="ContainerGlyph"/>.
        /// </summary>
        protected internal virtual ReportItemContainerAdapter Container
        {
            get { return _adapter; }
        }

        /// <summary>
        /// Performs application-defined tasks associated with freeing, releasing, or resetting unmanaged resources.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
        }

        /// <summary>
        /// Releases the unmanaged resources used by this <see cref="ContainerGlyph"/> and
        /// optionally releases the managed resources.
        /// </summary>
        /// <param name="disposing">
        /// <c>true</c> to release both managed and unmanaged resources; <c>false</c> to release only unmanaged resources
        /// </param>
        protected virtual void Dispose(bool disposing)
        {
            // Repeat calls are no-ops, so the adapter is disposed only once.
            if (_isDisposed)
            {
                return;
            }
            _adapter.Dispose();
            _isDisposed = true;
        }

        internal override IEnumerable<Glyph> GetAllSnapGlyphs()
        {
            // Without a site or designer host the child glyphs cannot be resolved, so only nothing
            // is returned rather than the base glyphs.
            var site = Component?.Site;
            if (site == null)
            {
                return Enumerable.Empty<Glyph>();
            }
            var host = site.GetService(typeof(IDesignerHost)) as IDesignerHost;
            if (host == null)
            {
                return Enumerable.Empty<Glyph>();
            }
            // Snap glyphs of all contained report items come first, then this glyph's own.
            return DesignerUtilities.GetItemGlyphs(host, _adapter.ReportItems).SelectMany(gg => gg.GetAllSnapGlyphs()).Concat(base.GetAllSnapGlyphs());
        }
    }
}
