using System.Drawing;

namespace GrapeCity.ActiveReports.Rendering.GraphicalRenderers
{
    /// <summary>
    /// Accessible element base class.
    /// </summary>
    public abstract class AccessibleElement
    {
        /// <summary>
        /// Initializes <see cref="AccessibleElement"/>.
        /// </summary>
        protected AccessibleElement() { }
    }

    /// <summary>
    /// Represents an image within the accessible text document.
    /// </summary>
    public sealed class AccessibleImage : AccessibleElement
    {
        /// <summary>
        /// A description of the image.
        /// </summary>
        public readonly string AccessibleDescription;
        /// <summary>
        /// The size and position of the image.
        /// </summary>
        public readonly RectangleF Size;

        /// <summary>
        /// Size holds both the position and the size of the image, not only its dimensions.
        /// </summary>
        internal AccessibleImage(string accessibleDescription, RectangleF size)
        {
            AccessibleDescription = accessibleDescription;
            Size = size;
        }
    }

    /// <summary>
    /// Represents a list object within the accessible text document.
    /// </summary>
    public sealed class AccessibleList : AccessibleElement
    {
        /// <summary>
        /// The list, item, label, paragraph and container elements carry no data. Their type alone
        /// marks the structure, and the internal constructors keep them from being created outside
        /// this assembly.
        /// </summary>
        internal AccessibleList()
        { }
    }

    /// <summary>
    /// Represents a list item within the accessible text document.
    /// </summary>
    public sealed class AccessibleListItem : AccessibleElement
    {
        internal AccessibleListItem()
        { }
    }

    /// <summary>
    /// Represents a list item label within the accessible text document.
    /// </summary>
    public sealed class AccessibleListItemLabel : AccessibleElement
    {
        internal AccessibleListItemLabel()
        { }
    }

    /// <summary>
    /// Represents a paragraph within the accessible text document.
    /// </summary>
    public sealed class AccessibleParagraph : AccessibleElement
    {
        internal AccessibleParagraph()
        { }
    }

    /// <summary>
    /// Represents a heading in the accessible text document.
    /// </summary>
    public sealed class AccessibleHeading : AccessibleElement
    {
        /// <summary>
        /// The level of the heading.
        /// </summary>
        public readonly int Level;

        /// <summary>
        /// The level is stored as given, with no range check.
        /// </summary>
        internal AccessibleHeading(int level)
        {
            Level = level;
        }
    }

    /// <summary>
    /// Represents an container within the accessible text document.
    /// </summary>
    public sealed class AccessibleContainer : AccessibleElement
    {
        internal AccessibleContainer()
        { }
    }
}
