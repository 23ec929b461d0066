/*
 * Converts chart objects to and from XML by reflection and type converters, and parses text
 * expressions into trees. ToXml and FromXml recurse through lists, dictionaries, images and
 * converter-backed values, and share a context that maps named components to ids, so a component
 * met twice is written and read back as one shared object. ExpressionParser is a recursive-descent
 * parser that pulls tokens from a TokenReader and builds ParseNode trees. Parse must run first,
 * because it creates the reader that every other parse method reads. ExpressionScanner reads
 * numbers, symbols, strings, paths and braced text from a string one character at a time, and
 * ParseError and ExpressionToken carry the data those steps report.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Text;
using System.Xml;
using GrapeCity.ActiveReports.Chart;
using GrapeCity.ActiveReports.Chart.Drawing;
using GrapeCity.ActiveReports.Chart.Graphics;
using GrapeCity.ActiveReports.Chart.Parser;

namespace GrapeCity.ActiveReports.Chart.Axes
{
	internal sealed class ChartXmlSerializer
	{
		/// <summary>
		/// GetTypeByName tries these namespace prefixes in this order, and the first prefix that
		/// yields a Type wins.
		/// </summary>
		private static readonly string[] __typePrefixes = new string[4]
		{
			"GrapeCity.ActiveReports.Chart",
			"GrapeCity.ActiveReports.Chart.Graphics",
			"System",
			"System.Collections"
		};

		/// <summary>
		/// The constructor is private, so the class is used only through its static members.
		/// </summary>
		private ChartXmlSerializer()
		{
		}

		/// <summary>
		/// Attaches the device to a new render context and sizes its input and output regions to
		/// width by height. The control then copies its state into the context through
		/// TransferToCore, which runs only after the device is attached. Finally avj is called with
		/// a rectangle covering the whole area.
		/// </summary>
		public static void Render(ISharpGraph sharpGraphControl, DrawDevice sgd, int width, int height)
		{
			GraphRenderContext renderContext = new GraphRenderContext();
			renderContext.ckk = sgd;
			sgd.InputRegion = new Bar(width, height, 100);
			sgd.OutputRegion = new Rectangle(0, 0, width, height);
			sharpGraphControl.TransferToCore(renderContext);
			renderContext.avj(new RectangleF(0f, 0f, width, height));
		}

		/// <summary>
		/// Builds one XML element named nodeName for obj. It picks the first matching kind in this
		/// order: self-serializing, list, dictionary, image, null, then anything a TypeConverter
		/// can turn into text. A named component already written in this context is emitted only as
		/// an element carrying a reference-id.
		/// </summary>
		public static XmlNode ToXml(object obj, string nodeName, GraphXmlSerializationContext context)
		{
			XmlNode xmlNode = null;
			// This check runs before any content is written, so the second and later occurrences
			// of one component become references and stay shared after a round trip.
			if (obj is INamedComponent && context.RegisteredComponents != null)
			{
				object registeredId = context.RegisteredComponents[obj];
				if (registeredId != null)
				{
					string referenceId = (string)registeredId;
					XmlElement referenceElement = context.Doc.CreateElement(nodeName);
					XmlAttribute referenceAttribute = context.Doc.CreateAttribute("reference-id");
					referenceAttribute.Value = referenceId;
					referenceElement.Attributes.Append(referenceAttribute);
					return referenceElement;
				}
			}
			// The self-serializing test comes first, so a type that is also a list keeps its own
			// format. The null case is tested late, but a null value fails every earlier type
			// test, so it still reaches that branch.
			if (obj is IGraphXmlSerializable)
			{
				xmlNode = ((IGraphXmlSerializable)obj).ToXml(nodeName, context);
			}
			else if (obj is IList)
			{
				XmlElement listElement = context.Doc.CreateElement(nodeName);
				IEnumerator enumerator = ((IList)obj).GetEnumerator();
				try
				{
					while (enumerator.MoveNext())
					{
						object item = enumerator.Current;
						// Each item's element is named after the short name of its runtime type,
						// which FromXml later resolves with GetTypeByName. Items must be non-null
						// because GetType is called on each one.
						XmlNode itemNode = ToXml(item, item.GetType().Name, context);
						listElement.AppendChild(itemNode);
					}
				}
				finally
				{
					IDisposable disposable;
					if ((disposable = (enumerator as IDisposable)) != null)
					{
						disposable.Dispose();
					}
				}
				xmlNode = listElement;
			}
			else if (obj is IDictionary)
			{
				IDictionary dictionary = (IDictionary)obj;
				XmlElement dictionaryElement = context.Doc.CreateElement(nodeName);
				IEnumerator keyEnumerator = dictionary.Keys.GetEnumerator();
				try
				{
					while (keyEnumerator.MoveNext())
					{
						object key = keyEnumerator.Current;
						object value = dictionary[key];
						XmlNode valueNode = ToXml(value, value.GetType().Name, context);
						dictionaryElement.AppendChild(valueNode);
						// The key is stored as key.ToString() on the value's element, so FromXml
						// gets back every key as a string.
						XmlAttribute keyAttribute = context.Doc.CreateAttribute("key");
						keyAttribute.Value = key.ToString();
						valueNode.Attributes.Append(keyAttribute);
					}
				}
				finally
				{
					IDisposable keyDisposable;
					if ((keyDisposable = (keyEnumerator as IDisposable)) != null)
					{
						keyDisposable.Dispose();
					}
				}
				xmlNode = dictionaryElement;
			}
			else if (obj is GrapeCity.ActiveReports.Chart.Drawing.Image)
			{
				GrapeCity.ActiveReports.Chart.Drawing.Image image = (GrapeCity.ActiveReports.Chart.Drawing.Image)obj;
				MemoryStream memoryStream = new MemoryStream();
				// The image is saved in its own raw format and its bytes are stored as base64 in a
				// CDATA section, which is the first child that FromXml looks for.
				image.Save(memoryStream, image.RawFormat);
				string base64 = Convert.ToBase64String(memoryStream.ToArray());
				XmlElement imageElement = context.Doc.CreateElement(nodeName);
				imageElement.AppendChild(context.Doc.CreateCDataSection(base64));
				xmlNode = imageElement;
			}
			else if (obj == null)
			{
				XmlElement nullElement = context.Doc.CreateElement(nodeName);
				nullElement.SetAttribute("special-value", "null");
				xmlNode = nullElement;
			}
			else
			{
				// Fonts go through FontTypeConverters.Converter and every other type through the
				// converter TypeDescriptor gives. The invariant culture makes the text the same on
				// any machine locale.
				TypeConverter typeConverter = ((!(obj is GrapeCity.ActiveReports.Chart.Drawing.Font)) ? TypeDescriptor.GetConverter(obj.GetType()) : FontTypeConverters.Converter);
				string text = typeConverter.ConvertToString(null, CultureInfo.InvariantCulture, obj);
				// A null string means the converter cannot express the value as text, so the value
				// is rejected.
				if (text == null)
				{
					throw new NotImplementedException("Serialization to XML is not supported by " + obj.GetType().FullName);
				}
				XmlElement textElement = context.Doc.CreateElement(nodeName);
				XmlText textNode = context.Doc.CreateTextNode(text);
				textElement.AppendChild(textNode);
				xmlNode = textElement;
			}
			// Gives a named component an id after its node is built. The id is reused from the
			// graph's own registry if one exists there, and is otherwise a new GUID stored back
			// into that registry. The context entry cannot already exist, because the reference
			// branch above would have returned.
			if (obj is INamedComponent && context.RegisteredComponents != null && context.SharpGraph != null)
			{
				string id = (context.SharpGraph.RegisteredComponents.ContainsKey(obj) ? context.SharpGraph.RegisteredComponents[obj] : null);
				if (id == null)
				{
					id = Guid.NewGuid().ToString();
					context.SharpGraph.RegisteredComponents.Add(obj, id);
				}
				context.RegisteredComponents.Add(obj, id);
				XmlAttribute idAttribute = context.Doc.CreateAttribute("id");
				idAttribute.Value = id;
				xmlNode.Attributes.Append(idAttribute);
			}
			return xmlNode;
		}

		/// <summary>
		/// Passes allowNull as true, so an element with no children reads back as null.
		/// </summary>
		public static void FromXml(ref object obj, XmlNode node, Type objType, GraphXmlSerializationContext context)
		{
			FromXml(ref obj, node, objType, context, allowNull: true);
		}

		/// <summary>
		/// Fills or replaces obj from node, using objType to pick how. The steps run in order:
		/// resolve a reference-id, create an instance if one is needed, read the content by kind,
		/// then register the node's id. Callers get a result only through the ref argument.
		/// </summary>
		public static void FromXml(ref object obj, XmlNode node, Type objType, GraphXmlSerializationContext context, bool allowNull)
		{
			XmlAttribute referenceAttribute = node.Attributes["reference-id"];
			// Searches the registered components one by one, comparing ids case-insensitively, and
			// returns the first match without reading the node any further. If no id matches, the
			// node is read as an ordinary value.
			if (referenceAttribute != null && context.RegisteredComponents != null)
			{
				foreach (DictionaryEntry registeredComponent in context.RegisteredComponents)
				{
					if (registeredComponent.Value.ToString().Equals(referenceAttribute.Value, StringComparison.InvariantCultureIgnoreCase))
					{
						object component = registeredComponent.Key;
						if (component == null)
						{
							throw new InvalidOperationException("Can't resolve reference to " + referenceAttribute.Value + " for " + node.Name);
						}
						obj = component;
						return;
					}
				}
			}
			bool isNull = false;
			XmlAttribute specialValue = node.Attributes["special-value"];
			if (specialValue != null && specialValue.Value == "null")
			{
				isNull = true;
			}
			// An instance is created only for self-serializing types and Hashtable, through a
			// public parameterless constructor. If that constructor is missing, the method returns
			// with obj still null and no id registered.
			if (obj == null && !isNull && (objType.GetInterface(typeof(IGraphXmlSerializable).FullName) != null || objType == typeof(Hashtable)))
			{
				ConstructorInfo constructor = objType.GetConstructor(new Type[0]);
				if (constructor == null)
				{
					return;
				}
				obj = constructor.Invoke(new object[0]);
			}
			if (obj is IGraphXmlSerializable)
			{
				((IGraphXmlSerializable)obj).FromXml(node, context);
			}
			else if (obj is IList || objType.IsArray)
			{
				IList list;
				MethodInfo addMethod;
				Type itemType;
				if (objType.IsArray)
				{
					ArrayList arrayList = new ArrayList();
					addMethod = arrayList.GetType().GetMethod("Add");
					itemType = objType.GetElementType();
					list = arrayList;
				}
				else
				{
					// The existing list is cleared first so that loaded items replace its contents
					// instead of being added after them.
					if (obj is IComponentsList)
					{
						((IComponentsList)obj).Clear();
					}
					else
					{
						((IList)obj).Clear();
					}
					// The item type is the first parameter type of the list's Add method, found by
					// reflection.
					addMethod = ((IList)obj).GetType().GetMethod("Add");
					ParameterInfo[] parameters = addMethod.GetParameters();
					itemType = parameters[0].ParameterType;
					list = (IList)obj;
				}
				foreach (XmlNode childNode in node.ChildNodes)
				{
					object item = null;
					// A child named like the declared item type is read as that type. Any other
					// name is resolved through GetTypeByName, for example "Bar" is tried as
					// "GrapeCity.ActiveReports.Chart.Bar" first, and the result must be a subclass
					// of the item type. allowNull is false, so an empty child is not turned into
					// null just for being empty.
					if (childNode.Name == itemType.Name)
					{
						FromXml(ref item, childNode, itemType, context, allowNull: false);
					}
					else
					{
						Type namedType = GetTypeByName(childNode.Name);
						FromXml(ref item, childNode, namedType, context, allowNull: false);
						if (!item.GetType().IsSubclassOf(itemType))
						{
							throw new Exception("Wrong collection item " + childNode.Name);
						}
					}
					addMethod.Invoke(list, new object[1]
					{
						item
					});
				}
				if (objType.IsArray)
				{
					obj = ((ArrayList)list).ToArray(itemType);
				}
			}
			else if (objType == typeof(GrapeCity.ActiveReports.Chart.Drawing.Image))
			{
				// Only a CDATA first child holding base64 becomes an image, and any other content
				// yields null.
				if (node.FirstChild is XmlCDataSection cdata)
				{
					MemoryStream stream = new MemoryStream(Convert.FromBase64String(cdata.Value));
					obj = GrapeCity.ActiveReports.Chart.Drawing.Image.FromStream(stream);
				}
				else
				{
					obj = null;
				}
			}
			else if (obj is IDictionary)
			{
				// This branch needs obj to already be a dictionary. Each child must carry a key
				// attribute, its value type comes from the element name, and keys are restored as
				// strings whatever their original type.
				IDictionary dictionary = (IDictionary)obj;
				foreach (XmlNode entryNode in node.ChildNodes)
				{
					XmlAttribute keyAttribute = entryNode.Attributes["key"];
					if (keyAttribute == null)
					{
						throw new InvalidOperationException("Subnode of Hastable doesn't contain key attribute");
					}
					Type entryType = GetTypeByName(entryNode.Name);
					object entryValue = null;
					FromXml(ref entryValue, entryNode, entryType, context, allowNull: false);
					dictionary.Add(keyAttribute.Value, entryValue);
				}
			}
			else if (isNull || (allowNull && node.FirstChild == null))
			{
				obj = null;
			}
			else
			{
				string text;
				if (node.FirstChild != null)
				{
					text = node.FirstChild.Value;
				}
				else
				{
					// When there is no child text, string targets get an empty string and all
					// other types get null.
					text = ((objType == typeof(string)) ? string.Empty : null);
				}
				// A target declared as object keeps the raw text unconverted.
				if (objType == typeof(object))
				{
					obj = text;
				}
				else if (objType == typeof(double) && text == double.NaN.ToString())
				{
					obj = double.NaN;
				}
				else if (objType == typeof(float) && text == float.NaN.ToString())
				{
					obj = float.NaN;
				}
				else if (string.IsNullOrEmpty(text) && objType != typeof(string))
				{
					obj = null;
				}
				else
				{
					// A type with a (string, context) constructor is built from the node's outer
					// XML, wrapped in an element named after the type's full name, as in
					// "<Ns.T><node/></Ns.T>".
					ConstructorInfo xmlConstructor = objType.GetConstructor(new Type[2]
					{
						typeof(string),
						typeof(GraphXmlSerializationContext)
					});
					if (xmlConstructor != null)
					{
						obj = xmlConstructor.Invoke(new object[2]
						{
							"<" + objType + ">" + node.OuterXml + "</" + objType + ">",
							context
						});
					}
					else
					{
						try
						{
							bool isFont = objType == typeof(GrapeCity.ActiveReports.Chart.Drawing.Font);
							GrapeCity.ActiveReports.Chart.Drawing.Font cachedFont;
							// Fonts are cached in the context by their text, so identical font
							// strings in one load share a single instance.
							if (isFont && context.Fonts.TryGetValue(text, out cachedFont))
							{
								obj = cachedFont;
							}
							else
							{
								TypeConverter typeConverter = (isFont ? FontTypeConverters.Converter : TypeDescriptor.GetConverter(objType));
								obj = typeConverter.ConvertFromString(null, CultureInfo.InvariantCulture, text);
								if (isFont)
								{
									context.Fonts[text] = (GrapeCity.ActiveReports.Chart.Drawing.Font)obj;
								}
							}
						}
						catch (Exception)
						{
							// The conversion exception is swallowed in both modes. Without
							// StrictImport obj becomes null, and with StrictImport obj keeps the
							// value it had.
							if (!context.StrictImport)
							{
								obj = null;
							}
						}
					}
				}
			}
			// Records the node's id, in the context and also in the graph registry when a graph is
			// set, so that later reference-id nodes resolve to this object. Reference nodes never
			// get here because they return early.
			XmlAttribute idAttribute = node.Attributes["id"];
			if (obj != null && idAttribute != null && context.RegisteredComponents != null)
			{
				context.RegisteredComponents.Add(obj, idAttribute.Value);
				if (context.SharpGraph != null)
					context.SharpGraph.RegisteredComponents.Add(obj, idAttribute.Value);
			}
		}

		/// <summary>
		/// Each prefix and name pair goes to Type.GetType without an assembly name. An
		/// InvalidOperationException is thrown when no prefix matches.
		/// </summary>
		internal static Type GetTypeByName(string name)
		{
			foreach (string text in __typePrefixes)
			{
				Type type = Type.GetType(text + "." + name);
				if (type != null)
				{
					return type;
				}
			}
			throw new InvalidOperationException("Can't find Type for " + name);
		}
	}

	/// <summary>
	/// A parse tree node: leaves carry a Value, and inner nodes carry children with a null Value.
	/// </summary>
	internal sealed class ParseNode
	{
		private string nodeType;

		private string nodeValue;

		private ArrayList children;

		private ParseNode()
		{
			children = new ArrayList();
		}

		public ParseNode(string type, string value)
			: this()
		{
			nodeType = type;
			nodeValue = value;
		}

		public string Type
		{
			get
			{
				return nodeType;
			}
			set
			{
				nodeType = value;
			}
		}

		public string Value
		{
			get
			{
				return nodeValue;
			}
			set
			{
				nodeValue = value;
			}
		}

		public ArrayList Childs => children;

		/// <summary>
		/// Rebuilds source-like text from the tree: a leaf returns its value and an inner node
		/// joins its children. For example, an id "a" followed by a modifier holding "." and "b"
		/// gives "a.b".
		/// </summary>
		public override string ToString()
		{
			if (nodeValue != null)
			{
				return nodeValue;
			}
			StringBuilder stringBuilder = new StringBuilder();
			foreach (ParseNode child in children)
			{
				stringBuilder.Append(child.ToString());
			}
			return stringBuilder.ToString();
		}
	}

	/// <summary>
	/// A recursive-descent parser that uses one lookahead token. Its grammar is: sequence is an
	/// expression followed by more_expressions; an expression is a term followed by more_terms; a
	/// term is a sign and a term, a bracketed expression, a string, xml, a number, or an id with a
	/// modifier. Optional rules add their node only if it got children, so empty choices leave no
	/// trace in the tree.
	/// </summary>
	internal class ExpressionParser
	{
		/// <summary>
		/// Set by Parse, and every other member reads it.
		/// </summary>
		private TokenReader reader;

		public ExpressionParser()
		{
		}

		/// <summary>
		/// Chooses an optional modifier after an id by looking at the next token: a dot member, a
		/// call or an index. Dot members recurse into this method again, so "a.b.c" chains.
		/// </summary>
		private void ParseAdditionIdModifier(ParseNode parent)
		{
			ParseNode node = new ParseNode("addition_id_mod", null);
			switch (TokenId)
			{
			case "dot":
				ParseDoubleIdModifier(node);
				break;
			case "lt_bkt":
				ParseFunctionCallModifier(node);
				break;
			case "lt_sq_bkt":
				ParseIndexedIdModifier(node);
				break;
			}
			if (node.Childs.Count > 0)
			{
				parent.Childs.Add(node);
			}
		}

		private void ParseDoubleIdModifier(ParseNode parent)
		{
			ParseNode node = new ParseNode("double_id_mod", null);
			// The lexeme is read before ExpectToken moves to the next token, and that is how the
			// id's text is kept.
			string lexeme = Lexeme;
			if (TokenId == "dot")
			{
				ExpectToken("dot");
				node.Childs.Add(new ParseNode("dot", "."));
				lexeme = Lexeme;
				ExpectToken("id");
				node.Childs.Add(new ParseNode("id", lexeme));
				ParseAdditionIdModifier(node);
			}
			else
			{
				SyntaxError("double_id_mod");
			}
			parent.Childs.Add(node);
		}

		private void ThrowError(ParseError error)
		{
			throw new GrapeCity.ActiveReports.Chart.Parser.ParserException(error);
		}

		/// <summary>
		/// Throws with the message "X expected" and the current token as the error position.
		/// </summary>
		private void SyntaxError(string errorstring)
		{
			ParseError error = new ParseError();
			error.ErrorToken = reader.CurrentToken;
			error.Message = errorstring + " expected ";
			ThrowError(error);
		}

		private void ParseExpression(ParseNode parent)
		{
			ParseNode node = new ParseNode("expression", null);
			// The accepted tokens are the set that can start a term. Any other token throws a
			// syntax error.
			switch (TokenId)
			{
			default:
				SyntaxError("expression");
				break;
			case "plus":
			case "minus":
			case "lt_bkt":
			case "str_const":
			case "xml":
			case "numerical":
			case "id":
				ParseTerm(node);
				ParseMoreTerms(node);
				break;
			}
			parent.Childs.Add(node);
		}

		private void ParseFunctionCallModifier(ParseNode parent)
		{
			ParseNode node = new ParseNode("func_call_mod", null);
			if (TokenId == "lt_bkt")
			{
				ExpectToken(string.Empty);
				node.Childs.Add(new ParseNode("lt_bkt", "("));
				ParseParamsList(node);
				ExpectToken(string.Empty);
				node.Childs.Add(new ParseNode("rt_bkt", ")"));
			}
			else
			{
				SyntaxError("func_call_mod");
			}
			parent.Childs.Add(node);
		}

		/// <summary>
		/// Returns an empty string when there is no current token, so at the end of input the
		/// switches fall to their default cases.
		/// </summary>
		private string TokenId
		{
			get
			{
				if (reader.CurrentToken == null)
				{
					return "";
				}
				return reader.CurrentToken.TokenId;
			}
		}

		private void ParseIndexedIdModifier(ParseNode parent)
		{
			ParseNode node = new ParseNode("indexed_id_mod", null);
			string lexeme = Lexeme;
			if (TokenId == "lt_sq_bkt")
			{
				ExpectToken(string.Empty);
				node.Childs.Add(new ParseNode("lt_sq_bkt", "["));
				lexeme = Lexeme;
				ExpectToken("numerical");
				node.Childs.Add(new ParseNode("numerical", lexeme));
				ExpectToken(string.Empty);
				node.Childs.Add(new ParseNode("rt_sq_bkt", "]"));
			}
			else
			{
				SyntaxError("indexed_id_mod");
			}
			parent.Childs.Add(node);
		}

		/// <summary>
		/// Fails with an end-of-file error when the input is used up. Otherwise it compares the
		/// token id case-insensitively and advances on a match, or throws with the character
		/// position on a mismatch.
		/// </summary>
		private void ExpectToken(string expected)
		{
			if (reader.EndOfStream && reader.CurrentToken == null)
			{
				ParseError error = new ParseError();
				error.ErrorToken = null;
				error.Message = "Unexpected End Of File. " + expected + " Expected.";
				ThrowError(error);
			}
			else if (string.Equals(TokenId, expected, StringComparison.InvariantCultureIgnoreCase))
			{
				reader.NextToken();
			}
			else
			{
				ParseError positionError = new ParseError();
				positionError.ErrorToken = reader.CurrentToken;
				positionError.Message = expected + " expected at char position " + reader.CurrentToken.Position.ToString(CultureInfo.CurrentCulture);
				ThrowError(positionError);
			}
		}

		/// <summary>
		/// Comma lists are right-recursive, so "a, b, c" nests each more_expressions node inside
		/// the previous one.
		/// </summary>
		private void ParseMoreExpressions(ParseNode parent)
		{
			ParseNode node = new ParseNode("more_expressions", null);
			if (TokenId == "comma")
			{
				ExpectToken("comma");
				node.Childs.Add(new ParseNode("comma", ","));
				ParseExpression(node);
				ParseMoreExpressions(node);
			}
			if (node.Childs.Count > 0)
			{
				parent.Childs.Add(node);
			}
		}

		/// <summary>
		/// Works the same way as more_expressions, but for call arguments inside brackets.
		/// </summary>
		private void ParseMoreParams(ParseNode parent)
		{
			ParseNode node = new ParseNode("more_params", null);
			if (TokenId == "comma")
			{
				ExpectToken("comma");
				node.Childs.Add(new ParseNode("comma", ","));
				ParseExpression(node);
				ParseMoreParams(node);
			}
			if (node.Childs.Count > 0)
			{
				parent.Childs.Add(node);
			}
		}

		/// <summary>
		/// Builds a right-nested chain with no operator precedence. For example, "1+2*3" becomes
		/// term 1 and then more_terms holding "+", term 2, and a nested more_terms holding "*" and
		/// term 3.
		/// </summary>
		private void ParseMoreTerms(ParseNode parent)
		{
			ParseNode node = new ParseNode("more_terms", null);
			switch (TokenId)
			{
			case "plus":
			case "minus":
			case "asterisk":
			case "slash":
				ParseOperator(node);
				ParseTerm(node);
				ParseMoreTerms(node);
				break;
			}
			if (node.Childs.Count > 0)
			{
				parent.Childs.Add(node);
			}
		}

		private void ParseOperator(ParseNode parent)
		{
			ParseNode node = new ParseNode("op", null);
			switch (TokenId)
			{
			default:
				SyntaxError("op");
				break;
			case "plus":
			case "minus":
				ParseSign(node);
				break;
			case "asterisk":
				ExpectToken("asterisk");
				node.Childs.Add(new ParseNode("asterisk", "*"));
				break;
			case "slash":
				ExpectToken("slash");
				node.Childs.Add(new ParseNode("asterisk", "/"));
				break;
			}
			parent.Childs.Add(node);
		}

		/// <summary>
		/// An empty argument list is allowed here, since no node is added when the next token
		/// cannot start an expression.
		/// </summary>
		private void ParseParamsList(ParseNode parent)
		{
			ParseNode node = new ParseNode("params_list", null);
			switch (TokenId)
			{
			case "plus":
			case "minus":
			case "lt_bkt":
			case "str_const":
			case "xml":
			case "numerical":
			case "id":
				ParseExpression(node);
				ParseMoreParams(node);
				break;
			}
			if (node.Childs.Count > 0)
			{
				parent.Childs.Add(node);
			}
		}

		/// <summary>
		/// Creates a new reader, loads the first token, and parses one sequence. Any token left
		/// over afterwards raises an "Unexpected token" error. Each call replaces the reader, so
		/// one instance can parse many strings one after another.
		/// </summary>
		public ParseNode Parse(string inputString)
		{
			reader = new TokenReader(inputString);
			reader.NextToken();
			ParseNode result = ParseSequence();
			if (!reader.EndOfStream || reader.CurrentToken != null)
			{
				ParseError error = new ParseError();
				error.ErrorToken = reader.CurrentToken;
				error.Message = "Unexpected token '" + reader.CurrentToken.Lexeme + "'";
				ThrowError(error);
			}
			return result;
		}

		private ParseNode ParseSequence()
		{
			ParseNode node = new ParseNode("sequence", null);
			switch (TokenId)
			{
			default:
				SyntaxError("sequence");
				break;
			case "plus":
			case "minus":
			case "lt_bkt":
			case "str_const":
			case "xml":
			case "numerical":
			case "id":
				ParseExpression(node);
				ParseMoreExpressions(node);
				break;
			}
			return node;
		}

		private void ParseSign(ParseNode parent)
		{
			ParseNode node = new ParseNode("sign", null);
			switch (TokenId)
			{
			case "plus":
				ExpectToken("plus");
				node.Childs.Add(new ParseNode("plus", "+"));
				break;
			case "minus":
				ExpectToken("minus");
				node.Childs.Add(new ParseNode("minus", "-"));
				break;
			default:
				SyntaxError("sign");
				break;
			}
			parent.Childs.Add(node);
		}

		/// <summary>
		/// Sign terms recurse, so "--1" parses as two signs before the number. String constants are
		/// stored with their quotes restored, so ToString gives back quoted text.
		/// </summary>
		private void ParseTerm(ParseNode parent)
		{
			ParseNode node = new ParseNode("term", null);
			string lexeme = Lexeme;
			switch (TokenId)
			{
			default:
				SyntaxError("term");
				break;
			case "plus":
			case "minus":
				ParseSign(node);
				ParseTerm(node);
				break;
			case "lt_bkt":
				ExpectToken(string.Empty);
				node.Childs.Add(new ParseNode("lt_bkt", "("));
				ParseExpression(node);
				ExpectToken(string.Empty);
				node.Childs.Add(new ParseNode("rt_bkt", ")"));
				break;
			case "str_const":
				ExpectToken("str_const");
				node.Childs.Add(new ParseNode("str_const", "\"" + lexeme + "\""));
				break;
			case "xml":
				ExpectToken("xml");
				node.Childs.Add(new ParseNode("xml", lexeme));
				break;
			case "numerical":
				ExpectToken("numerical");
				node.Childs.Add(new ParseNode("numerical", lexeme));
				break;
			case "id":
				ExpectToken("id");
				node.Childs.Add(new ParseNode("id", lexeme));
				ParseAdditionIdModifier(node);
				break;
			}
			parent.Childs.Add(node);
		}

		/// <summary>
		/// Returns null at the end of input, when there is no current token.
		/// </summary>
		private string Lexeme
		{
			get
			{
				ExpressionToken currentToken = reader.CurrentToken;
				if (currentToken == null)
				{
					return null;
				}
				return currentToken.Lexeme;
			}
		}
	}

	/// <summary>
	/// Reads characters from expr through a single position cursor. Each Get method either consumes
	/// matching text and returns true, or steps back with UngetChar and returns false. Stepping
	/// back moves one character only, so whitespace skipped before a failed match stays consumed.
	/// </summary>
	internal class ExpressionScanner
	{
		private const string DELIMITERS = "\t\n\r ";

		private const string SYMBOLCHARS = "_$";

		private const string UNARYOPS = "+-";

		private const string XMLCHARS = "/@:_ ";

		private int position;

		private string expr = string.Empty;

		public ExpressionScanner(string expression)
		{
			expr = expression;
			position = 0;
		}

		public bool GetChar(out char nextChar)
		{
			return GetChar(out nextChar, stripDelimiters: true);
		}

		/// <summary>
		/// Leading whitespace is skipped only when stripDelimiters is true. The inner loops pass
		/// false, so a token ends at the first whitespace.
		/// </summary>
		public bool GetChar(out char nextChar, bool stripDelimiters)
		{
			nextChar = '\0';
			if (stripDelimiters)
			{
				while (position < expr.Length && "\t\n\r ".IndexOf(expr[position]) >= 0)
				{
					position++;
				}
			}
			if (position >= expr.Length)
			{
				return false;
			}
			nextChar = expr[position++];
			return true;
		}

		/// <summary>
		/// Reads digits only, with no sign or decimal point. For example, "042x" gives 42 and
		/// leaves the cursor on "x".
		/// </summary>
		public bool GetNumeral(out double result)
		{
			result = double.NaN;
			StringBuilder stringBuilder = new StringBuilder();
			if (!GetChar(out var nextChar))
			{
				return false;
			}
			if (!char.IsDigit(nextChar))
			{
				UngetChar();
				return false;
			}
			stringBuilder.Append(nextChar);
			while (GetChar(out nextChar, stripDelimiters: false))
			{
				if (!char.IsDigit(nextChar))
				{
					UngetChar();
					break;
				}
				stringBuilder.Append(nextChar);
			}
			result = double.Parse(stringBuilder.ToString(), CultureInfo.InvariantCulture);
			return true;
		}

		public int CurrentPosition => position;

		/// <summary>
		/// Builds a number from an integer part, an optional fraction and an optional exponent, and
		/// returns false only when there is no leading digit.
		/// </summary>
		public bool GetNumber(out double number)
		{
			if (!GetNumeral(out number))
			{
				return false;
			}
			int zeroCount = 0;
			if (GetChar(out var nextChar, stripDelimiters: false))
			{
				if (nextChar == '.')
				{
					while (GetChar(out nextChar, stripDelimiters: false))
					{
						if (nextChar != '0')
						{
							UngetChar();
							break;
						}
						zeroCount++;
					}
					if (GetNumeral(out var result))
					{
						// The fraction is scaled by its digit count plus its leading zeros. For
						// "3.05", one zero is counted and the numeral 5 is read, so 5 times 10^-2
						// is added and gives 3.05.
						number += result * Math.Pow(10.0, -(result.ToString(CultureInfo.InvariantCulture).Length + zeroCount));
					}
				}
				else
				{
					UngetChar();
				}
			}
			if (GetChar(out nextChar, stripDelimiters: false))
			{
				// The exponent's sign is optional and defaults to plus. For example, "1.5e-2"
				// gives 1.5 times 10^-2, which is 0.015.
				if (char.ToLower(nextChar, CultureInfo.InvariantCulture) == 'e')
				{
					char c = '+';
					double result = 0.0;
					if (GetChar(out nextChar, stripDelimiters: false))
					{
						if ("+-".IndexOf(nextChar) >= 0)
						{
							c = nextChar;
						}
						else
						{
							UngetChar();
						}
					}
					if (!GetNumeral(out result))
					{
						// An "e" with no digits after it throws instead of being left unread.
						throw new Exception("Numeral expected after exponential sign('e')");
					}
					if (c == '-')
					{
						result = 0.0 - result;
					}
					number *= Math.Pow(10.0, result);
				}
				else
				{
					UngetChar();
				}
			}
			return true;
		}

		/// <summary>
		/// Identifiers start with a letter, "_" or "$", and GetSymbol continues them with letters,
		/// digits, "_" or "$".
		/// </summary>
		public static bool IsSymbolStartChar(char ch)
		{
			return char.IsLetter(ch) || "_$".IndexOf(ch) >= 0;
		}

		public bool GetSymbol(out string symbol)
		{
			StringBuilder stringBuilder = new StringBuilder();
			symbol = string.Empty;
			if (!GetChar(out var nextChar))
			{
				return false;
			}
			if (!IsSymbolStartChar(nextChar))
			{
				UngetChar();
				return false;
			}
			stringBuilder.Append(nextChar);
			while (GetChar(out nextChar, stripDelimiters: false))
			{
				if (!char.IsLetterOrDigit(nextChar) && "_$".IndexOf(nextChar) < 0)
				{
					UngetChar();
					break;
				}
				stringBuilder.Append(nextChar);
			}
			symbol = stringBuilder.ToString();
			return true;
		}

		/// <summary>
		/// Reads a double-quoted string and returns it without the quotes. A backslash before a
		/// quote gives a bare quote, and any other backslash pair is kept as both characters. Input
		/// that ends before the closing quote returns false.
		/// </summary>
		public bool GetString(out string result)
		{
			result = null;
			if (!GetChar(out var nextChar))
			{
				UngetChar();
				return false;
			}
			if (nextChar != '"')
			{
				UngetChar();
				return false;
			}
			bool escaped = false;
			StringBuilder stringBuilder = new StringBuilder();
			while (true)
			{
				if (!GetChar(out nextChar, stripDelimiters: false))
				{
					UngetChar();
					return false;
				}
				if (escaped)
				{
					if (nextChar != '"')
					{
						stringBuilder.Append('\\').Append(nextChar);
					}
					else
					{
						stringBuilder.Append(nextChar);
					}
					escaped = false;
				}
				else if (nextChar == '\\')
				{
					escaped = true;
				}
				else
				{
					if (nextChar == '"')
					{
						result = stringBuilder.ToString();
						return true;
					}
					stringBuilder.Append(nextChar);
				}
			}
		}

		/// <summary>
		/// Path characters include spaces, so a path run goes on across spaces until some other
		/// character appears.
		/// </summary>
		public bool GetXPath(out string xpath)
		{
			StringBuilder stringBuilder = new StringBuilder();
			xpath = string.Empty;
			if (!GetChar(out var nextChar))
			{
				return false;
			}
			if (!IsXpathChar(nextChar))
			{
				UngetChar();
				return false;
			}
			stringBuilder.Append(nextChar);
			while (GetChar(out nextChar, stripDelimiters: false))
			{
				if (!IsXpathChar(nextChar))
				{
					UngetChar();
					break;
				}
				stringBuilder.Append(nextChar);
			}
			xpath = stringBuilder.ToString();
			return true;
		}

		private static bool IsXpathChar(char a)
		{
			return char.IsLetterOrDigit(a) || "/@:_ ".IndexOf(a) >= 0;
		}

		/// <summary>
		/// Strips leading colons and then surrounding whitespace, so "::/a/b " becomes "/a/b". Null
		/// or empty input gives an empty string.
		/// </summary>
		internal static string TrimLeadingColons(string xpath)
		{
			if (string.IsNullOrEmpty(xpath))
			{
				return string.Empty;
			}
			return xpath.TrimStart(':').Trim();
		}

		/// <summary>
		/// Returns the text between braces with no nesting or escapes, so "{a b}" gives "a b". A
		/// missing closing brace returns false.
		/// </summary>
		public bool GetBracketedSymbol(out string result)
		{
			result = null;
			if (!GetChar(out var nextChar))
			{
				UngetChar();
				return false;
			}
			if (nextChar != '{')
			{
				UngetChar();
				return false;
			}
			StringBuilder stringBuilder = new StringBuilder();
			while (true)
			{
				if (!GetChar(out nextChar, stripDelimiters: false))
				{
					UngetChar();
					return false;
				}
				if (nextChar == '}')
				{
					result = stringBuilder.ToString();
					return true;
				}
				stringBuilder.Append(nextChar);
			}
		}

		public void UngetChar()
		{
			position--;
		}
	}

	/// <summary>
	/// Holds the message and, where known, the token where parsing failed.
	/// </summary>
	internal class ParseError
	{
		private ExpressionToken errorToken;

		private string message;

		public ExpressionToken ErrorToken
		{
			get
			{
				return errorToken;
			}
			set
			{
				errorToken = value;
			}
		}

		public string Message
		{
			get
			{
				return message;
			}
			set
			{
				message = value;
			}
		}

		public ParseError()
		{
		}

		/// <summary>
		/// Adds the token's details after the message only when a token is present. End-of-file
		/// errors carry no token.
		/// </summary>
		public override string ToString()
		{
			if (errorToken == null)
			{
				return message;
			}
			return message + " at " + errorToken.ToString();
		}
	}

	/// <summary>
	/// A lexical token holding its kind id, its source text and its character position.
	/// </summary>
	internal class ExpressionToken
	{
		private string tokenId;

		private string lexeme;

		private int position;

		public ExpressionToken()
		{
		}

		public string TokenId
		{
			get
			{
				return tokenId;
			}
			set
			{
				tokenId = value;
			}
		}

		public string Lexeme
		{
			get
			{
				return lexeme;
			}
			set
			{
				lexeme = value;
			}
		}

		public int Position
		{
			get
			{
				return position;
			}
			set
			{
				position = value;
			}
		}

		/// <summary>
		/// Gives multi-line text used inside ParseError's message.
		/// </summary>
		public override string ToString()
		{
			return "Token          " + TokenId + "\n  Lexeme         " + Lexeme + "\n  Char_position  " + Position.ToString(CultureInfo.CurrentCulture) + "\n  ";
		}
	}
}
