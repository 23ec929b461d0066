/*
 * Infers a set of report fields from sample XML. ReadTopLevelNodes walks the nodes of an iterator
 * into a tree of XmlNodeDescription entries keyed by name. It merges repeated siblings, counts how
 * often each name occurs and adds attributes as prefixed leaf children. BuildNodes then turns that
 * tree into XmlFieldInfo values through CreateFields: names seen more than once become child data
 * sets, leaves become string values, and other nodes are flattened by prefixing their name onto
 * their children's XPath. Each expression is compiled with the namespace manager only when it
 * knows the node's namespace, and EvaluateNode separately classifies one caller-supplied
 * expression by what it returns.
 */
using System;
using System.Collections.Generic;
using System.Xml.XPath;
using System.Linq;
using System.Xml;
using GrapeCity.BI.Data.DataProviders.Xml;

namespace GrapeCity.ActiveReports.Core.DataProviders.Internal
{
    internal static class XmlNodeBuilder
    {
        [System.Diagnostics.DebuggerDisplay("NodeDescription: {Path} ({MaxOccurenceCount})")]
        public class XmlNodeDescription
        {
            /// <summary>
            /// Also the key of this entry in its parent's Children; for attribute entries it
            /// carries a resource prefix.
            /// </summary>
            public string NodeName;
            /// <summary>
            /// Starts at 1 and grows when the same name repeats under a parent; above 1 the node is
            /// emitted as a child data set.
            /// </summary>
            public int MaxOccurrenceCount = 1;
            /// <summary>
            /// Keyed by node name and holds both child elements and attribute entries.
            /// </summary>
            public readonly Dictionary<string, XmlNodeDescription> Children =
                new Dictionary<string, XmlNodeDescription>();

            /// <summary>
            /// True when the first occurrence had no child elements; attributes don't count toward
            /// this.
            /// </summary>
            private bool isLeaf;
            public bool IsLeaf
            {
                get { return isLeaf; }
                set { isLeaf = value; }
            }

            /// <summary>
            /// Checked against the namespace manager to choose how this node's expressions are
            /// compiled.
            /// </summary>
            private string namespaceUri;
            public string NamespaceUri
            {
                get { return namespaceUri; }
                set { namespaceUri = value; }
            }

            /// <summary>
            /// True when the first occurrence had at least one direct text node.
            /// </summary>
            private bool hasText;
            public bool HasText
            {
                get { return hasText; }
                set { hasText = value; }
            }
        }

        /// <summary>
        /// The iterator is cloned so building the tree doesn't consume the caller's position. The
        /// sequences returned are lazy: fields and compiled expressions are produced only when
        /// enumerated.
        /// </summary>
        public static IEnumerable<XmlFieldInfo> BuildNodes(XPathNodeIterator nodes, XmlNamespaceManager namespaceManager)
        {
            List<XmlNodeDescription> topNodes = XmlNodeBuilder.ReadTopLevelNodes(nodes.Clone()).ToList();
            // One top node with no children at all is exposed as a single string value named after
            // it.
            if (topNodes.Count == 1 && topNodes.First().Children.Count == 0)
            {
                return new[]
                {
                    new XmlFieldInfo(NodeKind.SingleValue, XPathExpression.Compile(ResourceLookup.LookupString(19177)), typeof(string),
                        topNodes.First().NodeName, null)
                };
            }

            // A single top node that repeats is treated as the row itself: its text, if any, and
            // its children become the fields, instead of one nested data set wrapping them.
            if (topNodes.Count == 1 && topNodes[0].MaxOccurrenceCount > 1)
            {
                XmlNodeDescription root = topNodes[0];
                return System.Linq.Enumerable.Concat(root.HasText ? new[] { XmlFieldInfo.CreateSingleValue(ResourceLookup.LookupString(19183), null) } : Enumerable.Empty<XmlFieldInfo>(), root.Children.Values.SelectMany(child =>
                    XmlNodeBuilder.CreateFields(child, expression =>
                    {
                        if (namespaceManager != null && namespaceManager.HasNamespace(child.NamespaceUri))
                        {
                            return XPathExpression.Compile(expression, namespaceManager);
                        }

                        return XPathExpression.Compile(expression);
                    })));
            }

            // Otherwise each top node yields its fields with topLevel set, so its name is not
            // prefixed onto its children's expressions.
            return topNodes.SelectMany(node =>
                XmlNodeBuilder.CreateFields(node, expression =>
                {
                    if (namespaceManager != null && namespaceManager.HasNamespace(node.NamespaceUri))
                    {
                        return XPathExpression.Compile(expression, namespaceManager);
                    }

                    return XPathExpression.Compile(expression);
                }, true));
        }

