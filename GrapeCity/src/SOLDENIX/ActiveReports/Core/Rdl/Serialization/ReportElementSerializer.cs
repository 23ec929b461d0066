/*
 * Reads and writes one report element type T0 as RDL XML and gives subclasses shared helpers for
 * both directions. ReadCore creates a new T0 and passes it to the subclass's ReadProperties2. It
 * then returns either that object or a replacement left on IConvertedItemHolder. WriteCore checks
 * the object's type and passes it to WriteProperties2. Subclasses build their parsing on the
 * child-element loops, which hand each child element to handlers and skip the ones a handler
 * rejects. On the write side, the collection writers and the conditional writers emit an element
 * or attribute only when every predicate passes.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Runtime.Serialization;
using System.Xml;
using System.Xml.Linq;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.Enterprise.Data.Expressions;
using Action = System.Action;

namespace GrapeCity.ActiveReports.Core.Rdl.Serialization
{
	/// <summary>
	/// T0 needs a parameterless constructor because ReadCore creates the instance before any XML is
	/// read into it.
	/// </summary>
	internal abstract class ReportElementSerializer<T0> : ObjectSerializer where T0 : new()
	{
		protected ReportElementSerializer(RdlSerializationContext context, string elementName) : base(context)
		{
			this.elementName = elementName;
		}

		public override string ElementName
		{
			get
			{
				return elementName;
			}
		}

		public virtual string ElementPrefix
		{
			get
			{
				return null;
			}
		}

		public virtual string ElementNamespace
		{
			get
			{
				return NamespaceURI;
			}
		}

		public override Type ObjectType
		{
			get
			{
				return typeof(T0);
			}
		}

		/// <summary>
		/// Predicate factories for the write helpers, which emit a value only when every predicate
		/// in their list returns true.
		/// </summary>
		public class Condition
		{
			public static Predicate<Length> Const(bool val)
			{
				// The returned predicate ignores the length it is given and always answers val.
				return val ? ((Predicate<Length>)((Length len) => true)) : (Length len) => false;
			}

			public static Predicate<Length> NotCellLocated(ReportItem item)
			{
				// ShouldProcessCell is evaluated once, when the predicate is built, so the length
				// is suppressed exactly when that call returned true.
				return Const(!ShouldProcessCell(item));
			}

			/// <summary>
			/// Passes only lengths that are both defined and valid; WriteLengthAttribute always
			/// puts this check first.
			/// </summary>
			public static Predicate<Length> SkipInvalid = (Length len) =>
				!len.IsUndefined && len.IsValid;

			/// <summary>
			/// Rejects a length only when it is zero and its OriginalUnit is the enum's default
			/// member, so a zero written with any other unit is still kept.
			/// </summary>
			public static Predicate<Length> SkipDefault = (Length len) =>
				!len.IsZero || len.OriginalUnit != default(Length.Unit);
		}

		private readonly string elementName;

		protected static void ReadReportItemName(T0 item, RdlXmlReader reader)
		{
			// Casting through object lets an unconstrained T0 be tested against ReportItem; for
			// any other T0 the Name attribute is not read.
			var reportItem = (object)item as ReportItem;
			if (reportItem != null)
			{
				reportItem.Name = reader.GetAttribute("Name");
			}
		}

		internal static int ReadZIndex(RdlXmlReader reader, int minValue, int maxValue)
		{
			// The position is captured before ReadString advances the reader, so a validation
			// error points at the ZIndex element itself.
			int lineNumber = reader.LineNumber;
			int linePosition = reader.LinePosition;
			string text = reader.ReadString();
			return ValueValidator.ValidateInteger(text, "ZIndex", minValue, maxValue, lineNumber, linePosition);
		}

		internal static ExpressionInfo ReadBooleanExpression(RdlXmlReader reader)
		{
			// Arguments are evaluated left to right, so the name and position passed on are read
			// after ReadString has already moved the reader.
			return ValueValidator.ValidateBooleanExpression(reader.ReadString(), reader.LocalName, reader.LineNumber, reader.LinePosition);
		}

		internal static ExpressionInfo ReadExpression(RdlXmlReader reader)
		{
			// No validation happens here; the text goes straight to the expression parser.
			return ExpressionInfo.Parse(reader.ReadString());
		}

		internal static Length ReadLength(RdlXmlReader reader, int minValue, int maxValue)
		{
			return ValueValidator.ValidateLength(reader.ReadString(), reader.LocalName, minValue, maxValue);
		}

		protected sealed override object ReadCore(RdlXmlReader reader)
		{
			if (reader == null)
			{
				throw new ArgumentNullException("reader");
			}
			try
			{
				var item = new T0();
				ReadProperties2(reader, item);
				// A subclass that implements IConvertedItemHolder may set ConvertedItem during
				// ReadProperties2 to return a different object than the one created above.
				var holder = this as IConvertedItemHolder;
				if (holder != null && holder.ConvertedItem != null)
				{
					var convertedItem = holder.ConvertedItem;
					// Clearing the slot keeps the replacement from leaking into the next read made
					// with the same serializer instance.
					holder.ConvertedItem = null;
					return convertedItem;
				}
				return item;
			}
			finally
			{
			}
		}

		protected abstract void ReadProperties2(RdlXmlReader reader, T0 item);

		protected sealed override void WriteCore(object reportObject, XmlWriter writer)
		{
			if (reportObject == null)
			{
				throw new ArgumentNullException("reportObject");
			}
			if (writer == null)
			{
				throw new ArgumentNullException("writer");
			}
			// ObjectType is typeof(T0), so instances of types derived from T0 also pass this
			// check.
			if (!ObjectType.IsInstanceOfType(reportObject))
			{
				throw new ArgumentException("The element is not an instance of proper type.", "reportObject");
			}
			try
			{
				WriteProperties2(writer, (T0) reportObject);
			}
			finally
			{
			}
		}

		protected abstract void WriteProperties2(XmlWriter writer, T0 item);

		/// <summary>
		/// Expects the reader on the parent's start element and walks its children until the
		/// matching end element, compared by local name only.
		/// </summary>
		protected void ReadChildElements(XmlReader reader, XName elementName, Func<bool> readNodeHandler)
		{
			if (reader == null)
			{
				throw new ArgumentNullException("reader");
			}
			if (readNodeHandler == null)
			{
				throw new ArgumentNullException("readNodeHandler");
			}
			// An empty element has no end tag, so looping here would read past it into its
			// siblings.
			if (reader.IsEmptyElement)
			{
				return;
			}
			var skipped = false;
			// After Skip the reader already sits on the next node, so Read must not run again or
			// that node would be lost.
			while (skipped || reader.Read())
			{
				skipped = false;
				if (reader.NodeType == XmlNodeType.EndElement && reader.LocalName == elementName.LocalName)
				{
					break;
				}
				if (reader.NodeType == XmlNodeType.Element)
				{
					if (!readNodeHandler())
					{
						reader.Skip();
						skipped = true;
					}
					// A handler may consume up to and including the parent's end tag, so the check
					// is repeated after the handler returns.
					if (reader.NodeType == XmlNodeType.EndElement && reader.LocalName == elementName.LocalName)
					{
						break;
					}
				}
			}
		}

		internal T ReadItemProperties<T>(RdlXmlReader reader, T item, Func<T, RdlXmlReader, ReportElementSerializer<T0>, bool> readNodeHandler, Action<T, RdlXmlReader> readAttributes = null)
		{
			if (reader == null)
			{
				throw new ArgumentNullException("reader");
			}
			if (readNodeHandler == null)
			{
				throw new ArgumentNullException("readNodeHandler");
			}
			// Attributes are read first, while the reader is still on the start element.
			if (reader.HasAttributes)
			{
				if (readAttributes != null)
				{
					readAttributes(item, reader);
				}
			}
			if (reader.IsEmptyElement)
			{
				return item;
			}
			// The name is captured before the reader moves, because the end-tag check needs it
			// once the reader is inside the children.
			var localName = reader.LocalName;
			var skipped = false;
			while (skipped || reader.Read())
			{
				skipped = false;
				if (reader.NodeType == XmlNodeType.EndElement && reader.LocalName == localName)
				{
					break;
				}
				if (reader.NodeType == XmlNodeType.Element)
				{
					if (!readNodeHandler(item, reader, this))
					{
						reader.Skip();
						skipped = true;
					}
					if (reader.NodeType == XmlNodeType.EndElement && reader.LocalName == localName)
					{
						break;
					}
				}
			}
			return item;
		}

		protected void ReadElementWithHandler(XmlReader reader, XName elementName, Action readNodeHandler)
		{
			ReadChildElements(reader, elementName, () =>
			{
				readNodeHandler();
				return true;
			});
		}

		/// <summary>
		/// Each child is looked up first by its namespace-qualified name and then by its bare local
		/// name, so a handler registered without a namespace matches that element in any namespace.
		/// </summary>
		protected T1 ReadItemWithHandlers<T1>(T1 item, RdlXmlReader reader, XName elementName, Dictionary<XName, Action<T1, RdlXmlReader, ReportElementSerializer<T0>>> readNodeHandlers, Action<T1, RdlXmlReader> readAttributes = null)
		{
			if (reader.AttributeCount > 0 && readAttributes != null)
			{
				readAttributes(item, reader);
			}
			// The wrapper always reports the child as handled, so an element with no handler is
			// not skipped; the loop walks into its content and offers its nested elements to the
			// same table.
			ReadElementWithHandler(reader, elementName, () =>
			{
				var name = XNamespace.Get(reader.NamespaceURI).GetName(reader.LocalName);
				Action<T1, RdlXmlReader, ReportElementSerializer<T0>> handler;
				if (readNodeHandlers.TryGetValue(name, out handler))
				{
					handler(item, reader, this);
				}
				else
				{
					name = (XName)reader.LocalName;
					if (readNodeHandlers.TryGetValue(name, out handler))
					{
						handler(item, reader, this);
					}
				}
			});
			return item;
		}

		protected void ReadElementWithActions(XmlReader reader, XName elementName, Dictionary<XName, Action> readNodeHandlers)
		{
			ReadElementWithHandler(reader, elementName, () =>
			{
				var name = XNamespace.Get(reader.NamespaceURI).GetName(reader.LocalName);
				Action handler;
				if (readNodeHandlers.TryGetValue(name, out handler))
				{
					handler();
				}
				else
				{
					name = (XName)reader.LocalName;
					if (readNodeHandlers.TryGetValue(name, out handler))
					{
						handler();
					}
				}
			});
		}

		/// <summary>
		/// Despite the name, output goes through WriteValue, so the length becomes a child element,
		/// not an XML attribute. For example, passing Condition.SkipDefault writes the length only
		/// if it is valid and is not a default-unit zero.
		/// </summary>
		protected static void WriteLengthAttribute(XmlWriter writer, Length value, string name, params Predicate<Length>[] extraConditions)
		{
			var conditions = new List<Predicate<Length>>(3) {Condition.SkipInvalid};
			if (extraConditions != null)
			{
				conditions.AddRange(extraConditions);
			}
			WriteValue(writer, name, value, conditions.ToArray());
		}

		protected void WriteElement2<T>(XmlWriter writer, string prefix, XName name, T value, Action<T> writeNodeHandler)
		{
			if (writer == null)
			{
				throw new ArgumentNullException("writer");
			}
			if (writeNodeHandler == null)
			{
				throw new ArgumentNullException("writeNodeHanlder");
			}
			// A prefix takes priority; otherwise the namespace is written only when name has one.
			if (!string.IsNullOrEmpty(prefix))
			{
				writer.WriteStartElement(prefix, name.LocalName, name.NamespaceName);
			}
			else if (string.IsNullOrEmpty(name.NamespaceName))
			{
				writer.WriteStartElement(name.LocalName);
			}
			else
			{
				writer.WriteStartElement(name.LocalName, name.NamespaceName);
			}
			writeNodeHandler(value);
			writer.WriteEndElement();
		}

		protected void WriteObjectElement<T>(XmlWriter writer, XName name, T value, Action<XmlWriter, T, ReportElementSerializer<T0>> writeNodeHandler)
		{
			if (writer == null)
			{
				throw new ArgumentNullException("writer");
			}
			if (writeNodeHandler == null)
			{
				throw new ArgumentNullException("writeNodeHanlder");
			}
			if (string.IsNullOrEmpty(name.NamespaceName))
			{
				writer.WriteStartElement(name.LocalName);
			}
			else
			{
				writer.WriteStartElement(name.LocalName, name.NamespaceName);
			}
			writeNodeHandler(writer, value, this);
			writer.WriteEndElement();
		}

		protected void WritePrefixedElement<T>(XmlWriter writer, string localName, T value, Action<XmlWriter, T, ReportElementSerializer<T0>> writeNodeHandler)
		{
			if (writer == null)
			{
				throw new ArgumentNullException("writer");
			}
			if (writeNodeHandler == null)
			{
				throw new ArgumentNullException("writeNodeHanlder");
			}
			// The start tag, with its prefix and namespace, comes from WriteDDStartElement using
			// Manager2; the matching end tag is written here.
			WriterExtensions.WriteDDStartElement(writer, localName, Manager2);
			writeNodeHandler(writer, value, this);
			writer.WriteEndElement();
		}

		internal ICollection<T> ReadItemCollection<T>(RdlXmlReader reader, ICollection<T> collection, XName itemElementName, Func<T> itemConstructor, Func<T, RdlXmlReader, ReportElementSerializer<T0>, bool> readItemPropHandler, Action<T, RdlXmlReader> readAttributes = null, bool ignoreSerializationExceptions = false)
		{
			// itemConstructor is called once per item element, so each element fills a fresh
			// object.
			return ReadCollectionItems(reader, collection, itemElementName, (itemReader, serializer) => serializer.ReadItemProperties(itemReader, itemConstructor(), readItemPropHandler, readAttributes), ignoreSerializationExceptions);
		}

		internal ICollection<T> ReadNewItemCollection<T>(RdlXmlReader reader, ICollection<T> collection, XName itemElementName, Func<T, RdlXmlReader, ReportElementSerializer<T0>, bool> readItemPropHandler, Action<T, RdlXmlReader> readAttributes = null, bool ignoreSerializationExceptions = false) where T : new()
		{
			return ReadCollectionItems(reader, collection, itemElementName, (itemReader, serializer) => serializer.ReadItemProperties(itemReader, new T(), readItemPropHandler, readAttributes), ignoreSerializationExceptions);
		}

		internal ICollection<T> ReadCollectionItems<T>(RdlXmlReader reader, ICollection<T> collection, XName itemElementName, Func<RdlXmlReader, ReportElementSerializer<T0>, T> readElementHandler, bool ignoreSerializationExceptions = false)
		{
			// The collection's end tag is matched by the reader's current local name, so the
			// reader must be on the collection's start element.
			XName e = (XName) reader.LocalName;
			ReadChildElements(reader, e, delegate
			{
				// Children with any other local name are either skipped, when
				// ignoreSerializationExceptions is set, or make the whole read throw.
				if (reader.LocalName != itemElementName.LocalName)
				{
					if (ignoreSerializationExceptions)
					{
						return false;
					}
					throw new SerializationException("Unexpected collection element.");
				}
				collection.Add(readElementHandler(reader, this));
				return true;
			});
			return collection;
		}

		internal void WriteCollection<T>(XmlWriter writer, XName collectionName, XName itemName, ICollection<T> collection, Action<XmlWriter, T> writeElementHandler)
		{
			// A null or empty collection produces no wrapper element at all, so reading that XML
			// back leaves the target collection untouched.
			if (collection == null || collection.Count == 0)
			{
				return;
			}
			if (string.IsNullOrEmpty(collectionName.NamespaceName))
			{
				writer.WriteStartElement(collectionName.LocalName);
			}
			else
			{
				writer.WriteStartElement(collectionName.LocalName, collectionName.NamespaceName);
			}
			foreach (var item in collection)
			{
				if (string.IsNullOrEmpty(itemName.NamespaceName))
				{
					writer.WriteStartElement(itemName.LocalName);
				}
				else
				{
					writer.WriteStartElement(itemName.LocalName, itemName.NamespaceName);
				}
				writeElementHandler(writer, item);
				writer.WriteEndElement();
			}
			writer.WriteEndElement();
		}

		internal void WriteElementCollection<T>(XmlWriter writer, XName collectionName, ICollection<T> collection, Action<T> writeElementHandler)
		{
			if (collection == null || collection.Count == 0)
			{
				return;
			}
			// The wrapper element is written here, but each item handler must write its own
			// element tags.
			WriteElement2(writer, null, collectionName, collection, collectionValue =>
			{
				foreach (var item in collectionValue)
				{
					writeElementHandler(item);
				}
			});
		}

		protected static bool IsNotNull<T>(T value) where T : class
		{
			return value != null;
		}

		protected static bool IsExpressionNotNull(ExpressionInfo value)
		{
			return (object)value != null;
		}

		protected static bool HasText(string value)
		{
			return !string.IsNullOrEmpty(value);
		}

		protected static bool IsNotEmptyLength(Length value)
		{
			return value != Length.Empty;
		}

		protected static bool IsNonZeroLength(Length value)
		{
			// Rejects both the empty length and any zero length, whatever its unit.
			return !(value == Length.Empty || value.IsZero);
		}

		protected static bool IsNotNullOrEmptyExpression(ExpressionInfo value)
		{
			return !value.IsNullOrEmpty();
		}

		protected static Predicate<T> NotDefault<T>(T defaultValue)
		{
			return t => !t.Equals(defaultValue);
		}

		protected static void WriteConditionalAttribute<T>(XmlWriter writer, XName name, T value, params Predicate<T>[] conditions)
		{
			// All returns true for an empty array, so a call with no conditions always writes the
			// attribute.
			if (!conditions.All(t => t(value)))
			{
				return;
			}
			// Conversion uses the invariant culture, so numbers keep '.' as the decimal separator
			// regardless of the thread culture.
			var text = Convert.ToString(value, CultureInfo.InvariantCulture);
			if (string.IsNullOrEmpty(name.NamespaceName))
			{
				writer.WriteAttributeString(name.LocalName, text);
				return;
			}
			writer.WriteAttributeString(name.LocalName, name.NamespaceName, text);
		}

		protected static void WriteValue<T>(XmlWriter writer, XName name, T value, params Predicate<T>[] conditions)
		{
			// Booleans go through XmlConvert, so they are written as lowercase true/false rather
			// than True/False.
			var boolValue = (object)value as bool?;
			if (boolValue != null)
			{
				WriteElementValue(writer, name, value, t => XmlConvert.ToString(boolValue.Value), conditions);
			}
			else if (value is IConvertible)
			{
				// Other IConvertible values, such as numbers and dates, are formatted with the
				// invariant culture. Values that are not IConvertible fall back to their own
				// ToString.
				WriteElementValue(writer, name, value, t => ((IConvertible) t).ToString(CultureInfo.InvariantCulture), conditions);
			}
			else
			{
				WriteElementValue(writer, name, value, t => t.ToString(), conditions);
			}
		}

		private static void WriteElementValue<T>(XmlWriter writer, XName name, T value, Func<T, string> project, params Predicate<T>[] conditions)
		{
			if (writer == null)
			{
				throw new ArgumentNullException("writer");
			}
			if (conditions == null)
			{
				throw new ArgumentNullException("conditions");
			}
			if (project == null)
			{
				throw new ArgumentNullException("project");
			}
			if (conditions.All(t => t(value)))
			{
				if (string.IsNullOrEmpty(name.NamespaceName))
				{
					writer.WriteElementString(name.LocalName, project(value));
					return;
				}
				writer.WriteElementString(name.LocalName, name.NamespaceName, project(value));
			}
		}

		/// <summary>
		/// Reads the element's text and converts it to T with the invariant culture, so "1.5"
		/// becomes 1.5 for double.
		/// </summary>
		internal T ReadValue<T>(XmlReader reader)
		{
			if (reader == null)
			{
				throw new ArgumentNullException("reader");
			}
			var type = typeof(T);
			object val;
			if (type.IsEnum)
			{
				try
				{
					// Enum.Parse accepts member names or numeric strings. An unknown name or empty
					// text raises ArgumentException, and the catch turns that into default(T), the
					// enum's zero value.
					val = Enum.Parse(type, reader.ReadString());
				}
				catch (ArgumentException)
				{
					val = default(T);
				}
			}
			else
			{
				val = reader.ReadString();
			}
			return (T)Convert.ChangeType(val, type, CultureInfo.InvariantCulture);
		}
	}
}
