/*
 * Base class for an annotation that wraps an object of the underlying annotation system. Editing
 * capabilities are fixed at construction as a set of flags. Two items count as equal when they
 * have the same runtime type and equal wrapped objects, so separate wrappers of one object can be
 * matched.
 */
using System;
using System.ComponentModel;

namespace GrapeCity.Viewer.Common.Model.Annotations
{
    [EditorBrowsable(EditorBrowsableState.Never)]
    public abstract class AnnotationItem : ActiveModel
    {
        [EditorBrowsable(EditorBrowsableState.Never)]
        [Flags]
        public enum Caps
        {
            None = 0,
            Move = 1,
            Resize = 2,
            /// <summary>
            /// MoveResize is Move and Resize combined (1 | 2). Test for it with HasFlag or a mask.
            /// </summary>
            MoveResize = 3,
            Rotate = 4,
            PropertiesAndDelete = 8,
        }

        private readonly Caps _caps;
        private readonly object _nativeItem;

        protected AnnotationItem(Caps caps, object nativeItem)
        {
            this._caps = caps;
            this._nativeItem = nativeItem;
        }


        public object NativeItem => this._nativeItem;
        public abstract Rect Bounds { get; set; }

        /// <summary>
        /// By default this is the same as Bounds. Subclasses can override it to paint over a
        /// different area.
        /// </summary>
        public virtual Rect PaintBounds => this.Bounds;

        public Caps UiEditCaps => this._caps;


        protected bool Equals(AnnotationItem other)
        {
            // Uses object.Equals, so two items whose wrapped object is null also count as equal.
            return object.Equals(this._nativeItem, other._nativeItem);
        }

        public override bool Equals(object obj)
        {
            if (obj is null) return false;
            if (ReferenceEquals(this, obj)) return true;
            if (obj.GetType() != this.GetType()) return false;
            return this.Equals((AnnotationItem) obj);
        }

        public override int GetHashCode()
        {
            // A null wrapped object gives hash 0, which matches the equality rule above.
            if (this._nativeItem is null) return 0;
            return this._nativeItem.GetHashCode();
        }

        public static readonly Size MinSize = new Size(0.5, 0.5);
    }
}