        /// <summary>
        /// Returns fields for one node, compiling every expression through compile. A repeated node
        /// gives a single ChildDataSet whose children are built relative to it. Any other node
        /// gives its own value, if it has one, followed by its children's fields rewritten to reach
        /// them through this node.
        /// </summary>
        private static IEnumerable<XmlFieldInfo> CreateFields(XmlNodeDescription node, Func<string, XPathExpression> compile, bool topLevel = false)
        {
            ChildExpressionContext context = new ChildExpressionContext();
            context.compileFunction = compile;
            // Child fields are gathered into a list up front, and the yield break stops a repeated
            // node from also being flattened below.
            if (node.MaxOccurrenceCount > 1)
            {
                List<XmlFieldInfo> childFields = new List<XmlFieldInfo>();
                if (node.HasText)
                {
                    childFields.Add(new XmlFieldInfo(NodeKind.SingleValue, context.compileFunction(ResourceLookup.LookupString(19094)), typeof(string), ResourceLookup.LookupString(19094), null));
                }

                childFields.AddRange(node.Children.Values.SelectMany(context.GetNodes));
                yield return new XmlFieldInfo(NodeKind.ChildDataSet, context.compileFunction(node.NodeName),
                    typeof(System.Data.IDataReader), node.NodeName, childFields);
                yield break;
            }

            // Leaf means no child elements, so a leaf with attributes still reaches the loop below
            // and gets its attribute fields.
            if (node.IsLeaf)
            {
                yield return new XmlFieldInfo(NodeKind.SingleValue, context.compileFunction(node.NodeName), typeof(string), node.NodeName, null);
            }
            else if (node.HasText)
            {
                // An element with both child elements and text gets a separate value for its text,
                // named and addressed by its name plus a resource suffix.
                yield return XmlFieldInfo.CreateSingleValue(node.NodeName + ResourceLookup.LookupString(19103),
                    context.compileFunction(node.NodeName + ResourceLookup.LookupString(19103)));
            }

            // Child fields are built without topLevel and then rebuilt here. Below top level the
            // expression and name get this node's name and a resource separator in front, so "a"
            // with leaf child "b" yields a field whose expression and name are "a" + separator +
            // "b".
            foreach (XmlFieldInfo childField in node.Children.Values.SelectMany(context.GetChildNodes))
            {
                XmlFieldInfo field = new XmlFieldInfo(childField.Kind, context.compileFunction(topLevel ? childField.Expression.Expression : node.NodeName + ResourceLookup.LookupString(19079) + childField.Expression.Expression), childField.FieldType,
                    topLevel ? childField.FieldName : node.NodeName + ResourceLookup.LookupString(19079) + childField.FieldName, null);
                // Nested fields of a child data set are carried over to the rebuilt field.
                foreach (XmlFieldInfo nested in childField.children)
                {
                    field.children.Add(nested);
                }

                yield return field;
            }
        }

        /// <summary>
        /// Attributes are read for every node, and child elements only when there are some.
        /// </summary>
        private static void ReadNode(XmlNodeDescription node, XPathNavigator navigator, XPathNodeIterator childElements)
        {
            AddAttributes(navigator, node);
            if (!node.IsLeaf)
            {
                XmlNodeBuilder.ReadChildNodes(node, childElements);
            }
        }

        /// <summary>
        /// Collects the nodes under a synthetic root so that top-level repeats are merged and
        /// counted the same way as deeper ones.
        /// </summary>
        public static IEnumerable<XmlNodeDescription> ReadTopLevelNodes(XPathNodeIterator nodes)
        {
            XmlNodeDescription root = new XmlNodeDescription();
            XmlNodeBuilder.ReadChildNodes(root, nodes);
            return root.Children.Values;
        }

        private static void ReadChildNodes(XmlNodeDescription parent, XPathNodeIterator nodes)
        {
            while (nodes.MoveNext())
            {
                var current = nodes.Current;
                string name = current.Name;
                // Child elements are selected before the node is built; their count decides
                // IsLeaf, and ReadNode walks this same iterator.
                XPathNodeIterator childElements = current.SelectChildren(XPathNodeType.Element);
                XmlNodeDescription node = new XmlNodeDescription();
                node.NodeName = name;
                node.NamespaceUri = current.NamespaceURI;
                node.IsLeaf = childElements.Count == 0;
                node.HasText = current.SelectChildren(XPathNodeType.Text).Count > 0;
                XmlNodeBuilder.ReadNode(node, current, childElements);
                // A name already seen under this parent is merged into the first entry and its
                // count goes up, keeping the first occurrence's flags. Three <i> siblings under
                // one parent give a count of 3.
                if (parent.Children.TryGetValue(name, out XmlNodeDescription existing))
                {
                    XmlNodeBuilder.MergeNodes(node, existing);
                    existing.MaxOccurrenceCount++;
                }
                else
                {
                    parent.Children.Add(name, node);
                }
            }
        }

