namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	using System;
	using System.Collections.Generic;
	using System.Drawing;

    /// <summary>
    /// The explorer node default type.
    /// </summary>
    internal class ExplorerNode : ITreeViewItem
    {
        /// <summary>
        ///   <see>System.Action</see> to be called on Label change.
        /// </summary>
        private readonly Action<ExplorerNode> _labelChangedHandler;

        /// <summary>
        ///   <see>System.Action</see> to be called on Image change.
        /// </summary>
        private readonly Action<ExplorerNode> _imageChangedHandler;

        /// <summary>
        ///   <see>System.Action</see> to be called on Children change.
        /// </summary>
        private readonly Action<ExplorerNode> _childrenChangedHandler;

        /// <summary>
        ///   Image to be displayed on explorer tree.
        /// </summary>
        private Image _image;

        /// <summary>
        ///   If <c>true</c> in progress image will be shown on the explorer tree.
        /// </summary>
        private bool _animate;

        /// <summary>
        ///   If <c>true</c> the item will be shown as valid item.
        /// </summary>
        private bool _isValid;

        /// <summary>
        /// Starts empty rather than null, because Label rejects null.
        /// </summary>
        private string _label = string.Empty;

        /// <summary>
        /// Starts as an empty array so Children is never null.
        /// </summary>
        private IEnumerable<ITreeViewItem> _children = new ITreeViewItem[0];

        /// <summary>
        /// Initializes a new instance of the <see cref="ExplorerNode"/> class.
        /// </summary>
        public ExplorerNode()
            : this(Ignore, Ignore, Ignore, string.Empty, new ExplorerNode[0], null, true)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ExplorerNode"/> class.
        /// </summary>
        /// <param name="labelChangeHandler">The label changed handler.</param>
        /// <param name="imageChangeHandler">The image changed handler.</param>
        /// <param name="childrenImageHandler">The children changed handler.</param>
        /// <param name="label">The label.</param>
        /// <param name="children">The children.</param>
        /// <param name="image">The image.</param>
        /// <param name="isValid">if set to <c>true</c> the item is valid.</param>
        public ExplorerNode(
            Action<ExplorerNode> labelChangeHandler,
            Action<ExplorerNode> imageChangeHandler,
            Action<ExplorerNode> childrenImageHandler,
            string label,
            IEnumerable<ITreeViewItem> children,
            Image image,
            bool isValid)
        {
            if (labelChangeHandler == null)
            {
                throw new ArgumentNullException("labelChangeHandler");
            }
            if (imageChangeHandler == null)
            {
                throw new ArgumentNullException("imageChangeHandler");
            }
            if (childrenImageHandler == null)
            {
                throw new ArgumentNullException("childrenImageHandler");
            }
            if (children == null)
            {
                throw new ArgumentNullException("children");
            }
            if (label == null)
            {
                throw new ArgumentNullException("label");
            }

            _labelChangedHandler = labelChangeHandler;
            _imageChangedHandler = imageChangeHandler;
            _childrenChangedHandler = childrenImageHandler;
            _label = label;
            _image = image;
            _children = children;
            _isValid = isValid;

            // Every child must be an ExplorerNode, or this cast throws. The children sequence is
            // enumerated here and again each time Children changes, so a lazy sequence would
            // produce fresh nodes each time and their parents would not match.
            _children.ForEach(c => ((ExplorerNode)c).Parent = this);
        }

        /// <summary>
        /// Gets a value indicating whether the item is valid.
        /// </summary>
        public bool Valid => _isValid;

        /// <summary>
        /// Gets or sets a value indicating whether this instance is draggable.
        /// </summary>
        public bool Draggable { get; set; }

        /// <summary>
        /// Gets or sets the label.
        /// </summary>
        public string Label
        {
            get { return _label; }
            set
            {
                if (value == null)
                {
                    throw new ArgumentNullException();
                }
                // Setting the same value does not raise the change callback.
                if (value == _label)
                {
                    return;
                }
                _label = value;
                _labelChangedHandler(this);
            }
        }

        /// <summary>
        /// Gets or sets the children.
        /// </summary>
        public IEnumerable<ITreeViewItem> Children
        {
            get { return _children; }
            set
            {
                if (value == null)
                {
                    throw new ArgumentNullException();
                }
                // Only a reference change counts as a change. If the same sequence is assigned
                // again, nothing happens even if its contents have changed.
                if (value == _children)
                {
                    return;
                }

                // The old children are detached before the new ones are attached, so a node that
                // appears in both sequences ends up pointing at this parent.
                _children.ForEach(a => ((ExplorerNode)a).Parent = null);
                _children = value;
                _children.ForEach(a => ((ExplorerNode)a).Parent = this);
                _childrenChangedHandler(this);
            }
        }

        /// <summary>
        /// Gets or sets the parent.
        /// </summary>
        public ITreeViewItem Parent { get; set; }

        /// <summary>
        /// Gets or sets any user specific data.
        /// </summary>
        public object Tag { get; set; }

        /// <summary>
        /// Gets or sets the image.
        /// </summary>
        /// <value>The image.</value>
        public Image Image
        {
            get { return _image; }
            set
            {
                // Images are compared by reference; an equal but separate image still raises the
                // callback.
                if (value == _image)
                {
                    return;
                }
                _image = value;
                _imageChangedHandler(this);
            }
        }

        /// <summary>
        ///   Gets or sets a value indicating whether should show busy indicator.
        /// </summary>
        public bool ShowBusyIndicator
        {
            get
            {
                return _animate;
            }

            set
            {
                // Unlike Label and Image, changing this raises no callback, so the view must poll
                // it or refresh by other means.
                if (value == _animate)
                {
                    return;
                }

                _animate = value;
            }
        }

        /// <summary>
        ///   Gets or sets a value indicating whether [auto expand].
        /// </summary>
        ///
        /// <value>
        ///   <c>true</c> if [auto expand]; otherwise, <c>false</c>.
        /// </value>
        public bool AutoExpand { get; set; }

        /// <summary>
        /// Gets the path.
        /// </summary>
        public string GetPath()
        {
            // Builds the path from the root, e.g. "Report/Body/Table1". Labels are joined as they
            // are, so a "/" inside a label cannot be told apart from a separator.
            if (Parent != null)
            {
                return ((ExplorerNode)Parent).GetPath() + "/" + Label;
            }
            return Label;
        }

        /// <summary>
        /// Returns a <see cref="System.String" /> that represents this instance.
        /// </summary>
        /// <returns>
        /// A <see cref="System.String" /> that represents this instance.
        /// </returns>
        public override string ToString()
        {
            // The hash code tells apart nodes with the same label in debug output.
            var self = Label + "(" + GetHashCode().ToString() + ")";
            if (Parent != null)
            {
                return Parent?.ToString() + "/" + self;
            }
            return self;
        }

        /// <summary>The handler that does nothing.</summary>
        public static Action<ExplorerNode> Ignore = _ => { };
    }
}
