/*
 * Converts chart objects to XML elements and back, and lays out a graph onto a graphics state.
 * SerializeValue picks a form by the kind of value: self-serializing objects, lists, dictionaries,
 * images, nulls, and anything else through a type converter using the invariant culture.
 * ReadValueCore reverses that choice, guided by the expected Type, and recurses into list and
 * dictionary children, using ResolveType to turn element names into types. Named components share
 * identity through the context's RegisteredComponents map. When the context has a graph, the first
 * copy of a component is written with a "ref" id and later copies become "link" elements that read
 * back as that same object.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Globalization;
using System.Reflection;
using System.Xml;
using Drawing = GrapeCity.ActiveReports.Chart.Drawing;
using System.IO;
using GrapeCity.ActiveReports.Chart.Graphics;

namespace GrapeCity.ActiveReports.Chart.Internal
{
	/// <summary>
	/// Collection of various helper methods.
	/// </summary>
	[System.Diagnostics.CodeAnalysis.SuppressMessage( "Microsoft.Design", "CA1053:StaticHolderTypesShouldNotHaveConstructors" )]
	internal sealed class XmlSerializationHelper
	{
		/// <summary>
		/// ResolveType tries these namespaces in this order, so a short name that exists in two of
		/// them resolves to the earlier namespace.
		/// </summary>
		private static readonly string[] __typePrefixes = new string[] { "GrapeCity.Data.GenericChart", "GrapeCity.ActiveReports.Chart", "System.Collections", "GrapeCity.ActiveReports.Export.Csv" };
		private XmlSerializationHelper() { }


		/// <summary>
		/// Binds a new renderer to the state and sizes the state's bar and clip area to width by
		/// height. The graph then transfers its content into that renderer, and the renderer draws
		/// into the full rectangle.
		/// </summary>
		public static void PrepareLayout(GrapeCity.ActiveReports.Chart.ISharpGraph graph, GraphicsStateBase state, int width, int height)
		{
			var renderer = new ChartRenderer2();
			renderer.Canvas = state;
			state.BarSize = new GrapeCity.ActiveReports.Chart.Graphics.Bar( width, height, 100 );
			state.ClipBounds = new System.Drawing.Rectangle( 0, 0, width, height );
			graph.TransferToCore( renderer );
			renderer.Draw( new System.Drawing.RectangleF( 0f, 0f, width, height ) );
		}


		/// <summary>
		/// The order of the checks matters. IGraphXmlSerializable is tested before IList and
		/// IDictionary, so a serializable collection writes itself. The null case comes after the
		/// type tests, because none of them match null.
		/// </summary>
		public static XmlNode SerializeValue(object value, string name, GrapeCity.ActiveReports.Chart.GraphXmlSerializationContext context)
		{
			XmlNode node = null;
			bool isNamed = value is GrapeCity.ActiveReports.Chart.INamedComponent;
			// A named component already written in this context is emitted only as an element with
			// a link attribute holding its id, so a shared object's content is written once.
			if (isNamed && context.RegisteredComponents != null)
			{
				object key = context.RegisteredComponents[value];
				if (key != null)
				{
					string link = (string)key;
					XmlElement elem = context.Doc.CreateElement(name);
					XmlAttribute linkAttr = context.Doc.CreateAttribute("link");
					linkAttr.Value = link;
					elem.Attributes.Append(linkAttr);
					return elem;
				}
			}

			GrapeCity.ActiveReports.Chart.IGraphXmlSerializable obj = value as GrapeCity.ActiveReports.Chart.IGraphXmlSerializable;
			if (obj != null)
			{
				node = obj.ToXml(name, context);
			}
			else if (value is IList)
			{
				XmlElement list = context.Doc.CreateElement(name);
				foreach (object item in (IList)value)
				{
					// Each item element is named after the runtime type's short name, which lets
					// ReadValueCore recover a subclass through ResolveType.
					XmlNode itemNode = SerializeValue(item, item.GetType().Name, context);
					list.AppendChild(itemNode);
				}
				node = list;
			}
			else if (value is IDictionary)
			{
				IDictionary dic = (IDictionary)value;
				XmlElement dicElement = context.Doc.CreateElement(name);
				foreach (object key in dic.Keys)
				{
					object entryValue = dic[key];
					// Each entry becomes an element named after its value's type, with the key
					// stored through ToString in a key attribute. Keys therefore read back as
					// strings.
					XmlNode valueNode = SerializeValue(entryValue, entryValue.GetType().Name, context);
					dicElement.AppendChild(valueNode);
					XmlAttribute keyAttr = context.Doc.CreateAttribute("key");
					keyAttr.Value = key.ToString();
					valueNode.Attributes.Append(keyAttr);
				}
				node = dicElement;
			}
			else if (value is GrapeCity.ActiveReports.Chart.Drawing.Image)
			{
				var sourceImage = (GrapeCity.ActiveReports.Chart.Drawing.Image)value;
				var ms = new MemoryStream();
				// The image is saved in its own raw format and stored as base64 in a CDATA
				// section; ReadValueCore decodes it with Image.FromStream.
				sourceImage.Save(ms, sourceImage.RawFormat);
				var str = Convert.ToBase64String(ms.ToArray());
				XmlElement imgElem = context.Doc.CreateElement(name);
				imgElem.AppendChild(context.Doc.CreateCDataSection(str));
				node = imgElem;
			}
			else if (value == null)
			{
				XmlElement nullElem = context.Doc.CreateElement(name);
				nullElem.SetAttribute("type", "null");
				node = nullElem;
			}
			else
			{
				// Fonts use a dedicated converter, and other values use their type's
				// TypeDescriptor converter. Because the culture is invariant, a double 1.5 is
				// written as "1.5" under any current culture.
				var to = value is Drawing.Font ? FontConverterProvider.Converter : TypeDescriptor.GetConverter(value.GetType());
				string str = to.ConvertToString(null, CultureInfo.InvariantCulture, value);
				if (str == null)
				{
					throw new NotImplementedException("Serialization of " + value.GetType().FullName);
				}
				XmlElement elem = context.Doc.CreateElement(name);
				XmlText text = context.Doc.CreateTextNode(str);
				elem.AppendChild(text);
				node = elem;
			}

			// The graph's map is checked first so that an object keeps the same id across
			// serializations; a new GUID is made only when the object has none. Registering the id
			// in the context sends later occurrences to the link branch above.
			if (isNamed && context.RegisteredComponents != null && context.SharpGraph != null)
			{
				string link = context.SharpGraph.RegisteredComponents.ContainsKey(value) ? context.SharpGraph.RegisteredComponents[value] : null;
				if (link == null)
				{
					link = Guid.NewGuid().ToString();
					context.SharpGraph.RegisteredComponents.Add(value, link);
				}
				context.RegisteredComponents.Add(value, link);
				XmlAttribute attr = context.Doc.CreateAttribute("ref");
				attr.Value = link;
				node.Attributes.Append(attr);
			}
			return node;
		}


		/// <summary>
		/// Passes nullIfEmpty as true, so an element with no child nodes reads as null for plain
		/// values.
		/// </summary>
		public static void ReadValue(ref object value, XmlNode node, Type type, GrapeCity.ActiveReports.Chart.GraphXmlSerializationContext context)
		{
			ReadValueCore(ref value, node, type, context, true);
		}


		/// <summary>
		/// Uses an existing value as the target when one is given. Lists are cleared and refilled,
		/// and dictionaries are added into. Recursive calls for children pass nullIfEmpty as false.
		/// </summary>
		public static void ReadValueCore(ref object value, XmlNode node, Type type, GrapeCity.ActiveReports.Chart.GraphXmlSerializationContext context, bool nullIfEmpty)
		{
			XmlAttribute link = node.Attributes["link"];
			// A link is resolved by a case-insensitive scan of the registered ids and returns the
			// object already read. A link that matches nothing falls through, and the node is read
			// normally.
			if (link != null && context.RegisteredComponents != null)
			{
				foreach (DictionaryEntry kvp in context.RegisteredComponents)
				{
					if (kvp.Value.ToString().Equals(link.Value, StringComparison.InvariantCultureIgnoreCase))
					{
						object component = kvp.Key;
						if (component == null)
							throw new InvalidOperationException("Reference to unknown component link=\"" + link.Value + "\" from node " + node.Name);
						value = component;
						return;
					}
				}
			}

			bool isNull = false;
			XmlAttribute typeAttribute = node.Attributes["type"];
			if (typeAttribute != null && typeAttribute.Value == "null")
			{
				isNull = true;
			}
			// With no existing instance, serializable types and Hashtable are created through a
			// public parameterless constructor. If the type has none, value stays null and the
			// node is skipped.
			if (value == null && !isNull)
			{
				if (type.GetInterface(typeof(GrapeCity.ActiveReports.Chart.IGraphXmlSerializable).FullName) != null || type == typeof(Hashtable))
				{
					ConstructorInfo ci = type.GetConstructor(new Type[0]);
					if (ci == null)
						return;
					value = ci.Invoke(new object[0]);
				}
			}

			GrapeCity.ActiveReports.Chart.IGraphXmlSerializable gxs = value as GrapeCity.ActiveReports.Chart.IGraphXmlSerializable;
			if (gxs != null)
			{
				gxs.FromXml(node, context);
			}
			else if (value is IList || type.IsArray)
			{
				IList ilist = value as IList;

				MethodInfo add;
				Type elementType;

				// Arrays are collected in a temporary ArrayList and converted at the end. Other
				// lists are refilled through their Add method, whose parameter type gives the
				// element type.
				if (type.IsArray)
				{
					ilist = new ArrayList();
					add = ilist.GetType().GetMethod("Add");
					elementType = type.GetElementType();
				}
				else
				{
					GrapeCity.ActiveReports.Chart.IComponentsList collection = ilist as GrapeCity.ActiveReports.Chart.IComponentsList;
					if (collection != null)
						collection.Clear();
					else
						ilist.Clear();
					add = ilist.GetType().GetMethod("Add");
					elementType = add.GetParameters()[0].ParameterType;
				}
				foreach (XmlNode childNode in node)
				{
					object item = null;
					// A child named after the element type is read as that type. Any other name is
					// resolved to a type that must subclass the element type, for example a child
					// named Derived under an element type named Base.
					if (childNode.Name == elementType.Name)
					{
						ReadValueCore(ref item, childNode, elementType, context, false);
					}
					else
					{
						ReadValueCore(ref item, childNode, ResolveType(childNode.Name), context, false);
						if (!item.GetType().IsSubclassOf(elementType))
							throw new Exception("Invalid element type while deserializing an array. Element: " + childNode.Name);
					}
					add.Invoke(ilist, new object[] { item });
				}

				if (type.IsArray)
				{
					value = ((ArrayList)ilist).ToArray(elementType);
				}
			}
			else if (type == typeof(Drawing.Image))
			{
				// An image element whose first child is not a CDATA section reads as null.
				XmlCDataSection section = node.FirstChild as XmlCDataSection;
				if (section != null)
				{
					var ms = new MemoryStream(Convert.FromBase64String(section.Value));
					value = Drawing.Image.FromStream(ms);
				}
				else
				{
					value = null;
				}
			}
			else if (value is IDictionary)
			{
				IDictionary dic = (IDictionary)value;
				foreach (XmlNode childNode in node.ChildNodes)
				{
					XmlAttribute attr = childNode.Attributes["key"];
					if (attr == null)
					{
						throw new InvalidOperationException("Unable to deserialize an IDictionary entry. Key attribute is required.");
					}
					// Each entry's type comes from its element name, and its key comes from the
					// key attribute as a string.
					Type value_type = ResolveType(childNode.Name);
					object node_value = null;
					ReadValueCore(ref node_value, childNode, value_type, context, false);
					dic.Add(attr.Value, node_value);
				}
			}
			else if (isNull || (nullIfEmpty && node.FirstChild == null))
			{
				value = null;
			}
			else
			{
				string str;
				if (node.FirstChild != null)
				{
					str = node.FirstChild.Value;
				}
				else
				{
					str = type == typeof(string) ? string.Empty : null;
				}
				if (type == typeof(object))
				{
					value = str;
				}
				else if (type == typeof(double) && str == double.NaN.ToString())
				{
					value = double.NaN;
				}
				else if (type == typeof(float) && str == float.NaN.ToString())
				{
					value = float.NaN;
				}
				else if (string.IsNullOrEmpty(str) && type != typeof(string))
				{
					value = null;
				}
				else
				{
					// A type with a (string, context) constructor receives the element's outer XML
					// wrapped in an extra tag named by the type's full name, and parses that
					// itself.
					ConstructorInfo cons = type.GetConstructor(new Type[] { typeof(string), typeof(GrapeCity.ActiveReports.Chart.GraphXmlSerializationContext) });
					if (cons != null)
					{
						value = cons.Invoke(new object[] {
							"<" + type + ">" + node.OuterXml + "</" + type + ">", context });
					}
					else
					{
						try
						{
							var isFontConv = type == typeof( GrapeCity.ActiveReports.Chart.Drawing.Font );
							GrapeCity.ActiveReports.Chart.Drawing.Font font;
							// Fonts are cached in the context by their text, so repeated font
							// strings in one read return the same Font instance and the converter
							// runs once per distinct string.
							if ( isFontConv && context.Fonts.TryGetValue( str, out font ) )
							{
								value = font;
							}
							else
							{
								var to = isFontConv ? FontConverterProvider.Converter : TypeDescriptor.GetConverter( type );
								value = to.ConvertFromString( null, CultureInfo.InvariantCulture, str );
								if ( isFontConv )
								{
									context.Fonts[ str ] = ( GrapeCity.ActiveReports.Chart.Drawing.Font )value;
								}
							}
						}
						catch (Exception)
						{
							// A conversion failure becomes null unless StrictImport is set. With
							// StrictImport set, the exception is still caught and value keeps what
							// it held.
							if (!context.StrictImport)
							{
								value = null;
							}
						}
					}
				}
			}

			var idAttribute = node.Attributes["id"] ?? node.Attributes["ref"];
			// An "id" or "ref" attribute registers the value in both the context and the graph, so later
			// "link" nodes can point to it; a repeated id throws on Add.
			if (value != null && idAttribute != null && context.RegisteredComponents != null)
			{
				context.RegisteredComponents.Add(value, idAttribute.Value);
				if (context.SharpGraph != null)
					context.SharpGraph.RegisteredComponents.Add(value, idAttribute.Value);
			}
		}


		/// <summary>
		/// Returns the first type found by joining a namespace prefix with typeName, and throws
		/// when none matches. For example, "Hashtable" resolves to System.Collections.Hashtable
		/// unless an earlier namespace defines that name.
		/// </summary>
		internal static Type ResolveType(string typeName)
		{
			var types = __typePrefixes;
			for (var i = 0; i < types.Length; i++)
			{
				var result = Type.GetType( types[ i ] + "." + typeName );
				if ( result != null )
				{
					return result;
				}
			}
			throw new InvalidOperationException("Unknown type " + typeName);
		}
	}
}
