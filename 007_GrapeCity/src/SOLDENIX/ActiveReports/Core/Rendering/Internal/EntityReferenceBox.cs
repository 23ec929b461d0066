using System.Xml;
using GrapeCity.ActiveReports.FormattedText.SharpVectors.Dom;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
    /// <summary>
    /// Inline text box for an XML entity reference: it lays out the expanded text and keeps the
    /// entity's name.
    /// </summary>
    internal class EntityReferenceBox : InlineText
    {
        /// <summary>
        /// The text range covers the whole expanded InnerText, from 0 to its length.
        /// </summary>
        public EntityReferenceBox(XmlEntityReference a, ILayoutBox b, RenderContext c)
            : base(new UnboundTextContentRange(a.InnerText, 0, a.InnerText.Length, a), b, c)
        {
            entityName = a.LocalName;
        }

        internal string EntityName
        {
            get
            {
                return entityName;
            }
        }
        private string entityName;
    }
}