        /// <summary>
        /// Folds source's children into target recursively. Where both have a child, the larger
        /// count is kept rather than the sum: 2 &lt;x&gt; in one &lt;i&gt; and 3 in the next give
        /// 3. Children that only source has are moved over by reference.
        /// </summary>
        private static void MergeNodes(XmlNodeDescription source, XmlNodeDescription target)
        {
            foreach (var entry in source.Children)
            {
                if (target.Children.TryGetValue(entry.Key, out XmlNodeDescription existing))
                {
                    existing.MaxOccurrenceCount = System.Math.Max(entry.Value.MaxOccurrenceCount, existing.MaxOccurrenceCount);
                    XmlNodeBuilder.MergeNodes(entry.Value, existing);
                }
                else
                {
                    target.Children.Add(entry.Key, entry.Value);
                }
            }
        }

        /// <summary>
        /// An attribute is skipped when the node already has a child under the same key.
        /// </summary>
        private static void AddAttributes(XPathNavigator navigator, XmlNodeDescription node)
        {
            foreach (XmlNodeDescription attribute in ReadAttributes(navigator))
            {
                if (!node.Children.ContainsKey(attribute.NodeName))
                {
                    node.Children.Add(attribute.NodeName, attribute);
                }
            }
        }

        /// <summary>
        /// Lazily yields one leaf entry per attribute, its name prefixed with a resource string.
        /// The navigator moves onto the attributes and returns to the element only when enumeration
        /// reaches the end, which AddAttributes does; with no attributes it never moves.
        /// </summary>
        private static IEnumerable<XmlNodeDescription> ReadAttributes(XPathNavigator navigator)
        {
            if (!navigator.MoveToFirstAttribute())
            {
                yield break;
            }

            while (true)
            {
                yield return new XmlNodeDescription
                {
                    NodeName = ResourceLookup.LookupString(19393) + navigator.Name,
                    NamespaceUri = navigator.NamespaceURI,
                    IsLeaf = true
                };
                if (!navigator.MoveToNextAttribute())
                {
                    break;
                }
            }

            navigator.MoveToParent();
        }

        public static XmlFieldInfo EvaluateNode(string expression, XPathNavigator navigator, XmlNamespaceManager namespaceManager)
        {
            // Compiled against the navigator, with namespace context only when a manager is given.
            XPathExpression compiled = navigator.Compile(expression);
            if (namespaceManager != null)
            {
                compiled.SetContext(namespaceManager);
            }

            object result = navigator.Evaluate(compiled);
            XPathNodeIterator iterator = result as XPathNodeIterator;
            // A number, string or boolean result is a single value typed by the result's runtime
            // type.
            if (iterator == null)
            {
                return new XmlFieldInfo(NodeKind.SingleValue, compiled, result.GetType(), expression, null);
            }

            // An empty node set is also a single value, its type taken from the string Value of
            // the iterator's current navigator.
            if (iterator.Count == 0)
            {
                return new XmlFieldInfo(NodeKind.SingleValue, compiled, iterator.Current.Value.GetType(), expression, null);
            }

            // Moves to the first matched node; only this node decides the kind of field.
            iterator.MoveNext();
            // A first node with no children of its own node type is a single value; otherwise the
            // expression is treated as a child data set.
            if (iterator.Current.SelectChildren(iterator.Current.NodeType).Count == 0)
            {
                return new XmlFieldInfo(NodeKind.SingleValue, compiled, iterator.Current.Value.GetType(), expression, null);
            }

            return new XmlFieldInfo(NodeKind.ChildDataSet, compiled, typeof(System.Data.IDataReader), expression, null);
        }

        /// <summary>
        /// Holds the compile function so GetNodes and GetChildNodes can be passed as method groups
        /// to SelectMany; both build fields with topLevel false.
        /// </summary>
        private sealed class ChildExpressionContext
        {
            public Func<string, XPathExpression> compileFunction;

            internal IEnumerable<XmlFieldInfo> GetNodes(XmlNodeDescription node)
            {
                return XmlNodeBuilder.CreateFields(node, compileFunction, false);
            }

            internal IEnumerable<XmlFieldInfo> GetChildNodes(XmlNodeDescription node)
            {
                return XmlNodeBuilder.CreateFields(node, compileFunction, false);
            }
        }
    }
}
