/*
 * Extension helpers for the design-time tooling. They match and create web.config XML nodes from
 * IXmlNodeDescription objects, turn handler descriptions into "add" node descriptions, show errors
 * through Visual Studio automation, and read project properties with fallbacks. Matches is the
 * counterpart of CreateFromDescription: a node built from a description matches that same
 * description.
 */
using EnvDTE;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.Xml;

namespace GrapeCity.ActiveReports.Web.Design
{
    internal static class Extensions
    {
        public static bool Matches(this XmlNode node, IXmlNodeDescription description)
        {
            if (node == null) throw new ArgumentNullException(nameof(node));
            if (description == null) throw new ArgumentNullException(nameof(description));

            // Element names compare case-insensitively, but attribute values compare with plain
            // Equals, which is case-sensitive. Attributes on the node that the description does
            // not list are ignored.
            return (description.Name.Equals(node.Name, StringComparison.InvariantCultureIgnoreCase)) && AttributesMatch(node.Attributes, description.Attributes);
        }

        public static IXmlNodeDescription AsXmlDescription(this HttpHandlerDescription handler)
        {
            var attributes = new Dictionary<string, string>
            {
                {"name", handler.HandlerName},
                {"type", handler.TypeName},
                {"path", handler.Extension}
            };

            return new XmlNodeDescription("add", attributes);
        }

        public static void ReportError(this _DTE dte, string message)
        {
            bool silent = false;
            try
            {
                // If reading SuppressUI throws, silent stays false and the dialog is still shown.
                silent = ((DTE) dte).SuppressUI;
            }
            catch { }

            if (silent == false)
                System.Windows.Forms.MessageBox.Show(Control.FromHandle((IntPtr)((DTE)dte).MainWindow.HWnd),
                   message, "ActiveReports Web Design", MessageBoxButtons.OK, MessageBoxIcon.Error);
        }

        static bool AttributesMatch(XmlAttributeCollection nodeAttribs, IDictionary<string, string> expectedAttributes)
        {
            // An empty expectation set matches any node, and a missing attribute fails the match
            // at once.
            foreach (var expected in expectedAttributes)
            {
                var actualAttribute = nodeAttribs[expected.Key];
                if (actualAttribute == null) return false;
                if (expected.Value.Equals(actualAttribute.Value) == false) return false;
            }
            return true;
        }

        public static XmlNode CreateFromDescription(this XmlDocument xmlDocument, IXmlNodeDescription description, string nameSpace)
        {
            if (xmlDocument == null) throw new ArgumentNullException(nameof(xmlDocument));
            if (description == null) throw new ArgumentNullException(nameof(description));

            // An empty prefix with the given namespace places the element in the document's
            // namespace, so it does not pick up an xmlns="" reset under a default namespace.
            var result = xmlDocument.CreateElement(string.Empty, description.Name, nameSpace);
            foreach (var attribute in description.Attributes)
            {
                result.Attributes.Append(xmlDocument.CreateAttributeSimple(attribute.Key, attribute.Value));
            }                        
            return result;
        }

        public static XmlAttribute CreateAttributeSimple(this XmlDocument owner, string name, string value)
        {
            var attribute = owner.CreateAttribute(name);
            attribute.Value = value;
            return attribute;
        }

        /// <summary>
        /// Lets a dictionary initializer take key/value pairs (the assembly references of the web.config editor).
        /// </summary>
        public static void Add(this IDictionary<string, string> dictionary, KeyValuePair<string, string> pair)
        {
            dictionary.Add(pair.Key, pair.Value);
        }

        /// <summary>
        /// string.Format with the string as the format, in the invariant culture.
        /// </summary>
        public static string Fmt(this string format, params object[] args)
        {
            return string.Format(System.Globalization.CultureInfo.InvariantCulture, format, args);
        }

        public static string GetPropertyValueSafe(this Properties props, string name)
        {
            try
            {
                // Any failure, such as a missing property or a null value, yields an empty string.
                return props.Item(name).Value.ToString();
            }
            catch { }
            return string.Empty;
        }

        public static string GetLocalNamespace(this Project project)
        {
            string result;
            try
            {
                // If no RootNamespace property exists this returns null. Only an exception, such
                // as a null value, falls back to the project name.
                result = project.Properties.Cast<Property>().FirstOrDefault(prop => prop.Name == "RootNamespace")?.Value.ToString();
            }
            catch (Exception)
            {
                result = project.Name;
            }
            return result;
        }
    }
}
