/*
 * Defines marker types for accessible structure in graphical output: an abstract AccessibleElement
 * base and eight sealed kinds, namely image, list, list item, list item label, paragraph, heading,
 * container and artifact. Their constructors are internal, so only this assembly creates them.
 * Only AccessibleImage, with alt text and a rectangle, and AccessibleHeading, with a level, carry
 * data; the rest are told apart by type alone.
 */
namespace GrapeCity.ActiveReports.Rendering.GraphicalRenderers
{
    public abstract class AccessibleElement
    {
        protected AccessibleElement() 
        { }
    }

    public sealed class AccessibleImage : AccessibleElement
    {
        public readonly string AccessibleDescription;
        /// <summary>
        /// Although named Size, this is a full rectangle, holding position as well as width and
        /// height.
        /// </summary>
        public readonly System.Drawing.RectangleF Size;

        internal AccessibleImage(string altText, System.Drawing.RectangleF size)
        {
            AccessibleDescription = altText;
            Size = size;
        }
    }

    public sealed class AccessibleList : AccessibleElement
    {
        internal AccessibleList()
        { }
    }

    public sealed class AccessibleListItem : AccessibleElement
    {
        internal AccessibleListItem()
        { }
    }

    public sealed class AccessibleListItemLabel : AccessibleElement
    {
        internal AccessibleListItemLabel()
        { }
    }

    public sealed class AccessibleParagraph : AccessibleElement
    {
        internal AccessibleParagraph()
        { }
    }

    public sealed class AccessibleHeading : AccessibleElement
    {
        public readonly int Level;
        internal AccessibleHeading(int level)
        {
            Level = level;
        }
    }

    public sealed class AccessibleContainer : AccessibleElement
    {
        internal AccessibleContainer()
        { }
    }

    public sealed class Artifact : AccessibleElement
    {
        internal Artifact()
        { }
    }
}
