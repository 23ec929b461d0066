/*
 * An XmlException that can carry the text of an SGML parse context, captured at construction;
 * EntityContext returns that text, or null when no context was given.
 */
using System.Xml;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
    internal class XmlEntityException : XmlException
    {
        private string _context;
        public XmlEntityException() { }
        public XmlEntityException(string message) : base(message) { }
        /// <summary>
        /// The context text is read once, through Context(), when the exception is built; a null
        /// context leaves EntityContext null.
        /// </summary>
        public XmlEntityException(string message, GrapeCity.ActiveReports.Rendering.RenderingTree.Components.FormattedText.SgmlReader.ParseContext context) : base(message) { if (context != null) this._context = context.Context(); }
        public XmlEntityException(string message, System.Exception inner) : base(message, inner) { }
        public string EntityContext => _context;
    }
}
