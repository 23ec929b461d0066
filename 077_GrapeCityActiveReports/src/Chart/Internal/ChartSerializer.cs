/*
 * Converts chart objects to and from XmlNode trees: ToXml writes a layout and FromXml reads the
 * same layout back. Both methods choose a format by runtime type: objects that serialize
 * themselves, lists, dictionaries, images as base64 CDATA, explicit null markers, and for
 * everything else the text from a type converter in the invariant culture. An INamedComponent gets
 * an id attribute the first time it is written and a reference-id element after that. FromXml
 * resolves such references through the same context registry, so the referenced object must be
 * read before any node that points to it. FindType maps an element name back to a type when an
 * item's element name differs from the expected type.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Xml;
using GrapeCity.ActiveReports.Chart.Internal;

namespace GrapeCity.ActiveReports.Chart.Internal
{
	/// <summary>
	/// Manager class for the chart
	/// to allow custom graph serialization and custom persistence of graph parameters
	/// </summary>
	internal sealed partial class ChartSerializer
	{
		/// <summary>
		/// Private, so no code outside the class can create an instance; every member shown is
		/// static.
		/// </summary>
		private ChartSerializer()
		{}
			
		/// <summary>
		/// Builds one element named nodeName for obj in context.Doc and returns it without
		/// attaching it to a parent. List and dictionary items recurse through this same method.
		/// Throws NotImplementedException when no format applies.
		/// </summary>
		public static XmlNode ToXml( object obj, string nodeName, GraphXmlSerializationContext context )
		{
			XmlNode node = null;

			// Computed once because it drives both the reference short-cut below and the id
			// attribute added after the content is written.
			bool isINamed = obj is INamedComponent;
			
			if( isINamed )
			{
				if( context.RegisteredComponents != null )
				{
					// A non-null id here means obj was already written in this context, so only an
					// empty element carrying reference-id is emitted instead of a second copy of
					// its content.
					object regId = context.RegisteredComponents[obj];
					if (regId != null)
					{
						string id = (string)regId;
						XmlElement regNode = context.Doc.CreateElement(nodeName);
						XmlAttribute attrId = context.Doc.CreateAttribute("reference-id");
						attrId.Value = id;
						regNode.Attributes.Append(attrId);
						return regNode;
					}
				}
			}
			// Branch order matters: a type that implements IGraphXmlSerializable and also IList or
			// IDictionary is written by its own ToXml, not as a plain collection.
			IGraphXmlSerializable igs = obj as IGraphXmlSerializable;
			if( igs != null )
			{
				node = igs.ToXml( nodeName, context );
			}
			else
			{
				if( obj is IList )
				{
					XmlElement node2 = context.Doc.CreateElement( nodeName );
					foreach( object cur in (IList)obj )
					{
						// Each item's element is named after its runtime type name, not its
						// declared type, so FromXml can recover a derived item type through
						// FindType.
						XmlNode node3 = ToXml( cur, cur.GetType().Name, context );
						node2.AppendChild( node3 );
					}
					node = node2;
				}
				else if( obj is IDictionary )
				{
					IDictionary hash = (IDictionary) obj;
					XmlElement node2 = context.Doc.CreateElement( nodeName );

					foreach( object key in hash.Keys )
					{
						object cur = hash[key];
						XmlNode node3 = ToXml( cur, cur.GetType().Name, context );
						node2.AppendChild( node3 );

						// The key is stored as its ToString text, so every key comes back as a
						// string on reading; for example, an int key 3 returns as "3".
						XmlAttribute keyAttr = context.Doc.CreateAttribute( "key" );
						keyAttr.Value = key.ToString();
						node3.Attributes.Append( keyAttr );
					}
					node = node2;
				}
				else if( obj is GrapeCity.ActiveReports.Chart.Drawing.Image )
				{
					GrapeCity.ActiveReports.Chart.Drawing.Image image = (GrapeCity.ActiveReports.Chart.Drawing.Image) obj;
					MemoryStream ms = new MemoryStream();
					// Saving in RawFormat keeps the image's own encoding. The bytes go into a
					// CDATA section as base64, which is the first child the Image branch of
					// FromXml expects.
					image.Save( ms, image.RawFormat );
					string data = System.Convert.ToBase64String(ms.ToArray());
					XmlElement node2 = context.Doc.CreateElement( nodeName );
					node2.AppendChild( context.Doc.CreateCDataSection( data ) );
					node = node2;
				}
				else if( obj == null )
				{
					// Null is tested after the type checks because is-tests are false for null;
					// the special-value marker lets FromXml tell an explicit null from an empty
					// value.
					XmlElement newNode = context.Doc.CreateElement( nodeName );
					newNode.SetAttribute( "special-value", "null");
					node = newNode;
				}
				else
				{
					string serialized;
					// Fonts go through FontTypeConverters.Converter rather than the type's
					// registered converter, matching the font branch in FromXml.
					if (obj is GrapeCity.ActiveReports.Chart.Drawing.Font)
					{
						serialized = FontTypeConverters.Converter.ConvertToString(null, CultureInfo.InvariantCulture, obj);
					}
					else
					{
						serialized = TypeDescriptor.GetConverter(obj.GetType()).ConvertToString(null, CultureInfo.InvariantCulture, obj);
					}

					// A converter that returns null has no text form for the value, so the object
					// cannot be written.
					if( serialized == null )
					{
						throw new NotImplementedException( "Serialization to XML is not supported by " + obj.GetType().FullName );
					}
					XmlElement newNode = context.Doc.CreateElement( nodeName );
					XmlNode text = context.Doc.CreateTextNode( serialized );
					newNode.AppendChild( text );
					node = newNode;
				}
			}

			// Ids are only written when both registries exist; without them, named components are
			// written in full every time and carry no id.
			if( isINamed && context.RegisteredComponents != null && context.SharpGraph != null )
			{
				// Reusing the id already held by the SharpGraph registry keeps an object's id the
				// same across separate serializations; a new Guid is made only for an object not
				// yet recorded there.
				string id = context.SharpGraph.RegisteredComponents.ContainsKey( obj ) ? context.SharpGraph.RegisteredComponents[obj] : null;
				if( id == null )
				{
					id = Guid.NewGuid().ToString();
					context.SharpGraph.RegisteredComponents.Add( obj, id );
				}

				// Because of the early return at the top, obj reaches this point only on its first
				// write in this context.
				context.RegisteredComponents.Add( obj, id );

				XmlAttribute attrId = context.Doc.CreateAttribute("id");
				attrId.Value = id;
				node.Attributes.Append(attrId);
			}

			return node;
		}

        /// <summary>
        /// Namespaces FindType tries, in this order; the first prefix that yields a loadable type
        /// wins, so an earlier namespace shadows a later one with the same short name.
        /// </summary>
        private static readonly string[] __typePrefixes = new string[]{
                                                                 "GrapeCity.ActiveReports.Chart",
                                                                 "GrapeCity.ActiveReports.Chart.Graphics",
                                                                 "System",
                                                                 "System.Collections",
                                                             };

        /// <summary>
        /// Same as the five-argument overload with allowNull true, so an element without children
        /// reads as null.
        /// </summary>
        public static void FromXml(ref object obj, XmlNode node, Type objType, GraphXmlSerializationContext context)
        {
            FromXml(ref obj, node, objType, context, true);
        }

        /// <summary>
        /// Fills obj from node, either updating the object passed in or replacing it; objType says
        /// which format to expect, including when obj is null. allowNull decides whether an element
        /// with no children means null. Recursive calls for collection and dictionary items pass
        /// false.
        /// </summary>
        public static void FromXml(ref object obj, XmlNode node, Type objType, GraphXmlSerializationContext context, bool allowNull)
        {
            XmlAttribute refAttr = node.Attributes["reference-id"];

            if (refAttr != null && context.RegisteredComponents != null)
            {
                // Resolves a reference by scanning registered ids with a case-insensitive compare.
                // Only objects whose defining node was read earlier in this context can match.
                // When nothing matches, reading continues with the node's own content.
                foreach (DictionaryEntry de in context.RegisteredComponents)
                {
                    if (de.Value.ToString().Equals(refAttr.Value, StringComparison.InvariantCultureIgnoreCase))
                    {
                        object refTo = de.Key;
                        if (refTo == null)
                        {
                            throw new InvalidOperationException("Can't resolve reference to " + refAttr.Value + " for " + node.Name);
                        }
                        obj = refTo;
                        return;
                    }
                }
            }

            bool nullValue = false;
            XmlAttribute speclValueAttr = node.Attributes["special-value"];
            if (speclValueAttr != null)
            {
                // Only the exact value "null" counts; any other special-value is ignored and the
                // node is read normally.
                if (speclValueAttr.Value == "null")
                {
                    nullValue = true;
                }
            }

            if (obj == null && !nullValue)
            {
                // Only self-serializing types and Hashtable are created here; other types are
                // produced by the branches below from the node's text.
                if (objType.GetInterface(typeof(IGraphXmlSerializable).FullName) != null || objType == typeof (Hashtable))
                {
                    ConstructorInfo justDefaultConstructor = objType.GetConstructor(new Type[0]);
                    if (justDefaultConstructor == null)
                    {
                        // Without a parameterless constructor the node is skipped: obj stays null
                        // and any id on the node is not registered.
                        return;
                    }
                    obj = justDefaultConstructor.Invoke(new object[0]);
                }
            }

            IGraphXmlSerializable igs = obj as IGraphXmlSerializable;
            if (igs != null)
            {
                igs.FromXml(node, context);
            }
            else
            {
                IList list = obj as IList;
                // objType.IsArray is checked as well as list, because an array target can start
                // out null and an array cannot grow in place.
                if(list != null || objType.IsArray)
                {
                    MethodInfo addMethod;
                    Type itemType;
                    if (objType.IsArray)
                    {
                        // Array items are collected in an ArrayList first and copied into a typed
                        // array after the loop.
                        ArrayList alist = new ArrayList();
                        addMethod = alist.GetType().GetMethod("Add");
                        itemType = objType.GetElementType();
                        list = alist;
                    }
                    else
                    {
                        // An existing list is emptied before refilling so that the result holds
                        // exactly the node's items; an IComponentsList gets its own Clear call.
                        IComponentsList components = list as IComponentsList;
                        if (components != null)
                        {
                            components.Clear();
                        }
                        else
                        {
                            list.Clear();
                        }
                        // Add is found by reflection so that a typed collection's own Add is used;
                        // the type of its first parameter becomes the expected item type.
                        addMethod = list.GetType().GetMethod("Add");
                        ParameterInfo[] parameters = addMethod.GetParameters();
                        itemType = parameters[0].ParameterType;
                    }

                    foreach (XmlNode partNode in node)
                    {
                        object obj2 = null;

                        // An element named like the item type is read as that type. Any other name
                        // is resolved with FindType and must be a subclass of the item type, or
                        // the read stops with an exception. Items pass allowNull false, so an
                        // empty item element is not turned into null by the empty-node rule.
                        if (partNode.Name == itemType.Name)
                        {
                            FromXml(ref obj2, partNode, itemType, context, false);
                        }
                        else
                        {
                            FromXml(ref obj2, partNode, FindType(partNode.Name), context, false);

                            if (!obj2.GetType().IsSubclassOf(itemType))
                            {
                                throw new Exception("Wrong collection item " + partNode.Name);
                            }
                        }
                        addMethod.Invoke(list, new object[] { obj2 });
                    }
                    if (objType.IsArray)
                    {
                        // Copies the collected items into an array of the element type; a node
                        // with no children gives an empty array.
                        obj = ((ArrayList) list).ToArray(itemType);
                    }
                }
                else if (objType == typeof (GrapeCity.ActiveReports.Chart.Drawing.Image))
                {
                    // The image bytes are expected as a base64 CDATA first child, which is the
                    // layout ToXml writes; anything else yields null.
                    XmlCDataSection section = node.FirstChild as XmlCDataSection;
                    if (section != null)
                    {
                        MemoryStream stream = new MemoryStream(
                            System.Convert.FromBase64String( section.Value ));
                        obj = GrapeCity.ActiveReports.Chart.Drawing.Image.FromStream(stream);
                    }
                    else
                    {
                        obj = null;
                    }
                }
                else if (obj is IDictionary)
                {
                    IDictionary hash = (IDictionary) obj;
                    
                    // Items are added to the existing dictionary without clearing it first, under
                    // the key attribute's string value. A child without a key attribute aborts the
                    // read, and a repeated key makes Add throw.
                    foreach (XmlNode itemNode in node.ChildNodes)
                    {
                        XmlAttribute keyAttr = itemNode.Attributes["key"];
                        if (keyAttr == null)
                        {
                            throw new InvalidOperationException("Subnode of Hastable doesn't contain key attribute");
                        }

                        // Value types come from element names alone, so each value's type must be
                        // reachable through the FindType prefixes.
                        Type itemType = FindType(itemNode.Name);

                        object itemObj = null;
                        FromXml(ref itemObj, itemNode, itemType, context, false);
                        
                        hash.Add(keyAttr.Value, itemObj);
                    }
                }
                else if (nullValue || (allowNull && node.FirstChild == null) )
                {
                    // An explicit null marker always gives null; an element with no children gives
                    // null only when allowNull is true.
                    obj = null;
                }
                else
                {
                    string value;
                    // The first child's Value is the text of a text node. With no child, a string
                    // target gets an empty string and other types get null.
                    if (node.FirstChild != null)
                    {
                        value = node.FirstChild.Value;
                    } else
                    {
                        value = objType == typeof (string) ? string.Empty : null;
                    }

                    // An object target keeps the raw text without conversion.
                    if (objType == typeof (object))
                    {
                        obj = value;
                    }
                    else if (objType == typeof (double) && value == double.NaN.ToString())
                    {
                        // NaN is matched against the text NaN.ToString() produces and is set
                        // directly, before any converter sees it.
                        obj = double.NaN;
                    }
                    else if (objType == typeof (float) && value == float.NaN.ToString())
                    {
                        obj = float.NaN;
                    }
                    else if (string.IsNullOrEmpty(value) && objType != typeof (string))
                    {
                        // Empty text for a non-string type is read as null rather than handed to a
                        // converter.
                        obj = null;
                    }
                    else
                    {
                        // A type with a (string, GraphXmlSerializationContext) constructor
                        // receives the whole node wrapped in an element named after the type; for
                        // a type N.T holding <x/>, the argument is <N.T><x/></N.T>.
                        ConstructorInfo dynamicTypeCostructor = objType.GetConstructor(
                            new Type[] {typeof(string), typeof(GraphXmlSerializationContext)});
                        
                        if(dynamicTypeCostructor != null )
                        {
                            obj = dynamicTypeCostructor.Invoke(new object[] {
                                                                                "<" + objType + ">" + node.OuterXml + "</" + objType + ">",
                                                                                context
                                                                            });
                        }
                        else
                        {
                            try
                            {
                                bool isFont = objType == typeof(GrapeCity.ActiveReports.Chart.Drawing.Font);
                                GrapeCity.ActiveReports.Chart.Drawing.Font font;
                                // Fonts are cached in context.Fonts by their text, so equal font
                                // strings in one import share one Font instance.
                                if (isFont && context.Fonts.TryGetValue(value, out font))
                                {
                                    obj = font;
                                }
                                else
                                {
                                    // Conversion uses the invariant culture to match ToXml. A
                                    // conversion error is not rethrown: obj becomes null, or keeps
                                    // the value it already had when StrictImport is set.
                                    TypeConverter conv = isFont ? FontTypeConverters.Converter : TypeDescriptor.GetConverter(objType);
                                    obj = conv.ConvertFromString(null, CultureInfo.InvariantCulture, value);
                                    if (isFont)
                                    {
                                        context.Fonts[value] = (GrapeCity.ActiveReports.Chart.Drawing.Font)obj;
                                    }
                                }
                            }
                            catch (Exception) 
                            {
								//Reporting should not be crashed because of wrong XML data; 
								//such a crash will prevent coming reports handling
                                if( !context.StrictImport )
                                    obj = null;
                            }
                        }
                    }
                }
            }
            // Registering obj under its id lets later reference-id nodes resolve to it. The
            // SharpGraph registry records it too, so writing the graph again reuses the same id.
            XmlAttribute idAttr = node.Attributes["id"];
            if (obj != null && idAttr != null && context.RegisteredComponents != null)
            {
                context.RegisteredComponents.Add(obj, idAttr.Value);
                if (context.SharpGraph != null)
                    context.SharpGraph.RegisteredComponents.Add(obj, idAttr.Value);
            }
        }

		/// <summary>
		/// Tries each prefix in __typePrefixes in order; for example, "Hashtable" fails under the
		/// first three and resolves as System.Collections.Hashtable under the fourth. Throws when
		/// no prefix gives a type.
		/// </summary>
		internal static Type FindType(string a)
		{
			foreach (string cur in __typePrefixes)
			{
				Type result = Type.GetType(cur + "." + a);
				if (result != null)
				{
					return result;
				}
			}
			throw new InvalidOperationException("Can't find Type for " + a);
		}
	}
}
