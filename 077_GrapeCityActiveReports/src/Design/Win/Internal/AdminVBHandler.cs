/*
 * Supplies Visual Basic code completion for the report script editor. List items render member
 * signatures, descriptions and override stubs in VB syntax, and the two list sources create those
 * items with full or short descriptions. The provider resolves expression types, data types,
 * namespaces and the text after an Overrides keyword. When FillMembers runs with the Overrides
 * scope, it subscribes CompleteBaseMember to the host's ClosePopup event, so choosing an item puts
 * the whole override stub from GetTemplate(false) on the current line. GetParamText is shared by
 * descriptions, templates and the generated MyBase calls.
 */
using System;
using System.Collections.Generic;



using System.Drawing;

using System.Windows.Forms;
using System.ComponentModel;
using System.ComponentModel.Design;


using VelneNo.Syntax;
using VelneNo.Syntax.Parsers;
using VelneNo.Syntax.CodeCompletion;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	/// <summary>
	/// Represents a Visual Basic member shown in the code completion list.
	/// </summary>
	internal class MemberListItem : CompletionMemberBase
	{
		/// <summary>
		/// True: Description combines the qualifier, name, parameters, type, overload count and
		/// base description. False: it shows only the current parameter's description, its own text
		/// or the base description.
		/// </summary>
		bool fullDescription = true;

		public MemberListItem()
		{
		}

		public MemberListItem(CompletionHost owner, bool fullDesc): base(owner)
		{
			this.fullDescription = fullDesc;
		}
		
		/// <summary>
		/// Builds "(p1, p2)", or an empty string when there are no parameters. paramsOnly yields
		/// bare names for the argument list of a MyBase call. currentOnly wraps the parameter at
		/// CurrentParamIndex in bold tags. Example: qualifier "ByVal", name x, DataType "Integer"
		/// gives "ByVal x As Integer".
		/// </summary>
		protected virtual string GetParamText(bool currentOnly, bool paramsOnly)
		{
			string paramText = string.Empty;
			if (Parameters != null)
			{
				for (int ind = 0; ind < Parameters.Count; ind ++)
				{
					ICodeParameter param = Parameters[ind];
					string text = param.Name;
					if (!paramsOnly)
					{
						// A non-empty Text is used verbatim, skipping all qualifier and type
						// handling below.
						if (param.Text != string.Empty)
						{
							text = param.Text;
						}
						else
						{
							// Qualifier keywords are matched case-insensitively as substrings.
							// ByVal sets In, and ByRef sets Retval, which the checks below render
							// as ByRef.
							string qualifier = param.Qualifier.ToLower();
							ParameterModifer paramMod = param.Modifiers;
							if (qualifier.IndexOf(VbLexerToken.ByVal.ToString().ToLower()) >= 0)
							{
								paramMod |= ParameterModifer.In;
							}
							if (qualifier.IndexOf(VbLexerToken.ByRef.ToString().ToLower()) >= 0)
							{
								paramMod |= ParameterModifer.Retval;
							}
							if (qualifier.IndexOf(VbLexerToken.Optional.ToString().ToLower()) >= 0)
							{
								paramMod |= ParameterModifer.Optional;
							}
							string dataType = param.DataType;
							if (dataType != string.Empty)
							{
								// A trailing '&' on the type marks a by-reference parameter.
								// Example: "String&" becomes "String" with Retval set, giving
								// "ByRef s As String".
								if (dataType[dataType.Length - 1] == '&')
								{
									dataType = dataType.Substring(0, dataType.Length - 1);
									paramMod |= ParameterModifer.Retval;
								}
								text += " " +  VbLexerToken.As.ToString() + " " + dataType;
							}
							// In is checked first, so a qualifier containing both ByVal and ByRef
							// renders as ByVal.
							if ((paramMod & ParameterModifer.In) != 0)
							{
								text = JoinWithSpace(VbLexerToken.ByVal.ToString(), text);
							}
							else
							if ((paramMod & ParameterModifer.Out) != 0 || (paramMod & ParameterModifer.Retval) != 0)
							{
								text = JoinWithSpace(VbLexerToken.ByRef.ToString(), text);
							}
							if ((paramMod & ParameterModifer.Optional) != 0)
							{
								// Optional parameters are bracketed, e.g. "[ByVal n As Integer]".
								text = "[" + text + "]";
							}
						}
					}
					if (currentOnly && ind == CurrentParamIndex)
					{
						text = LexDefaults.DefaultBoldTag + text + LexDefaults.DefaultBoldEndTag;
					}
					paramText = paramText != string.Empty ? paramText + ", " + text : text;
				}
			}
			// A parameterless member yields no "()", so callers can append the result
			// unconditionally.
			return (paramText != string.Empty ? "(" + paramText + ")" : paramText);	
		}

		/// <summary>
		/// For methods and properties with a valid CurrentParamIndex, a non-empty description of
		/// that parameter is returned alone. This replaces the whole signature while the user types
		/// arguments. Otherwise, in full mode, this builds "Qualifier DisplayText(params) as Type"
		/// plus an overload note when Overloads &gt; 0.
		/// </summary>
		protected virtual string Desc 
		{
			get
			{
				string res = fullDescription ? JoinWithSpace(new string[]{Qualifier, DisplayText}) : string.Empty;
				switch(MemberType)
				{
					case (int)NetNodeType.MethodDeclaration:
					case (int)NetNodeType.PropertyDeclaration:
						if (Parameters != null && CurrentParamIndex >= 0 && CurrentParamIndex < Parameters.Count)
						{
							string paramDesc = Parameters[CurrentParamIndex].Description;
							if (paramDesc != string.Empty)
								return paramDesc;
						}
						if (fullDescription)
							res = JoinWithSpace(res, this.ParamText);
						break;
				}
				if (fullDescription)
				{
					if (DataType != string.Empty)
					{
						// Appends the type with a lower-cased As keyword. This applies to every
						// member type, not only methods and properties.
						res += " " + VbLexerToken.As.ToString().ToLower() + " " + DataType;
					}
					switch(MemberType)
					{
						case (int)NetNodeType.MethodDeclaration:
						case (int)NetNodeType.PropertyDeclaration:
							if (Overloads > 0)
								res = JoinWithSpace(res, string.Format(Design.Editor.StringConsts.MethodOverloads, Overloads));
							break;
					}
				}
				return res;
			}
		}

		/// <summary>
		/// With useFormat true, returns only "Name(params) As Type". With false, builds a complete
		/// override stub: the qualifier loses MustInherit, MustOverride, Overridable and "virtual",
		/// and lower-case "overrides" is added unless already present.
		/// </summary>
		public override string GetTemplate(bool useFormat)
		{
			string code = string.Empty;
			if (!useFormat)
			{
				code = RemoveStrings(Qualifier, new string[]{VbLexerToken.MustInherit.ToString(), VbLexerToken.MustOverride.ToString(), VbLexerToken.Overridable.ToString(), "virtual"}, false).Trim();
				string overridable = VbLexerToken.Overrides.ToString().ToLower();
				if (code.IndexOf(overridable) < 0)
				{
					code = JoinWithSpace(code, overridable);
				}
			}
			string descriptor = string.Empty;
			if (!useFormat)
			{
				switch(MemberType)
				{
					case (int)NetNodeType.MethodDeclaration:
						// Uses Function when a return type exists and it is not "void" (compared
						// case-insensitively); otherwise uses Sub.
						descriptor = (DataType != string.Empty && String.Compare(DataType, "void", true) != 0 ? 
							VbLexerToken.Function.ToString() : VbLexerToken.Sub.ToString());
						break;
					case (int)NetNodeType.PropertyDeclaration:
						descriptor = VbLexerToken.Property.ToString();
						break;
				}
			}
			// JoinWithSpace joins the qualifier, keyword and name. The parameters are added with
			// their modifiers and types.
			string itemText = JoinWithSpace(new string[]{code, descriptor, Name}) + GetParamText(false, false);
			if (DataType != string.Empty && String.Compare(DataType, "void", true) != 0)
			{
				itemText += " " + VbLexerToken.As.ToString() + " " + DataType;
			}
			if (!useFormat)
			{
				switch(MemberType)
				{
					case (int)NetNodeType.MethodDeclaration:
						// The caret symbol marks where the cursor lands after insertion. The body
						// calls MyBase with the same parameter names, then closes with End plus
						// the keyword.
						itemText += "\r\n\t" + LexDefaults.DefaultCaretSymbol;
						itemText += VbLexerToken.MyBase.ToString() + "." + Name + GetParamText(false, true);
						itemText += "\r\n" + VbLexerToken.End.ToString() + " " + descriptor;
						break;
					case (int)NetNodeType.PropertyDeclaration:
						// The Get block is emitted only for readable properties and the Set block
						// only for writable ones. Each returns or assigns through MyBase with the
						// bare parameter names.
						if ((Attributes & MemberAttribute.CanRead) != 0)
						{
							itemText += "\r\n\t" + VbLexerToken.Get.ToString();
							itemText += "\r\n\t" + LexDefaults.DefaultCaretSymbol;
							itemText += VbLexerToken.Return.ToString() + " " + VbLexerToken.MyBase.ToString() + "." + Name + GetParamText(false, true);
							itemText += "\r\n\t" + VbLexerToken.End.ToString() + " " + VbLexerToken.Get.ToString();
						}
						if ((Attributes & MemberAttribute.CanWrite) != 0)
						{
							itemText += "\r\n\t" + VbLexerToken.Set.ToString();
							itemText += "\r\n\t" + VbLexerToken.MyBase.ToString() + "." + Name + GetParamText(false, true) + "=value";
							itemText += "\r\n\t" + VbLexerToken.End.ToString() + " " + VbLexerToken.Set.ToString();
						}
						itemText += "\r\n" + VbLexerToken.End.ToString() + " " + descriptor;
						break;
				}
			}
			return itemText;
		}

		/// <summary>
		/// Falls back to the local builder when the base returns null or empty. The flag passed is
		/// currentOnly, so the current parameter is bolded only when HTML is requested and the
		/// owner is absent or uses HTML formatting.
		/// </summary>
		public override string GetParamText(bool html)
		{
			string paramText = base.GetParamText(html);
			if (paramText == null || paramText == string.Empty)
			{
				return GetParamText(html && (Owner == null || Owner.UseHtmlFormatting), false);
			}
			return paramText;
		}

		/// <summary>
		/// NoDescription bypasses Desc entirely. In full mode, Desc and a non-empty base
		/// description are separated by a br tag when the owner formats HTML, or by CRLF otherwise.
		/// In short mode, Desc wins unless it is empty.
		/// </summary>
		public override string Description 
		{
			get
			{
				if ((Attributes & MemberAttribute.NoDescription) == 0)
				{
					string desc = Desc;
					if (fullDescription)
					{
						return base.Description != string.Empty ? 
							desc + (Owner != null && Owner.UseHtmlFormatting ? LexDefaults.DefaultBrTag : "\r\n") + base.Description :
							desc;
					}
					else
					{
						return desc != string.Empty ? 
							desc : base.Description;
					}
				}
				return base.Description;
			}
		}

    }

	/// <summary>
	/// Completion list that creates items with full descriptions.
	/// </summary>
	internal class DescribedListSource : DescribedListBase
	{
		public override ListMember CreateListMember()
		{
			// The list source passes itself as the owning CompletionHost, with full descriptions
			// enabled.
			return new MemberListItem((CompletionHost)this, true);
		}
	}

