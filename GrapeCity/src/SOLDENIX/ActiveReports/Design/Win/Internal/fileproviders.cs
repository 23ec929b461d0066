/*
 * Provides VB-style code completion. List items render member signatures, descriptions and
 * override stubs in Visual Basic syntax. Two list sources create those items in full or brief
 * description mode. The completion engine subclass adjusts scope, type and namespace resolution
 * for VB. When the typed text inside a declaration ends with "Overrides", the engine widens the
 * scope to overridable members and hooks ClosePopup so that the chosen member's stub replaces the
 * current line.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Collections.Generic;
using VelneNo.Syntax;
using VelneNo.Syntax.Parsers;
using VelneNo.Syntax.CodeCompletion;
using GrapeCity.ActiveReports.Design;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	/// <summary>
	/// Completion entry whose text is built in VB syntax; fullDescription decides whether
	/// Description shows the whole signature or only the shortest useful text.
	/// </summary>
	internal class CompletionListItem : MemberListItemBase
	{
		public CompletionListItem()
		{
			fullDescription = true;
		}
		/// <summary>
		/// useFullDescription is true for FullDescriptionMemberList and false for BriefMemberList.
		/// </summary>
		public CompletionListItem(CompletionHost host, bool useFullDescription):base(host)
		{
			this.fullDescription = useFullDescription;
		}
		/// <summary>
		/// Builds "(a, b)" from Parameters, or an empty string with no parentheses when there are
		/// none. With methodCall true only bare names are emitted, as needed for the MyBase call
		/// inside a template. Otherwise a parameter with no preset Text is rendered from Qualifier
		/// and DataType, e.g. qualifier "ByVal", name "count", type "Integer" gives "ByVal count As
		/// Integer".
		/// </summary>
		protected virtual string GetParamText(bool printBold, bool methodCall)
		{
			string str=string.Empty;
			if (this.Parameters!=null)
			{
				for(int i=0;i<this.Parameters.Count;i++)
				{
					CompletionParameter dParam=(CompletionParameter)this.Parameters[i];
					string paramName=dParam.Name;
					if (!methodCall)
					{
						if (dParam.Text != string.Empty)
							paramName = dParam.Text;
						else
						{
							// Qualifier is lowercased and searched for each keyword as a
							// substring, so modifiers are found anywhere in it regardless of case.
							string param=dParam.Qualifier.ToLower();
							ParameterModifer modifier=dParam.Modifiers;
							if (param.IndexOf(VbLexerToken.ByVal.ToString().ToLower())>=0)
								modifier |= ParameterModifer.In;
							if (param.IndexOf(VbLexerToken.ByRef.ToString().ToLower())>=0)
								modifier |= ParameterModifer.Retval;
							if (param.IndexOf(VbLexerToken.Optional.ToString().ToLower())>=0)
								modifier |= ParameterModifer.Optional;
							string dype=dParam.DataType;
							if (dype != string.Empty)
							{
								// A trailing '&' on the type marks a by-reference parameter:
								// "String&" becomes "String" and forces ByRef.
								if (dype[dype.Length - 1] == '&')
								{
									dype = dype.Substring(0, dype.Length - 1);
									modifier |= ParameterModifer.Retval;
								}
								paramName = paramName + " " + VbLexerToken.As.ToString() + " " + dype;
							}
							// In is tested first, so ByVal wins if both ByVal and ByRef appear;
							// Optional then wraps the result, e.g. "[ByVal x As Integer]".
							if ((modifier & ParameterModifer.In) != 0)
								paramName = CompletionListItem.JoinWithSpace(VbLexerToken.ByVal.ToString(), paramName);
							else if ((modifier & ParameterModifer.Out) != 0 || (modifier & ParameterModifer.Retval) != 0)
								paramName = CompletionListItem.JoinWithSpace(VbLexerToken.ByRef.ToString(), paramName);
							if ((modifier & ParameterModifer.Optional) != 0)
								paramName = "[" + paramName + "]";
						}
					}
					// Only the parameter at CurrentParamIndex is wrapped in bold tags,
					// highlighting the argument being typed.
					if (printBold && i == this.CurrentParamIndex)
						paramName = Defaults.DefaultBoldTag + paramName + Defaults.DefaultBoldEndTag;
					str = str != string.Empty ? str + ", " + paramName : paramName;
				}
			}
			if (str != string.Empty)
				return "(" + str + ")";
			return str;
		}
		// Gets the method description (including parameters)
		protected virtual string Desc
		{
			get
			{
				// In brief mode descr starts empty, so it stays empty unless a parameter
				// description is returned below.
				string descr = fullDescription ? JoinWithSpace(Qualifier, DisplayText) : string.Empty;
				switch (MemberType)
				{
					case (int)CompletionMemberType.Method:
					case (int)CompletionMemberType.Property:
						// While an argument is being typed, a non-empty description of that
						// parameter replaces the whole signature text.
						if (this.Parameters != null && this.CurrentParamIndex >= 0 && this.CurrentParamIndex < this.Parameters.Count)
						{
							string paramDescr = ((CompletionParameter)Parameters[CurrentParamIndex]).Description;
							if (paramDescr != string.Empty)
								return paramDescr;
						}
						if(fullDescription)
							descr=JoinWithSpace(descr, this.ParamText);
						break;
				}
				if (fullDescription)
				{
					if (DataType != string.Empty)
						descr = descr + " " + VbLexerToken.As.ToString().ToLower() + " " + DataType;
					switch (MemberType)
					{
						case (int)CompletionMemberType.Method:
						case (int)CompletionMemberType.Property:
							// Appends the overload count through the MethodOverloads format string
							// when the member has other overloads.
							if (Overloads > 0)
								descr = JoinWithSpace(descr, string.Format(GrapeCity.ActiveReports.Design.Editor.StringConsts.MethodOverloads, Overloads));
							break;
					}
				}
				return descr;
			}
		}
		// Gets the sample code (wizard template) of the member
		public override string GetTemplate(bool useMyBase)
		{
			// With useMyBase false the qualifier loses its abstract or virtual keywords and gains
			// "overrides", e.g. "Public Overridable" becomes "Public overrides".
			string strQualif=string.Empty;
			if (!useMyBase)
			{				
				strQualif = RemoveStrings(this.Qualifier, new string[] {VbLexerToken.MustInherit.ToString(),VbLexerToken.MustOverride.ToString() ,VbLexerToken.Overridable.ToString(),"virtual"},false).Trim();
				string lower = VbLexerToken.Overrides.ToString().ToLower();
				if (strQualif.IndexOf(lower)<0)
					strQualif=CompletionListItem.JoinWithSpace(strQualif,lower);
			}
			string funcType=string.Empty;
			if (!useMyBase)
			{
				switch(this.MemberType)
				{
					case (int)CompletionMemberType.Method:
						// An empty or "void" (any case) return type makes a Sub; any other type
						// makes a Function with an As clause.
						if (this.DataType != string.Empty && string.Compare(this.DataType, "void", true) != 0)
							funcType=VbLexerToken.Function.ToString();
						else
							funcType=VbLexerToken.Sub.ToString();
						break;
					case (int)CompletionMemberType.Property:
						funcType=VbLexerToken.Property.ToString();
						break;
						
				}
			}
			// With useMyBase true, strQualif and funcType stay empty, so only the name, the
			// parameters and any As clause remain.
			string str=CompletionListItem.JoinWithSpace(new string[] {strQualif,funcType,Name})+GetParamText(false,false);
			if (this.DataType != string.Empty && string.Compare(this.DataType, "void", true) != 0)
				str = str + " " + VbLexerToken.As.ToString() + " " + this.DataType;
			if (!useMyBase)
			{
				switch(this.MemberType)
				{
					case (int)CompletionMemberType.Method:
						// A method stub puts the caret before a MyBase call that forwards the bare
						// argument names, then closes with "End Function" or "End Sub".
						str=str+"\r\n\t"+Defaults.DefaultCaretSymbol;
						str=str+VbLexerToken.MyBase.ToString()+"."+this.Name+GetParamText(false,true);
						str=str+"\r\n"+VbLexerToken.End.ToString()+" "+funcType;
						break;
					case (int)CompletionMemberType.Property:
						// Get and Set blocks are emitted only for the matching CanRead and
						// CanWrite attributes; the setter forwards "value" to MyBase.
						if ((Attributes & MemberAttribute.CanRead)!=0)
						{
							str=str+"\r\n\t"+VbLexerToken.Get.ToString();
							str=str+"\r\n\t"+Defaults.DefaultCaretSymbol;
							str=str+VbLexerToken.Return.ToString()+" "+VbLexerToken.MyBase.ToString()+"."+this.Name+GetParamText(false,true);
							str=str+"\r\n\t"+VbLexerToken.End.ToString()+" "+VbLexerToken.Get.ToString();
						}
						if ((Attributes & MemberAttribute.CanWrite)!=0)
						{
							str=str+"\r\n\t"+VbLexerToken.Set.ToString();
							str=str+"\r\n\t"+VbLexerToken.MyBase.ToString()+"."+this.Name+GetParamText(false,true)+"=value";
							str=str+"\r\n\t"+VbLexerToken.End.ToString()+" "+VbLexerToken.Set.ToString();
						}
						str=str+"\r\n"+VbLexerToken.End.ToString()+" "+funcType;
						break;
				}
			}
			return str;
		}
		public override string GetParamText(bool printBold)
		{
			string str = base.GetParamText(printBold);
			// Falls back to the VB rendering when the base returns null or empty; bold is used
			// only with no owner or an owner that uses HTML formatting.
			if (str == null || str == string.Empty)
				return this.GetParamText(printBold && (this.Owner == null || this.Owner.UseHtmlFormatting), false);
			return str;
		}
		public override string Description
		{
			get
			{
				// Members marked NoDescription skip Desc and show only the base description.
				if ((this.Attributes & MemberAttribute.NoDescription) == 0)
				{
					string descr = Desc;
					if (fullDescription)
					{
						if (base.Description != string.Empty)
							descr = descr + (this.Owner != null && this.Owner.UseHtmlFormatting ? Defaults.DefaultBrTag : "\r\n") + base.Description;
						return descr;
					}
					else
						return descr == string.Empty ? base.Description : descr;
				}
				return base.Description;
			}
		}
		private bool fullDescription;
	}
	/// <summary>
	/// List source whose items show full VB signatures.
	/// </summary>
	internal class FullDescriptionMemberList : DetailedCompletionSource
	{
		public override CompletionMember CreateListMember()
		{
			return new CompletionListItem(this, true);
		}
	}
	/// <summary>
	/// List source whose items show brief descriptions.
	/// </summary>
	internal class BriefMemberList : BriefCompletionSource
	{
		public override CompletionMember CreateListMember()
		{
			return new CompletionListItem(this, false);
		}
	}
	/// <summary>
	/// VB completion engine that tailors the base engine's scope, generic syntax, expression typing
	/// and namespace lookup.
	/// </summary>
	internal class VbMemberCompletion : CodeCompletionBase
	{
		public VbMemberCompletion(bool isShared, ParseTree declProvider)	: base(isShared, declProvider)
		{
		}
		protected override VelneNo.Syntax.CodeCompletionScope GetValidScope()
		{
			// Protected and Friend members are the ones offered by default.
			return CodeCompletionScope.Protected | CodeCompletionScope.Friend;
		}

		// Gets the ammendment for virtual functions in this language
		protected override string GetVirtualModifier()
		{
			return "overridable";
		}

		// Gets the method template (wizard) of the selected member and modifies the external code editor content
		protected virtual void CompleteBaseMember(object sender, CompletionEventArgs e)
		{
			if (e.Provider != null)
			{
				int selIndex = e.Provider.SelIndex;
				if (selIndex >= 0)
					if (selIndex < e.Provider.Count)
					{
						// The selected member's full override stub becomes the inserted text.
						CompletionMember member = e.Provider[selIndex] as CompletionMember;
						e.Text = member.GetTemplate(false);
						// Replaces from column 0 to int.MaxValue on the same line, so the whole
						// typed line, such as "Overrides ", gives way to the stub.
						e.StartPosition = new Point(0, e.StartPosition.Y);
						e.EndPosition = new Point(int.MaxValue, e.StartPosition.Y);
						e.UseFormat = true; // Enable proper format
					}
			}
		}

		protected override string GetGenericArgs(string typeList, bool isDeclaration, bool addQualifier)
		{
			// typeList "String" becomes "(Of String)"; isDeclaration and addQualifier have no
			// effect.
			return "(" + VbLexerToken.Of.ToString() + " " + typeList + ")";
		}
		protected override object GetExpressionType(Point memPoint, SyntaxNode2 member, SyntaxNode2 parent, out CodeCompletionScope scope, out object namespaceName, out object arrayType)
		{
			switch((NetNodeType)member.NodeType)
			{
				case NetNodeType.ThisAccessExpression:
					object retType = base.GetExpressionType(memPoint, member, parent, out scope,out namespaceName, out arrayType);
					// Me access adds Friend scope so that Friend members of the current type are
					// listed.
					scope = scope | CodeCompletionScope.Friend;
					return retType;
				case NetNodeType.InvocationExpression:
					if (member.HasChildren)
					{
						// The type of an invocation comes from its first child, the invoked
						// expression. If that is an array and not a namespace, the call is read as
						// element access, e.g. arr(0) gives the element type. Either way the scope
						// becomes Instance.
						object memType = GetExpressionType(member.ChildList[0].Position, member.ChildList[0], parent, out scope,out namespaceName, out arrayType);
						if (namespaceName == null && arrayType != null)
							memType = GetElementAccessType(memType, arrayType, parent);
						else if (namespaceName != null)
							memType = namespaceName;
						scope = CodeCompletionScope.Instance;
						return memType;
					}
					// An invocation with no children falls through to the base resolution.
					break;
				default: 
					break;
			}
			return base.GetExpressionType(memPoint, member, parent, out scope, out namespaceName, out arrayType);
		}
		#region Parser Overrides
		protected override string GetNodeDataType(SyntaxNode2 spec, SyntaxNode2 parent,ref Point pos, ref bool isArray)
		{
			// Returns the Type attribute text with "<Name>" added when a generic type name is
			// found, directly or under a leading QualifiedName child. Without a Type attribute it
			// returns empty, clears isArray and leaves pos unchanged.
			NodeAttribute typeAttr=spec.FindAttribute(NetNodeType.Type.ToString());
			isArray=false;
			if (typeAttr != null)
			{
				pos = typeAttr.Position;
				isArray = (spec.FindAttribute(NetNodeType.ArraySpecifier.ToString()) != null);
				SyntaxNode2 gen=spec.FindNode((int)VelneNo.Syntax.Parsers.SyntaxNodeKinds.GenericTypeName);
				if (gen == null && spec.HasChildren && spec.ChildList[0].NodeType == (int)VelneNo.Syntax.Parsers.SyntaxNodeKinds.QualifiedName)
					gen = spec.ChildList[0].FindNode((int)VelneNo.Syntax.Parsers.SyntaxNodeKinds.GenericTypeName);
				return typeAttr.Value.ToString()+(gen!=null ? "<"+gen.Name+">": string.Empty);
			}
			return string.Empty;
		}
		protected virtual void FillSubspace(CompletionHost members, string memNm)
		{
			// Only the first segment is kept, e.g. "Drawing.Imaging" becomes "Drawing".
			int pos=memNm.IndexOf('.');
			if (pos>=0)
				memNm=memNm.Substring(0,pos);
			if (memNm!=string.Empty && CanAddMember(members, MemberAttribute.None,memNm, (int)CompletionMemberType.Namespace,false))
				AddMember(members, memNm, (int)CompletionMemberType.Namespace).DataType = NamespaceConstants.NamespaceDataType;
		}

		//Completes the main namespace hierarchy with one-level subspaces
		protected override void FillNamespaceTypes(CompletionHost members, IList<IUsingEntry> itypes, IList<IUsingEntry> others)
		{
			base.FillNamespaceTypes(members, itypes, others);
			// For each namespace nested under an imported one (case-insensitive), the next segment
			// is added as a namespace entry. With import "System" and "System.Drawing.Imaging"
			// this gives "Drawing"; matching stops at the first import that fits.
			foreach(IUsingEntry ns in others)
			{
				string nsLower = ns.Namespace.ToLower();
				foreach(IUsingEntry itps in itypes)
					if (nsLower.StartsWith(itps.Namespace.ToLower()+"."))
					{
						FillSubspace(members, ns.Namespace.Substring(itps.Namespace.Length+1));
						break;
					}
			}
		}
		protected override object GetNamespace(string name, SyntaxNode2 parent, IList<IUsingEntry> usingList)
		{
			object retVal = base.GetNamespace(name, parent, usingList);
			if (retVal == null)
			{
				// When the base lookup fails, name is resolved as a direct child segment of a
				// visible namespace. With "System" visible, a using entry
				// "System.Drawing.Drawing2D" and name "drawing", it returns "System.Drawing",
				// cased as written in the using entry.
				foreach(IUsingEntry it in GetNamespaces(parent, false, true))
				{
					string nsLower = it.Namespace.ToLower();
					foreach(IUsingEntry itps in usingList)
						if (itps.Namespace.ToLower().StartsWith(nsLower+"."))
						{
							string subSpace = itps.Namespace.Substring(nsLower.Length+1);
							int pos = subSpace.IndexOf('.');
							if (pos >= 0)
								subSpace = subSpace.Substring(0, pos);
							if (string.Compare(subSpace, name, true) == 0)
								return new NamespaceEntry(it.Namespace+"."+subSpace, true);
						}
				}
			}
			return retVal;
		}

		//Checkes for special type qualifiers
		public override object GetSpecialMemberType(string expr, SyntaxNode2 parent,ref string typeName, ref Point typePos, ref Point namePosition, out VelneNo.Syntax.CodeCompletionScope scope)
		{
			object retVal = base.GetSpecialMemberType(expr, parent, ref typeName, ref typePos, ref namePosition, out scope);
			if (retVal == null)
			{
				// Inside a declaration reference, text ending in "overrides" (any case, trailing
				// spaces ignored) yields the enclosing declaration node. The scope then includes
				// Overrides, which FillMembers checks.
				if (DeclarationHelper.IsDeclarationReference(parent,false))
					if (expr.Trim().ToLower().EndsWith(VbLexerToken.Overrides.ToString().ToLower()))
					{
						scope = CodeCompletionScope.Instance | CodeCompletionScope.Protected | CodeCompletionScope.Overrides  | CodeCompletionScope.Friend;
						return DeclarationHelper.GetDeclarationNode(parent);
					}
			}
			return retVal;
		}
		public override void FillMembers(SyntaxNode2 parent, Point state, CompletionHost members, object target, string searchTag, VelneNo.Syntax.CodeCompletionScope scope, ref int objectState)
		{
			base.FillMembers(parent, state, members, target, searchTag, scope, ref objectState);
			if ((scope & CodeCompletionScope.Overrides) != 0)
				members.ClosePopup += new TextChangeEventHandler(CompleteBaseMember);
		}
		public static bool IsDeclarationNode(ref SyntaxNode2 node, bool nsParent)
		{
			// Walks up through TypeIdentifier nodes, and through Namespace nodes too when nsParent
			// is true, because && binds tighter than ||. It returns true at a type declaration or
			// an Implements/Inherits list. node is left at the node where the walk stopped, or
			// null.
			while (node != null)
			{
				switch ((NetNodeType)node.NodeType)
				{
					case NetNodeType.Class:
					case NetNodeType.Structure:
					case NetNodeType.Interface:
					case NetNodeType.Enum:
					case NetNodeType.MultiImplementsDec:
					case NetNodeType.MultiInheritsDec:
						return true;
				}
				if (nsParent && node.NodeType  == (int)NetNodeType.Namespace || node.NodeType == (int)SyntaxNodeKinds.TypeIdentifier)
					node=node.Parent;
				else
					break;
			}
			return false;
		}
		#endregion
	}
} 
