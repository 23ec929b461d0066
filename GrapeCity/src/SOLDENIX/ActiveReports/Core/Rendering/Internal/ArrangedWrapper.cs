using GrapeCity.ActiveReports.Layout;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
    /// <summary>
    /// Represents a view that was already trimmed with the arrangement values.
    /// Cells are not trimmed in Stripe layout, so they are to be trimmed with the combined arrangement.
    /// This wrapper, though, keeps that arrangement so clients like Renderer know this cell is already trimmed and do not trim it with Item.Arrangement.
    /// </summary>
    internal sealed class ArrangedWrapper : SizedItem, ILayoutWrapper, ILayoutItem
    {
        private ILayoutItem _cell;

        public ILayoutItem Content
        {
            get => _cell;
            private set => _cell = value;
        }
        
        /// <summary>
        /// The size is copied from the cell, so the wrapper takes up exactly the cell's space; cell
        /// must not be null.
        /// </summary>
        public ArrangedWrapper(Arrangement2 a, ILayoutItem cell)
            :base(null, cell.Width, cell.Height, a)
        {
            Content = cell;
        }
    }
}