/// <summary>
/// Completion list that creates items with short descriptions.
/// </summary>
	internal class PlainListSource : FormattedSnippetText
	{
		public override ListMember CreateListMember()
		{
			// Same as the described source, but items show short descriptions.
			return new MemberListItem((CompletionHost)this, false);
		}
	}

/// <summary>
/// Provides Visual Basic code completion, including overridable base members.
/// </summary>
	internal class OverrideCompletionProvider : OverrideCompletionBase
	{
        /// <summary>
        /// Initializes a new OverrideCompletionProvider instance.
        /// </summary>
        /// <param name="selMember">Whether select the default member in intellisence window.</param>
        /// <param name="owner">The owner object.</param>
        public OverrideCompletionProvider(bool selMember, ILexNodeStack owner) : base(selMember, owner)
        {
        }

		protected override CodeCompletionScope GetValidScope()
		{
			// Members visible for overriding are the protected and Friend ones.
			return CodeCompletionScope.Protected | CodeCompletionScope.Friend;
		}

		protected override string GetVirtualModifier()
		{
			return VbLexerToken.Overridable.ToString().ToLower();
		}

		/// <summary>
		/// Handles ClosePopup and does nothing when there is no provider or the selection index is
		/// out of range. The replacement range runs from column 0 to Int32.MaxValue on the start
		/// line, so the whole line is replaced by the stub. UseFormat is set to true.
		/// </summary>
		protected virtual void CompleteBaseMember(object business, PopupCloseArgs args)
		{
			if (args.Provider != null)
			{
				int ind = args.Provider.SelIndex;
				if (ind >= 0 && ind < args.Provider.Count)
				{
					ListMember item = args.Provider[ind] as ListMember;
					args.Text = item.GetTemplate(false);
					args.StartPosition = new Point(0, args.StartPosition.Y);
					args.EndPosition = new Point(Int32.MaxValue, args.StartPosition.Y);
					args.UseFormat = true;
				}
			}
		}

		protected override string GetGenericArgs(string argsNames, bool isSpecialMember, bool isType)
		{
			// Uses VB generic syntax, e.g. "(Of T, U)", regardless of the flags.
			return "(" + VbLexerToken.Of.ToString() + " " + argsNames + ")";
		}

		protected override object GetExpressionType(Point offset, SyntaxNode exp, SyntaxNode rootNode, out CodeCompletionScope scope, out object exactly, out object elemArgs)
		{
			// Me access uses the base resolution plus Friend scope. An invocation takes the type
			// of its first child (the callee) and prefers the exact type. When no exact type is
			// available, element-access arguments resolve the element type. The scope becomes
			// Instance. Invocations without children fall through to the base.
			switch(exp.NodeType)
			{
				case (int)NetNodeType.ThisAccessExpression:
					object memberType = base.GetExpressionType (offset, exp, rootNode, out scope, out exactly, out elemArgs);
					scope = scope | CodeCompletionScope.Friend;
					return memberType;
				case (int)NetNodeType.InvocationExpression:
					if (exp.HasChildren)
					{
						object typeObject = GetExpressionType(exp.ChildList[0].Position, exp.ChildList[0], rootNode, out scope, out exactly, out elemArgs);
						if (exactly == null && elemArgs != null)
							typeObject = GetElementAccessType(typeObject, elemArgs, rootNode);
						else
						if (exactly != null)
							typeObject = exactly;
						scope = CodeCompletionScope.Instance;
						return typeObject;
					}
					break;
			}
			return base.GetExpressionType(offset, exp, rootNode, out scope, out exactly, out elemArgs);
		}

        /// <summary>
        /// Returns the Type attribute value plus "&lt;args&gt;" when a generic argument list is
        /// found on the node or on a leading QualifiedIdentifier child. position moves to the type
        /// attribute. Without a Type attribute, the result is empty and isArray is false.
        /// </summary>
        protected override string GetNodeDataType(SyntaxNode node, SyntaxNode rootNode, ref Point position, ref bool isArray)
        {
            IPositionedItem typeAttr = node.FindAttribute(NetNodeType.Type.ToString());
            isArray = false;
            if (typeAttr != null)
            {
                position = typeAttr.Position;
                isArray = node.FindAttribute(NetNodeType.ArraySpecifier.ToString()) != null;
                SyntaxNode argsNode = node.FindNode((int)NetNodeType.GenericArgumentList);
                if (argsNode == null && node.HasChildren && node.ChildList[0].NodeType == (int)NetNodeType.QualifiedIdentifier)
                {
                    argsNode = node.ChildList[0].FindNode((int)NetNodeType.GenericArgumentList);
                }
                return typeAttr.Value.ToString() + (argsNode != null ? "<" + argsNode.Name + ">" : string.Empty);
            }
            return string.Empty;
        }

		/// <summary>
		/// Adds only the first segment, e.g. "Drawing.Imaging" adds "Drawing", when CanAddMember
		/// allows it.
		/// </summary>
		protected virtual void FillSubspace(CompletionHost owner, string ns)
		{
			int ind = ns.IndexOf('.');
			if (ind >= 0)
				ns = ns.Substring(0, ind);
			if (ns != string.Empty && CanAddMember(owner, MemberAttribute.None, ns, (int)NetNodeType.NamespaceDeclaration, false))
			{
				AddMember(owner, ns, (int)NetNodeType.NamespaceDeclaration).DataType = MemberDataTypes.NamespaceDataType;
			}
		}

		/// <summary>
		/// For every known namespace lying under an imported one, adds the next segment as a
		/// namespace item. Example: importing "System" with "System.Drawing.Imaging" known adds
		/// "Drawing". The break handles each namespace at most once.
		/// </summary>
		protected override void FillNamespaceTypes(CompletionHost owner, IList<IUsingDirective> namespaces, IList<IUsingDirective> nsAll)
		{
			base.FillNamespaceTypes (owner, namespaces, nsAll);
			foreach (IUsingDirective nsAllInfo in nsAll)
			{
				string ns = nsAllInfo.Namespace.ToLower();
				foreach (IUsingDirective nsInfo in namespaces)
				{
					if (ns.StartsWith(nsInfo.Namespace.ToLower() + "."))
					{
						FillSubspace(owner, nsAllInfo.Namespace.Substring(nsInfo.Namespace.Length + 1));
						break;
					}
				}
			}
		}

		/// <summary>
		/// When the base cannot resolve a name, this tries it as a first sub-segment under a
		/// namespace from GetNamespaces. Example: "System" with "System.Drawing.Imaging" in the
		/// list and namespaceName "drawing" returns NamespaceReference("System.Drawing", true).
		/// </summary>
		protected override object GetNamespace(string namespaceName, SyntaxNode rootNode, IList<IUsingDirective> namespaces)
		{
			object ns = base.GetNamespace (namespaceName, rootNode, namespaces);
			if (ns == null)
			{
				foreach (IUsingDirective nsInfo in GetNamespaces(rootNode, false, true))
				{
					string nsName = nsInfo.Namespace.ToLower();
					foreach (IUsingDirective ns2Info in namespaces)
					{
						if (ns2Info.Namespace.ToLower().StartsWith(nsName + "."))
						{
							string subSpace = ns2Info.Namespace.Substring(nsName.Length + 1);
							int ind = subSpace.IndexOf('.');
							if (ind >= 0)
								subSpace = subSpace.Substring(0, ind);
							if (String.Compare(subSpace, namespaceName, true) == 0)
								return new NamespaceReference(nsInfo.Namespace + "." + subSpace, true);
						}
					}
				}
			}
			return ns;
		}

		public override object GetSpecialMemberType(string textBefore, SyntaxNode rootNode, ref string text, ref Point position, 
			ref Point endPosition, out CodeCompletionScope scope)
		{
			object type = base.GetSpecialMemberType(textBefore, rootNode, ref text, ref position,
				ref endPosition, out scope);
			// Only when the base finds nothing and the root is a declaration reference ending in
			// "overrides" (case-insensitive) does this return the declaration node. The Overrides
			// scope it sets later triggers the ClosePopup subscription in FillMembers.
			if (type == null)
			{
				if (DeclarationHelper.IsDeclarationReference(rootNode, false))
				{
					if (textBefore.Trim().ToLower().EndsWith(VbLexerToken.Overrides.ToString().ToLower()))
					{
						scope = CodeCompletionScope.Instance | CodeCompletionScope.Protected | CodeCompletionScope.Overrides | CodeCompletionScope.Friend;
						return DeclarationHelper.GetDeclarationNode(rootNode);
					}
				}
			}
			return type;
		}

		public override void FillMembers(SyntaxNode rootNode, Point position, CompletionHost owner, object type,
			string name, CodeCompletionScope scope, ref int parsedLine)
		{
			base.FillMembers(rootNode, position, owner, type, name, scope, ref parsedLine);
			if ((scope & CodeCompletionScope.Overrides) != 0)
			{
				owner.ClosePopup += new SelectionChangedHandler(CompleteBaseMember);
			}
		}

		/// <summary>
		/// Walks up through parents. Any field, method, property, event, delegate or constructor
		/// declaration returns true. A VariableDeclarator is passed through, and a Block is passed
		/// only when ignoreScope is true. Any other node returns false. On return, node is the node
		/// where the walk stopped, or null when the root was passed.
		/// </summary>
		public static bool IsDeclarationNode(ref SyntaxNode node, bool ignoreScope)
		{
			while (node != null)
			{
				switch(node.NodeType)
				{
					case (int)NetNodeType.FieldDeclaration:
					case (int)NetNodeType.MethodDeclaration:
					case (int)NetNodeType.PropertyDeclaration:
					case (int)NetNodeType.EventDeclaration:
					case (int)NetNodeType.DelegateDeclaration:
					case (int)NetNodeType.ConstructorDeclaration:
						return true;
					case (int)NetNodeType.Block:
						if (ignoreScope)
							break;
                        else
							return false;
					case (int)NetNodeType.VariableDeclarator:
						break;
					default:
						return false;
				}
				node = node.Parent;
			}
			return false;
		}
	}
}
