/*
 * Lays out an XML entity reference as inline text whose content is the entity's replacement text,
 * keeping the entity's local name alongside it.
 */
using System.Xml;
using GrapeCity.ActiveReports.FormattedText.SharpVectors.Dom;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
    internal class EntityReferenceBox : InlineText
    {
        /// <summary>
        /// The text range spans the whole of entity.InnerText, from offset 0 to its length.
        /// </summary>
        public EntityReferenceBox(XmlEntityReference entity, ILayoutBox container, RenderContext renderContext)
            : base(new UnboundTextContentRange(entity.InnerText, 0, entity.InnerText.Length, entity), container, renderContext)
        {
            entityName = entity.LocalName;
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
