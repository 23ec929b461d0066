using System;

namespace GrapeCity.Viewer.Common.Model.Annotations
{
    /// <summary>
    /// Represents a single annotation.
    /// </summary>
    public abstract class AnnotationItem : ActiveModel
    {
        /// <summary>
        /// Caps are fixed at construction and returned as UiEditCaps.
        /// </summary>
        private readonly Caps _caps;
        private readonly object _nativeItem;

        /// <summary>
        /// Enables interactive element selection and manipulation.
        /// </summary>
        [Flags]
        public enum Caps
        {
            None = 0,

            /// <summary>
            /// Indicates element can move
            /// </summary>
            Move = 1,

            /// <summary>
            /// Indicates element can resize.
            /// </summary>
            Resize = 2,

            /// <summary>
            /// Indicates element can resize in both ways.
            /// </summary>
            MoveResize = Move | Resize,

            /// <summary>
            /// Indicates element can rotate
            /// </summary>
            Rotate = 4,

            /// <summary>
            /// Gets the 'properties' or 'delete' command
            /// </summary>
            PropertiesAndDelete = 8
        }

        protected AnnotationItem(Caps caps, object nativeItem)
        {
            _caps = caps;
            _nativeItem = nativeItem;
        }

        /// <summary>
        /// Gets or sets the bounds of this annotation.
        /// </summary>
        public abstract Rect Bounds { get; set; }

        /// <summary>
        /// Gets the underlying primitive object used in annotation engine to store geometry and values.
        /// </summary>
        public object NativeItem { get { return _nativeItem; } }

        /// <summary>
        /// The minimal size.
        /// </summary>
        public static readonly Size MinSize = new Size(0.5, 0.5);

        public virtual Rect PaintBounds { get { return Bounds; } }

        public Caps UiEditCaps
        {
            get { return _caps; }
        }

        /// <summary>
        /// Two items are equal when their native items are equal and they are the same runtime
        /// type. Two items with null native items also count as equal.
        /// </summary>
        protected bool Equals(AnnotationItem other)
        {
            return Equals(_nativeItem, other._nativeItem);
        }

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj))
            {
                return false;
            }
            if (ReferenceEquals(this, obj))
            {
                return true;
            }
            if (obj.GetType() != GetType())
            {
                return false;
            }
            return Equals((AnnotationItem) obj);
        }

        public override int GetHashCode()
        {
            // Matches Equals: a null native item hashes to 0.
            if (_nativeItem == null)
            {
                return 0;
            }
            return _nativeItem.GetHashCode();
        }
    }
}
