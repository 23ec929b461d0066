// Stand-in for the SVG element model of GrapeCity.Documents.Svg (the maker's document library is not served): the
// elements, attributes and lengths the report library builds and adds to a document's root svg element. When the
// document is saved they become elements of the Svg package's document (by element name, with their id, attributes,
// text and children) and are written with it. Comments are not written (the Svg package keeps no comment nodes).
using System.Collections.Generic;
using System.Globalization;
using System.Xml;

namespace GrapeCity.Documents.Svg
{
    public enum SvgLengthUnits { Number, CSSPixel }

    public struct SvgLength
    {
        public static readonly SvgLength Zero = new SvgLength(0);
        public SvgLength(float value) { Value = value; Units = SvgLengthUnits.Number; }
        public SvgLength(float value, SvgLengthUnits units) { Value = value; Units = units; }
        public float Value { get; }
        public SvgLengthUnits Units { get; }
        public override string ToString() => Value.ToString("0.###", CultureInfo.InvariantCulture) + (Units == SvgLengthUnits.CSSPixel ? "px" : "");
    }

    public class SvgAttribute
    {
        protected SvgAttribute(string name, string value, string attributeNamespace)
        {
            AttributeName = name; Value = value; Namespace = attributeNamespace;
        }
        public string AttributeName { get; }
        public string Value { get; set; }
        public string Namespace { get; }
    }

    public class SvgCustomAttribute : SvgAttribute
    {
        public SvgCustomAttribute(string name, string value, string attributeNamespace) : base(name, value, attributeNamespace) { }
        public SvgCustomAttribute(string name, string value) : base(name, value, null) { }
    }

    public abstract class SvgElement
    {
        protected SvgElement(string name) { Name = name; }
        internal string Name { get; }
        public string ID { get; set; }
        public List<SvgCustomAttribute> CustomAttributes { get; set; }
        public List<SvgElement> Children { get; } = new List<SvgElement>();

        /// <summary>The attributes this element writes besides its id and custom attributes.</summary>
        internal virtual IEnumerable<KeyValuePair<string, string>> OwnAttributes() { yield break; }

        /// <summary>Adds the element, with its children, to an element of the Svg package.</summary>
        internal static void AddTo(global::Svg.SvgElement parent, SvgElement element)
        {
            if (element is SvgContentElement text)
            {
                parent.Content += text.Content;
                return;
            }
            if (element is SvgCommentElement)
                return;
            var native = new global::Svg.NonSvgElement(element.Name, (element as SvgCustomElement)?.NamespaceUri ?? "http://www.w3.org/2000/svg");
            if (!string.IsNullOrEmpty(element.ID))
                native.CustomAttributes["id"] = element.ID;
            foreach (var a in element.OwnAttributes())
                native.CustomAttributes[a.Key] = a.Value;
            if (element.CustomAttributes != null)
                foreach (var a in element.CustomAttributes)
                    native.CustomAttributes[a.AttributeName] = a.Value;
            foreach (var child in element.Children)
                AddTo(native, child);
            parent.Children.Add(native);
        }
    }

    public class SvgCustomElement : SvgElement
    {
        public SvgCustomElement(string name, string namespaceUri) : base(name) { NamespaceUri = namespaceUri; }
        public string NamespaceUri { get; }
    }

    public class SvgRectElement : SvgElement
    {
        public SvgRectElement() : base("rect") { }
        public SvgLength? X { get; set; }
        public SvgLength? Y { get; set; }
        public SvgLength? Width { get; set; }
        public SvgLength? Height { get; set; }
        public float? FillOpacity { get; set; }
        public float? StrokeOpacity { get; set; }
        public SvgLength? StrokeWidth { get; set; }

        internal override IEnumerable<KeyValuePair<string, string>> OwnAttributes()
        {
            if (X.HasValue) yield return new KeyValuePair<string, string>("x", X.Value.ToString());
            if (Y.HasValue) yield return new KeyValuePair<string, string>("y", Y.Value.ToString());
            if (Width.HasValue) yield return new KeyValuePair<string, string>("width", Width.Value.ToString());
            if (Height.HasValue) yield return new KeyValuePair<string, string>("height", Height.Value.ToString());
            if (FillOpacity.HasValue) yield return new KeyValuePair<string, string>("fill-opacity", FillOpacity.Value.ToString(CultureInfo.InvariantCulture));
            if (StrokeOpacity.HasValue) yield return new KeyValuePair<string, string>("stroke-opacity", StrokeOpacity.Value.ToString(CultureInfo.InvariantCulture));
            if (StrokeWidth.HasValue) yield return new KeyValuePair<string, string>("stroke-width", StrokeWidth.Value.ToString());
        }
    }

    public class SvgTextElement : SvgElement { public SvgTextElement() : base("text") { } }

    public class SvgAnchorElement : SvgElement { public SvgAnchorElement() : base("a") { } }

    public class SvgTitleElement : SvgElement { public SvgTitleElement() : base("title") { } }

    /// <summary>Text content of its parent element.</summary>
    public class SvgContentElement : SvgElement
    {
        public SvgContentElement(XmlNodeType nodeType) : base("#text") { NodeType = nodeType; }
        public XmlNodeType NodeType { get; }
        public string Content { get; set; }
    }

    public class SvgCommentElement : SvgElement
    {
        public SvgCommentElement() : base("#comment") { }
        public string Comment { get; set; }
    }
}
