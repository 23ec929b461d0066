/*
 * Derives field mappings from XML selected by an XPath iterator. Describe folds the iterated nodes
 * into a tree of NodeDescription objects, one per distinct element name at each level, with
 * attributes as "@name" children. Repeated sibling names are merged and counted in
 * MaxOccurenceCount. GetFields and MapDescription then turn that tree into FieldMap objects:
 * repeated nodes become child data sets typed as IDataReader, and leaves, attributes and text
 * become string values. MapExpression classifies a single XPath by evaluating it against a node.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.Linq;
using System.Xml;
using System.Xml.XPath;
using GrapeCity.BI.Data.DataProviders.Xml;

namespace GrapeCity.ActiveReports.Core.DataProviders.Adapters
{
	static class XmlFieldMapper
	{
		public static IEnumerable<FieldMap> GetFields(
			XPathNodeIterator iterator,
			XmlNamespaceManager xmlNamespaceManager)
		{
			// Describe walks a clone, which leaves the caller's iterator at its current position.
			var descriptors = Describe(iterator.Clone()).ToList();

			// A lone node with no element children and no attributes maps to one string field for
			// the context node ".", named by the node's name.
			if (descriptors.Count == 1 && descriptors.First().Children.Count == 0)
			{
				return new[]
				{
					new FieldMap(
						NodeKind.SingleValue,
						XPathExpression.Compile("."), typeof(string), descriptors.First().Path, null)
				};
			}

			// Example: two <item a="1">x</item> nodes give one description with MaxOccurenceCount
			// 2 and child "@a". The result is then a "text()" field plus a single "@a" field, both
			// relative to each item. Expressions are compiled with the namespace manager only when
			// it knows the node's namespace.
			if (descriptors.Count == 1 && descriptors[0].MaxOccurenceCount > 1)
			{
				var descriptor = descriptors[0];
				return (descriptor.HasMixedContent
						   ? new[] { FieldMap.Single("text()", null) }
						   : Enumerable.Empty<FieldMap>())
					.Concat((descriptor.Children.Values)
						.SelectMany(
							c =>
								MapDescription(c,
											   xmlNamespaceManager != null &&
											   xmlNamespaceManager.HasNamespace(c.Namespace)
												   ? (Func<string, XPathExpression>)(expression => XPathExpression.Compile(expression, xmlNamespaceManager))
												   : XPathExpression.Compile)));
			}

			// Otherwise each distinct top-level name is mapped with filterOutNameRoot, so its
			// children's expressions and names are not prefixed with its own path.
			return descriptors
				.SelectMany(
					c =>
						MapDescription(c,
									   xmlNamespaceManager != null && xmlNamespaceManager.HasNamespace(c.Namespace)
										   ? (Func<string, XPathExpression>)(expression => XPathExpression.Compile(expression, xmlNamespaceManager))
										   : XPathExpression.Compile, true));
		}

		private static IEnumerable<FieldMap> MapDescription(
			NodeDescription description,
			Func<string, XPathExpression> getExpr,
			bool filterOutNameRoot = false)
		{
			// A repeated node becomes one ChildDataSet field whose nested fields, plus "text()"
			// when it has text, stay relative to each repeated node; nothing else is yielded for
			// it.
			if (description.MaxOccurenceCount > 1)
			{
				var fields = new List<FieldMap>();
				if (description.HasMixedContent)
				{
					fields.Add(new FieldMap(NodeKind.SingleValue, getExpr("text()"), typeof(string), "text()", null));
				}

				fields.AddRange(description.Children.Values.SelectMany(nd => MapDescription(nd, getExpr)));

				yield return new FieldMap(
					NodeKind.ChildDataSet,
					getExpr(description.Path),
					typeof(IDataReader),
					description.Path,
					fields);
				yield break;
			}

			// A node without element children maps to a string value, but its Children may still
			// hold attributes, which the loop below maps too.
			if (description.HasNoChildNodes)
			{
				yield return new FieldMap(NodeKind.SingleValue, getExpr(description.Path), typeof(string),
												   description.Path, null);
			}

			// Elements holding both text and element children expose their text as "path/text()".
			if (description.HasMixedContent && !description.HasNoChildNodes)
			{
				yield return FieldMap.Single(description.Path + "/text()",
													  getExpr(description.Path + "/text()"));
			}

			// Child fields are rebuilt with this node's path in front, so "order" with child "id"
			// gives "order/id"; children of nested ChildDataSet fields are carried over.
			foreach (var field in description.Children.Values.SelectMany(nd => MapDescription(nd, getExpr)))
			{
				var r = new FieldMap(
					field.MapKind,
					getExpr(filterOutNameRoot
								? field.Expression.Expression
								: description.Path + "/" + field.Expression.Expression),
					field.DataType,
					filterOutNameRoot
						? field.FullFieldName
						: description.Path + "/" + field.FullFieldName,
					null
					);

				foreach (var item in field.Children)
				{
					r.Children.Add(item);
				}

				yield return r;
			}
		}

		/// <summary>
		/// Stands for all same-named nodes under one parent. Path is the element name, or "@" plus
		/// the attribute name; Children is keyed by that same string; MaxOccurenceCount counts the
		/// siblings that share the name.
		/// </summary>
		[DebuggerDisplay("NodeDescription: {Path} ({MaxOccurenceCount})")]
		public class NodeDescription
		{
			public string Path;
			public bool HasNoChildNodes { get; set; }
			public string Namespace { get; set; }
			public bool HasMixedContent { get; set; }
			public int MaxOccurenceCount = 1;
			public readonly Dictionary<string, NodeDescription> Children = new Dictionary<string, NodeDescription>();
		}

		public static IEnumerable<NodeDescription> Describe(XPathNodeIterator iterator)
		{
			// The root is only a holder, and its children, one per distinct name met by the
			// iterator, are returned.
			var rootDescription = new NodeDescription();
			Describe(rootDescription, iterator);
			return rootDescription.Children.Values;
		}

		private static void Describe(NodeDescription parent, XPathNodeIterator iterator)
		{
			while (iterator.MoveNext())
			{
				// The name is read before AddAttributes moves the navigator; EnumerateAttributes
				// moves it back to the element once its loop finishes.
				XPathNavigator navigator = iterator.Current;
				var name = navigator.Name;
				var children = navigator.SelectChildren(XPathNodeType.Element);
				var child = new NodeDescription()
					{
						Path = name,
						Namespace = navigator.NamespaceURI,
						HasNoChildNodes = children.Count == 0,
						HasMixedContent = navigator.SelectChildren(XPathNodeType.Text).Count > 0
					};
				Describe(child, navigator, children);
				NodeDescription childNode;
				// A repeated name keeps the first description: the new one's children are merged
				// into it and its count rises by one, while its flags stay those of the first
				// occurrence.
				if (parent.Children.TryGetValue(name, out childNode))
				{
					MergeFields(child, childNode);
					childNode.MaxOccurenceCount++;
				}
				else
				{
					parent.Children.Add(name, child);
				}
			}
		}

		private static void MergeFields(NodeDescription target, NodeDescription source)
		{
			// Children only in target are moved into source; for shared names the higher
			// MaxOccurenceCount is kept and their children merge recursively.
			foreach (var nodeDescription in target.Children)
			{
				NodeDescription item;
				if (source.Children.TryGetValue(nodeDescription.Key, out item))
				{
					item.MaxOccurenceCount = Math.Max(nodeDescription.Value.MaxOccurenceCount, item.MaxOccurenceCount);
					MergeFields(nodeDescription.Value, item);
				}
				else
				{
					source.Children.Add(nodeDescription.Key, nodeDescription.Value);
				}
			}
		}

		private static void Describe(NodeDescription child, XPathNavigator navigator, XPathNodeIterator children)
		{
			AddAttributes(navigator, child);

			// Attributes are added before this check, so an element with only attributes still
			// gets children but is not recursed into.
			if (!child.HasNoChildNodes)
			{
				Describe(child, children);
			}
		}

		private static void AddAttributes(XPathNavigator navigator, NodeDescription node)
		{
			foreach (var attribute in EnumerateAttributes(navigator))
			{
				// A repeated attribute name is skipped, so the first one is kept.
				if (node.Children.ContainsKey(attribute.Path)) continue;
				node.Children.Add(attribute.Path, attribute);
			}
		}

		private static IEnumerable<NodeDescription> EnumerateAttributes(XPathNavigator parentNavigator)
		{
			if (!parentNavigator.MoveToFirstAttribute())
				yield break;
			do
			{
				var child = new NodeDescription
					{
						Path = "@" + parentNavigator.Name,
						Namespace = parentNavigator.NamespaceURI,
						HasNoChildNodes = true
					};
				yield return child;
			} while (parentNavigator.MoveToNextAttribute());
			// Reached only after the attribute loop ends, so the navigator returns to its element
			// only when the caller enumerates every attribute, as AddAttributes does.
			parentNavigator.MoveToParent();
		}

		/// <summary>
		/// Picks the field kind by evaluating the expression. A scalar result becomes a single
		/// value of its CLR type. An empty node set becomes a single value and logs a warning
		/// unless the text has an '@'. A first node with no children of its own node type is a
		/// single value, and anything else is a child data set.
		/// </summary>
		public static FieldMap MapExpression(
			string stringExpression,
			XPathNavigator currentNode,
			XmlNamespaceManager manager)
		{
			var currentExpression = currentNode.Compile(stringExpression);
			if (manager != null)
			{
				// Set before Evaluate so that prefixes in the expression resolve through the
				// manager.
				currentExpression.SetContext(manager);
			}

			var obj = currentNode.Evaluate(currentExpression);
			var iterator = obj as XPathNodeIterator;
			if (iterator == null)
			{
				return new FieldMap(NodeKind.SingleValue, currentExpression, obj.GetType(),
											 stringExpression, null);
			}

			if (iterator.Count == 0)
			{
				if (stringExpression.IndexOf("@", StringComparison.Ordinal) == -1)
				{
					Trace.TraceWarning("Potential invalid xpath statement being used: '{0}'", currentExpression);
				}
				return new FieldMap(NodeKind.SingleValue, currentExpression, iterator.Current.Value.GetType(),
											 stringExpression, null);
			}

			// Only the first selected node decides the kind.
			iterator.MoveNext();
			if (iterator.Current.SelectChildren(iterator.Current.NodeType).Count == 0)
			{
				return new FieldMap(NodeKind.SingleValue, currentExpression, iterator.Current.Value.GetType(),
											 stringExpression, null);
			}

			return new FieldMap(NodeKind.ChildDataSet, currentExpression, typeof(IDataReader),
										 stringExpression, null);
		}
	}
}
