using System.Collections.Generic;
using System.Drawing;
using GrapeCity.ActiveReports.FormattedText.Layout.Boxes;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
    /// <summary>
    /// This is the top of the layout tree. It has no parent, no children and no offset, and it
    /// supplies the outer size limit that FlowLayout.MaxSize falls back to.
    /// </summary>
    internal class RootContainer : ILayoutBox
    {
        private readonly SizeF _maxSize;
        public RootContainer(SizeF maxSize)
        {
            _maxSize = maxSize;
        }

        #region Implementation of ILayoutBox
        /// <summary>
        /// Gets the <see cref="SizeF"/> of the child(-ren) of this <see cref="RootContainer"/>.
        /// </summary>
        public SizeF ChildSize
        {
            // Children may use the whole maximum size, since the root has no padding or offset of
            // its own.
            get { return MaxSize; }
        }

        /// <summary>
        /// Gets the maximum <see cref="SizeF"/> to which this <see cref="RootContainer"/> can be spread.
        /// </summary>
        public SizeF MaxSize
        {
            get { return _maxSize;  }
        }

        /// <summary>
        /// Gets the parent of this <see cref="RootContainer" />.
        /// </summary>
        public ILayoutBox Parent
        {
            get { return null; }
        }

        /// <summary>
        /// Gets the children of this <see cref="RootContainer"/>.
        /// </summary>
        public IList<LayoutBox2> Children
        {
            get { return null; }
        }

        /// <summary>
        /// Gets the current left-top offset of this <see cref="RootContainer"/>.
        /// </summary>
        public PointF CurrentOffset
        {
            get { return PointF.Empty; }
        }
        #endregion
    }
}
