/*
 * Generates, as a Roslyn syntax tree, the designer half of a partial class from a root object
 * descriptor: one field per root property and a private InitializeComponent method that rebuilds
 * the object graph. BuildCompilationUnit first maps each root property's descriptor to
 * "this.<name>" in a dictionary, then the statement builders create fields and local variables,
 * wrap the work in ISupportInitialize BeginInit/EndInit calls, write each field's properties, and
 * finally set the root's own properties and events. That dictionary is shared and changed
 * throughout, recording the C# expression that names each created object so later references and
 * collection fills reuse it. Values are rendered as C# source text and parsed back with
 * SyntaxFactory.ParseStatement.
 */
using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.CSharp;
using Microsoft.CodeAnalysis.CSharp.Syntax;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;

namespace GrapeCity.ActiveReports.RoslynSerializer.Common.CSharp
{
    static class CSharpDesignerClassWriter
    {
        /// <summary>
        /// Builds namespace, then partial class, then members. TypeName must contain at least one
        /// dot: "Reports.Invoice" gives class "Invoice" in namespace "Reports", while a name
        /// without a dot makes the namespace Substring get length -1 and throw.
        /// </summary>
        public static CompilationUnitSyntax BuildCompilationUnit(RootObjectDescriptor obj, ResourceManagerType resourceManagerType)
        {
            var typeName = obj.TypeName.Substring(obj.TypeName.LastIndexOf('.') + 1);
            var docTrivia = SyntaxFactory.Trivia(GenerateDoc("Summary description for " + typeName + "."));
            var localVariables = new Dictionary<BaseDescriptor, string>();
            // Fields are emitted in name order, and each field's type is read from the property's
            // value as an ObjectDescriptor, so every root property is expected to hold an object
            // descriptor.
            var fields = obj.Properties.OrderBy(x => x.Name)
                .Select(p => SyntaxFactory.FieldDeclaration(
                                SyntaxFactory.VariableDeclaration(
                                    SyntaxFactory.IdentifierName((p.Value as ObjectDescriptor).TypeName))
                                .WithVariables(SyntaxFactory.SingletonSeparatedList<VariableDeclaratorSyntax>(
                                    SyntaxFactory.VariableDeclarator(
                                        SyntaxFactory.Identifier(p.Name)))))
                            .WithModifiers(
                                SyntaxFactory.TokenList(
                                            ConvertModifiers(p.Modifiers))))
                .Cast<MemberDeclarationSyntax>()
                .ToArray();
            // Registering each root object as "this.<name>" before the method is generated lets
            // later statements refer to these objects through their fields, and makes
            // InitializeObjects treat any of them in LocalVar mode as already declared.
            foreach (var prop in obj.Properties)
            {
                localVariables[prop.Value] = "this." + prop.Name;
            }
            var initComponentMethod = BuildInitializeComponentMethod(obj, localVariables, resourceManagerType);

            var cls = SyntaxFactory.ClassDeclaration(typeName)
                .AddModifiers(SyntaxFactory.Token(SyntaxKind.PartialKeyword))
                .AddMembers(fields)
                .AddMembers(initComponentMethod)
                .WithLeadingTrivia(SyntaxFactory.TriviaList(docTrivia));

            var namespaceName = obj.TypeName.Substring(0, obj.TypeName.LastIndexOf('.'));
            var compilationUnit = SyntaxFactory.CompilationUnit()
                .AddMembers(SyntaxFactory.NamespaceDeclaration(SyntaxFactory.IdentifierName(namespaceName))
                .AddMembers(cls));
            return compilationUnit;
        }

        /// <summary>
        /// Maps the flags to keywords in public, protected, internal order, so Protected|Internal
        /// yields "protected internal". When none of the three flags is set, including a zero
        /// value, the field is declared private.
        /// </summary>
        private static SyntaxToken[] ConvertModifiers(AccessModifiers argModifiers)
        {
            var result = new List<SyntaxToken>();
            if (argModifiers.HasFlag(AccessModifiers.Public))
            {
                result.Add(SyntaxFactory.Token(SyntaxKind.PublicKeyword));
            }
            if (argModifiers.HasFlag(AccessModifiers.Protected))
            {
                result.Add(SyntaxFactory.Token(SyntaxKind.ProtectedKeyword));
            }
            if (argModifiers.HasFlag(AccessModifiers.Internal))
            {
                result.Add(SyntaxFactory.Token(SyntaxKind.InternalKeyword));
            }
            if (result.Count == 0)
            {
                result.Add(SyntaxFactory.Token(SyntaxKind.PrivateKeyword));
            }
            return result.ToArray();
        }

        /// <summary>
        /// The embedded \n makes GenerateDoc emit this text as two summary lines.
        /// </summary>
        const string InitializeComponentCommentText = "Required method for Designer support - do not modify\nthe contents of this method with the code editor.";

        /// <summary>
        /// Builds a /// summary comment from an opening &lt;summary&gt; node, one XmlText node per
        /// '\n'-separated line of text, a closing &lt;/summary&gt; node and a trailing newline.
        /// Every text node carries its own /// exterior trivia, and each line is prefixed with one
        /// space.
        /// </summary>
        private static DocumentationCommentTriviaSyntax GenerateDoc(string text)
        {
            var lines = text.Split('\n');
            var nodes = new List<XmlNodeSyntax>();
            nodes.Add(SyntaxFactory.XmlText()
                .WithTextTokens(
                    SyntaxFactory.TokenList(
                        SyntaxFactory.XmlTextLiteral(
                            SyntaxFactory.TriviaList(
                                SyntaxFactory.DocumentationCommentExterior("///")),
                            " <summary>",
                            " <summary>",
                            SyntaxFactory.TriviaList()))));
            nodes.AddRange(lines.Select(line =>
                SyntaxFactory.XmlText()
                .WithTextTokens(
                    SyntaxFactory.TokenList(
                        SyntaxFactory.XmlTextLiteral(
                            SyntaxFactory.TriviaList(
                                SyntaxFactory.DocumentationCommentExterior("///")),
                            " " + line,
                            " " + line,
                            SyntaxFactory.TriviaList())))));
            nodes.Add(SyntaxFactory.XmlText()
                .WithTextTokens(
                    SyntaxFactory.TokenList(
                        SyntaxFactory.XmlTextLiteral(
                            SyntaxFactory.TriviaList(
                                SyntaxFactory.DocumentationCommentExterior("///")),
                            " </summary>",
                            " </summary>",
                            SyntaxFactory.TriviaList()))));
            nodes.Add(SyntaxFactory.XmlText()
                .WithTextTokens(SyntaxFactory.TokenList(
                    SyntaxFactory.XmlTextNewLine(
                        SyntaxFactory.TriviaList(),
                        Environment.NewLine,
                        Environment.NewLine,
                        SyntaxFactory.TriviaList()))));
            return SyntaxFactory.DocumentationCommentTrivia(
                SyntaxKind.MultiLineDocumentationCommentTrivia,
                SyntaxFactory.List(nodes.ToArray()));
        }

        /// <summary>
        /// Wraps the generated statement block in a private void InitializeComponent() and puts the
        /// designer doc comment in front of it.
        /// </summary>
        private static MethodDeclarationSyntax BuildInitializeComponentMethod(RootObjectDescriptor obj, Dictionary<BaseDescriptor, string> contextVariables, ResourceManagerType resourceManagerType)
        {
            return SyntaxFactory.MethodDeclaration(SyntaxFactory.PredefinedType(SyntaxFactory.Token(SyntaxKind.VoidKeyword)), "InitializeComponent")
                .WithModifiers(SyntaxFactory.TokenList(SyntaxFactory.Token(SyntaxKind.PrivateKeyword)))
                .WithBody(BuildInitializeComponentBody(obj, contextVariables, resourceManagerType))
                .WithLeadingTrivia(SyntaxFactory.TriviaList(SyntaxFactory.Trivia(GenerateDoc(InitializeComponentCommentText))));

        }

        private static BlockSyntax BuildInitializeComponentBody(RootObjectDescriptor obj, Dictionary<BaseDescriptor, string> contextVariables, ResourceManagerType resourceManagerType)
        {
            return SyntaxFactory.Block(
                GenerateInitializeComponentBlockStatements(obj, contextVariables, resourceManagerType));
        }

        /// <summary>
        /// Lowercases only the first character, using the invariant culture, so "TextBox" becomes
        /// "textBox". Null or empty input comes back unchanged.
        /// </summary>
        private static string ToCamelCase(string str)
        {
            if (!string.IsNullOrEmpty(str))
            {
                return string.Concat(char.ToLowerInvariant(str[0]).ToString(), str.Substring(1));
            }
            return str;
        }

        /// <summary>
        /// Emits the body in a fixed order: the resources local, object creation, BeginInit calls,
        /// per-field property setup, root properties and events, then EndInit calls. Every object
        /// must be constructed before any statement refers to it, and EndInit has to follow all
        /// assignments.
        /// </summary>
        private static StatementSyntax[] GenerateInitializeComponentBlockStatements(RootObjectDescriptor obj, Dictionary<BaseDescriptor, string> localVariables, ResourceManagerType resourceManagerType)
        {
            List<StatementSyntax> statements = new List<StatementSyntax>();
            var typeName = obj.TypeName.Substring(obj.TypeName.LastIndexOf('.') + 1);
            // Any other ResourceManagerType emits no resources local. The ApplyResources
            // statements written below for localized objects refer to this local by name.
            if (resourceManagerType == ResourceManagerType.ResourceManager)
            {
                statements.Add(SyntaxFactory.ParseStatement($"System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof({typeName}));"));
            }
            else if (resourceManagerType == ResourceManagerType.ComponentResourceManager)
            {
                statements.Add(SyntaxFactory.ParseStatement($"System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof({typeName}));"));
            }
            // Root properties that are plain properties or events. The query is lazy, so it is
            // evaluated again each time it is enumerated below.
            var directProps = obj.Properties.Where(x => x.Type == PropertyType.Property || x.Type == PropertyType.Event);

            // Creation covers both the root's own properties and those of its Base, in name order,
            // with duplicates and Metadata entries removed. Only object values create anything.
            var propArray = directProps.Union(obj.Base.Properties)
                .Where(x => x.Type != PropertyType.Metadata)
                .OrderBy(p => p.Name);

            foreach (Property prop in propArray)
            {
                if (prop.Value is ObjectDescriptor objProp)
                {
                    statements.AddRange(InitializeObjects(prop, objProp, localVariables));
                }
            }
            // Snapshot of every LocalVar-mode object registered so far. InitObjectProperty removes
            // an entry the first time it writes that object's properties, so each local object is
            // configured once, before the statement that first uses it.
            var localVarObjects = localVariables
                .Where(x => (x.Key as ObjectDescriptor) != null && ((ObjectDescriptor)x.Key).WritingMode == WritingModes.LocalVar)
                .ToDictionary(entry => entry.Key, entry => entry.Value);

            // BeginInit is called on each direct root property whose object supports
            // ISupportInitialize, before any of their properties are set.
            statements.AddRange(directProps
                .Where(p => (p.Value as ObjectDescriptor) != null && (p.Value as ObjectDescriptor).SupportInitialize)
                .Select(prop => (StatementSyntax)SyntaxFactory.ParseStatement("((System.ComponentModel.ISupportInitialize)(this." + prop.Name + ")).BeginInit();")));

            if (obj.Base.SupportInitialize)
            {
                statements.Add(SyntaxFactory.ParseStatement("((System.ComponentModel.ISupportInitialize)(this)).BeginInit();"));
            }

            // Only Field-mode objects get a section here. ApplyResources is written before the
            // explicit assignments, so those assignments run after it.
            foreach (var prop in directProps)
            {
                var objStatemens = new List<StatementSyntax>();
                if (prop.Value is ObjectDescriptor objProp && objProp.WritingMode == WritingModes.Field)
                {
                    if (objProp.Localized)
                    {
                        objStatemens.Add(SyntaxFactory.ParseStatement($"resources.ApplyResources(this.{prop.Name}, \"{prop.Name}\");"));
                    }
                    objStatemens.AddRange(InitObjectProperties("this." + prop.Name, objProp, localVariables, localVarObjects));
                }

                // The "// name" banner goes on the first statement of the section, and a field
                // with no statements gets no banner.
                if (objStatemens.Count > 0)
                {
                    objStatemens[0] = objStatemens[0].WithLeadingTrivia(BuildCodeCommentTrivia(prop.Name));
                    statements.AddRange(objStatemens);
                }
            }

            var comments = BuildCodeCommentTrivia(typeName);

            List<StatementSyntax> thisProps = new List<StatementSyntax>();
            // The root applies its resources under the key "$this".
            if (obj.Localized)
            {
                thisProps.Add(SyntaxFactory.ParseStatement($"resources.ApplyResources(this, \"$this\");"));
            }
            // Property values of the root's Base are written onto "this" before any event
            // subscriptions.
            foreach (Property prop in obj.Base.Properties.Where(x => x.Type == PropertyType.Property).OrderBy(x => x.Name))
            {
                thisProps.AddRange(InitObjectProperty("this", prop, localVariables, localVarObjects));
            }

            // Root events become "this.<event> += <handler>;", and a value BuildStatement cannot
            // render, such as a Field-mode object, is skipped. Because this loop sees only events,
            // assignOp is always "+=".
            foreach (var prop in obj.Base.Properties.Where(x => x.Type == PropertyType.Event).OrderBy(x => x.Name))
            {
                var eventRef = "this." + prop.Name;
                string handlerSource = BuildStatement(prop.Value);
                if (handlerSource == null)
                {
                    continue;
                }
                string assignOp = prop.Type == PropertyType.Property ? "=" : "+=";
                var statement = SyntaxFactory.ParseStatement(eventRef + " " + assignOp + " " + handlerSource + ";");
                thisProps.Add(statement);
            }
            if (thisProps.Count > 0)
            {
                thisProps[0] = thisProps[0].WithLeadingTrivia(comments);
            }
            statements.AddRange(thisProps);
            // EndInit is called, after all assignments, for every root property whose object
            // supports initialization, in the order of obj.Properties. The root's own EndInit
            // comes last.
            statements.AddRange(obj.Properties
                .Where(p => (p.Value as ObjectDescriptor) != null && (p.Value as ObjectDescriptor).SupportInitialize)
                .Select(prop => (StatementSyntax)SyntaxFactory.ParseStatement("((System.ComponentModel.ISupportInitialize)(this." + prop.Name + ")).EndInit();")));

            if (obj.Base.SupportInitialize)
            {
                statements.Add(SyntaxFactory.ParseStatement("((System.ComponentModel.ISupportInitialize)(this)).EndInit();"));
            }

            return statements.ToArray();
        }

        /// <summary>
        /// Renders a descriptor as a C# expression string, or as null when it has no expression
        /// form. Callers drop null results instead of emitting them.
        /// </summary>
        private static string BuildStatement(BaseDescriptor obj)
        {
            switch (obj)
            {
                case ConstDescriptor constValue:
                    return FormatValue(constValue.Value);
                case ObjectDescriptor objValue when objValue.WritingMode == WritingModes.Inline:
                    return BuildObjectCreation(objValue);
                case ObjectDescriptor objValue when objValue.WritingMode == WritingModes.LocalVar:
                    {
                        // A local object is referred to by its own Name, and an unnamed one yields
                        // null, so no assignment is written for it.
                        var localVarName = string.IsNullOrEmpty(objValue.Name) ? null : objValue.Name;
                        return localVarName;
                    }
                case MemberDescriptor member when member.MemberType == MemberTypes.Property:
                    // A property member may hold a comma-separated list of names, which becomes an
                    // OR of flags: owner "Ns.Outer+Anchor" with name "Top, Left" gives
                    // "Ns.Outer.Anchor.Top | Ns.Outer.Anchor.Left". The '+' that separates nested
                    // type names becomes '.', as C# requires.
                    return string.Join(" | ", member.Name.Split(',').Select(name => member.Owner.Replace('+', '.') + "." + name.Trim()));
                case MemberDescriptor member when member.MemberType == MemberTypes.Method:
                    // Method members become a call on the owner type, with each argument rendered
                    // recursively.
                    return member.Owner.Replace('+', '.') + "." + member.Name + "(" + string.Join(", ", member.Arguments.Select(x => BuildStatement(x))) + ")";
                default:
                    return null;
            }
        }

        /// <summary>
        /// Lazily yields assignments for an object's constant properties and, through WriteObject,
        /// statements for its child objects, addressing each by the dotted path from ownerName.
        /// Collections and other values yield nothing.
        /// </summary>
        private static IEnumerable<StatementSyntax> WriteObjectProperties(string ownerName, ObjectDescriptor objProp, Dictionary<BaseDescriptor, string> localVariables)
        {
            foreach (var p in objProp.Properties.OrderBy(x => x.Name))
            {
                if (p.Value is ConstDescriptor value)
                {
                    var v = FormatValue(value.Value);
                    yield return SyntaxFactory.ParseStatement(ownerName + "." + p.Name + " = " + v + ";");
                    continue;
                }

                if (p.Value is ObjectDescriptor childObj)
                {
                    var statements = WriteObject(ownerName + "." + p.Name, childObj, localVariables);
                    foreach (var statement in statements)
                    {
                        yield return statement;
                    }
                }
            }
        }

        /// <summary>
        /// Lazily yields statements that give ownerName its value according to the object's writing
        /// mode. Content writes the object's properties onto the owner path, LocalVar sets
        /// constants on the registered variable and then assigns that variable, and Inline assigns
        /// a new-expression. Other modes yield nothing.
        /// </summary>
        private static IEnumerable<StatementSyntax> WriteObject(string ownerName, ObjectDescriptor obj, Dictionary<BaseDescriptor, string> localVariables)
        {
            if (obj.WritingMode == WritingModes.Content)
            {
                var statements = WriteObjectProperties(ownerName, obj, localVariables);
                foreach (var statement in statements)
                {
                    yield return statement;
                }
            }
            else if (obj.WritingMode == WritingModes.LocalVar)
            {
                // The object must already be registered in localVariables, otherwise the indexer
                // throws KeyNotFoundException.
                string varName = localVariables[obj];
                foreach (var p in obj.Properties.OrderBy(x => x.Name))
                {
                    if (p.Value is ConstDescriptor value)
                    {
                        var v = FormatValue(value.Value);
                        yield return SyntaxFactory.ParseStatement(varName + "." + p.Name + " = " + v + ";");
                    }
                }

                if (varName != null)
                {
                    yield return SyntaxFactory.ParseStatement(ownerName + " = " + varName + ";");
                }
            }
            else if (obj.WritingMode == WritingModes.Inline)
            {
                var objCreation = BuildObjectCreation(obj);
                yield return SyntaxFactory.ParseStatement(ownerName + " = " + objCreation + ";");
            }
        }

        /// <summary>
        /// Produces the three-line "//", "// name", "//" banner placed above a group of statements.
        /// </summary>
        private static SyntaxTriviaList BuildCodeCommentTrivia(string typeName)
        {
            return SyntaxFactory.TriviaList(
                   SyntaxFactory.Comment("// "),
                   SyntaxFactory.Comment("// " + typeName),
                   SyntaxFactory.Comment("// "));

        }

        /// <summary>
        /// Renders each item as an expression: Field objects by their registered name, LocalVar
        /// objects by their registered name or else their own Name, Inline objects as
        /// new-expressions, and constants through FormatValue. Items with no form are dropped.
        /// </summary>
        private static IEnumerable<StatementSyntax> BuildCollectionFilling(CollectionDescriptor collectionDescriptor, string owner, Dictionary<BaseDescriptor, string> varNames)
        {
            // A Field object missing from varNames makes the indexer throw.
            var formattedValues = collectionDescriptor.Values.Select(item =>
                (item is ObjectDescriptor descr) ? (descr.WritingMode == WritingModes.Field ? varNames[descr] : (descr.WritingMode == WritingModes.LocalVar ? (varNames.TryGetValue(descr, out var localName) ? localName : descr.Name) : (descr.WritingMode == WritingModes.Inline ? BuildObjectCreation(descr) : null))) :
                (item is ConstDescriptor constValue ? FormatValue(constValue.Value) : null)
                ).Where(x => x != null).ToArray();
            // Add mode emits one Add call per item, lazily. AddRange emits a single call with an
            // ItemType array, even when the array is empty, and any other mode emits nothing.
            if (collectionDescriptor.WritingMode == CollectionWritingModes.Add)
            {
                return formattedValues.Select(formattedValue =>
                    SyntaxFactory.ParseStatement(owner + ".Add(" + formattedValue + ");"));
            }
            else if (collectionDescriptor.WritingMode == CollectionWritingModes.AddRange)
            {
                return new[] {
                    SyntaxFactory.ParseStatement(owner + ".AddRange(new " + collectionDescriptor.ItemType + "[] { " + string.Join(", ", formattedValues) + " });")
                };
            }
            else
            {
                return Array.Empty<StatementSyntax>();
            }
        }

        /// <summary>
        /// Builds "new Type(a,b)", with each constructor argument rendered by BuildStatement.
        /// </summary>
        private static string BuildObjectCreation(ObjectDescriptor inlineObj)
        {
            return "new " + inlineObj.TypeName + "(" + string.Join(",", inlineObj.ConstructorArguments.Select(x => BuildStatement(x))) + ")";
        }

        /// <summary>
        /// Backslashes are doubled first, so the backslashes added for \r, \n, \t and quotes are
        /// not doubled again. For example, a"b followed by a newline becomes "a\"b\n" inside
        /// quotes.
        /// </summary>
        private static string FormatString(string value)
        {
            return "\"" + value.Replace("\\", "\\\\").Replace("\r", @"\r").Replace("\n", @"\n").Replace("\t", @"\t").Replace("\"", @"\""") + "\"";
        }

        /// <summary>
        /// Turns a constant into a C# literal. Numbers use the invariant culture, so 1.5f is
        /// written 1.5F on any machine, the F, L and M suffixes keep the literal's type, and bytes
        /// get a (byte) cast. Doubles use the round-trip "R" format.
        /// </summary>
        private static string FormatValue(object value)
        {
            if (value == null)
            {
                return "null";
            }

            switch (value)
            {
                case string s:
                    return FormatString(s);
                case float f:
                    return f.ToString(CultureInfo.InvariantCulture) + "F";
                case long l:
                    return l.ToString(CultureInfo.InvariantCulture) + "L";
                case bool b:
                    return b ? "true" : "false";
                // Enums are written as Full.Type.Name.Value, with the nested-type '+' turned into
                // '.'. This case comes before byte, so a byte-based enum is still written by name.
                case Enum e:
                    return string.Format("{0}.{1}", e.GetType().FullName.Replace('+', '.'), value);
                case byte @byte:
                    return $"(byte){@byte}";
                case double d:
                    return d.ToString("R", CultureInfo.InvariantCulture);
                case decimal m:
                    return m.ToString(CultureInfo.InvariantCulture) + "M";
                // Other types, such as int, fall back to ToString().
                default:
                    return value.ToString();
            }
        }

        /// <summary>
        /// Collects creation statements for an object and, recursively, for LocalVar objects among
        /// its properties and collection items. Field mode writes "this.&lt;name&gt; = new Type();"
        /// without constructor arguments. A LocalVar object already in localVariables returns an
        /// empty list at once, skipping its children too, so a shared object is declared only once.
        /// </summary>
        private static List<StatementSyntax> InitializeObjects(Property prop, ObjectDescriptor objProp, Dictionary<BaseDescriptor, string> localVariables)
        {
            List<StatementSyntax> statements = new List<StatementSyntax>();
            if (objProp.WritingMode == WritingModes.Field)
            {
                statements.Add(SyntaxFactory.ParseStatement($"this.{prop.Name} = new {objProp.TypeName}();"));
            }
            else if (objProp.WritingMode == WritingModes.LocalVar)
            {
                if (localVariables.ContainsKey(objProp))
                {
                    return statements;
                }
                else
                {
                    // GetLocalVariableName registers the name before the recursion below, which is
                    // what stops a second visit from declaring the variable again.
                    var varName = GetLocalVariableName(objProp, localVariables);

                    // Constructor arguments that are not constants are written as null.
                    StatementSyntax localVarDecl = SyntaxFactory.ParseStatement($"{objProp.TypeName} {varName} = new {objProp.TypeName}({string.Join(",", objProp.ConstructorArguments.Select(x => FormatValue((x as ConstDescriptor)?.Value)))});");
                    statements.Add(localVarDecl);
                }
            }

            foreach (var p in objProp.Properties.OrderBy(p => p.Name))
            {
                if (p.Value is CollectionDescriptor coll)
                {
                    foreach (var item in coll.Values)
                    {
                        if (IsPropertyValueLocalObj(item))
                        {
                            statements.AddRange(InitializeObjects(p, (ObjectDescriptor)item, localVariables));
                        }
                    }
                }

                if (IsPropertyValueLocalObj(p.Value))
                {
                    statements.AddRange(InitializeObjects(p, (ObjectDescriptor)p.Value, localVariables));
                }
            }
            return statements;
        }

        /// <summary>
        /// True only for an ObjectDescriptor in LocalVar mode.
        /// </summary>
        private static bool IsPropertyValueLocalObj(BaseDescriptor propValue)
        {
            if (!(propValue is ObjectDescriptor objDesc))
            {
                return false;
            }
            if (objDesc.WritingMode != WritingModes.LocalVar)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Returns and records the variable name for a local object. A non-empty Name is used as
        /// is, with no check for clashes. Otherwise the short type name is camel-cased and numbered
        /// from 1 up to the first unused name: for "Ns.TextBox" with "textBox1" taken, the result
        /// is "textBox2".
        /// </summary>
        private static string GetLocalVariableName(ObjectDescriptor objDesc, Dictionary<BaseDescriptor, string> localVariables)
        {
            if (! string.IsNullOrEmpty(objDesc.Name))
            {
                if (!localVariables.ContainsKey(objDesc))
                {
                    localVariables.Add(objDesc, objDesc.Name);
                }
                return objDesc.Name;
            }
            else
            {
                var typeName = ToCamelCase(objDesc.TypeName.Substring(objDesc.TypeName.LastIndexOf('.') + 1));
                int index = 1;
                var nextVarName = typeName + index.ToString();
                while (localVariables.ContainsValue(nextVarName))
                {
                    ++index;
                    nextVarName = typeName + index.ToString();
                }
                // Add throws if objDesc is already a key; InitializeObjects checks ContainsKey
                // before calling here.
                localVariables.Add(objDesc, nextVarName);
                return nextVarName;
            }
        }

        /// <summary>
        /// Writes every property of the object except Resource and Metadata ones. The sort key puts
        /// '0' before property names and '1' before all others, so property assignments come before
        /// event subscriptions, each group in name order: Text ("0Text") comes before Click
        /// ("1Click").
        /// </summary>
        private static List<StatementSyntax> InitObjectProperties(string objName, ObjectDescriptor objProp, Dictionary<BaseDescriptor, string> localVariables, Dictionary<BaseDescriptor, string> pendingInit)
        {
            List<StatementSyntax> statements = new List<StatementSyntax>();

            foreach (Property prop in objProp.Properties.Where(x => x.Type != PropertyType.Resource && x.Type != PropertyType.Metadata).OrderBy(x => $"{(x.Type == PropertyType.Property ? '0' : '1')}{x.Name}"))
            {
                statements.AddRange(InitObjectProperty(objName, prop, localVariables, pendingInit));
            }
            return statements;
        }

        /// <summary>
        /// Emits the statements for one property of objName, addressed as objName.&lt;name&gt;.
        /// </summary>
        private static List<StatementSyntax> InitObjectProperty(string objName, Property prop, Dictionary<BaseDescriptor, string> localVariables, Dictionary<BaseDescriptor, string> pendingInit)
        {
            var statements = new List<StatementSyntax>();
            var varAccess = objName + "." + prop.Name;
            switch (prop.Value)
            {
                case CollectionDescriptor collProp:
                    // Pending local objects among the items are configured before the collection
                    // is filled, so they are complete when added. Each is removed from pendingInit
                    // first, so a second reference or a cycle does not write it again.
                    var initObjects = collProp.Values.Where(x => (x is ObjectDescriptor objDesc) && objDesc.WritingMode == WritingModes.LocalVar && pendingInit.ContainsKey(x));
                    //prevent processing if the item is processed
                    foreach (ObjectDescriptor objDesc in initObjects)
                    {
                        pendingInit.Remove(objDesc);
                        statements.AddRange(InitObjectProperties(objDesc.Name, objDesc, localVariables, pendingInit));
                    }

                    statements.AddRange(BuildCollectionFilling(collProp, varAccess, localVariables));
                    break;
                // A Content object has no value of its own, so its properties are written onto the
                // nested path, such as this.label1.Font.<name>.
                case ObjectDescriptor objProp when objProp.WritingMode == WritingModes.Content:
                    statements.AddRange(InitObjectProperties(varAccess, objProp, localVariables, pendingInit));
                    break;
                case ConstDescriptor constProp:
                    statements.Add(SyntaxFactory.ParseStatement($"{varAccess} = {FormatValue(constProp.Value)};"));
                    break;
                default:
                    // A pending local object gets its properties written just before it is
                    // assigned.
                    if (prop.Value is ObjectDescriptor objDesc2 && objDesc2.WritingMode == WritingModes.LocalVar)
                    {
                        if (pendingInit.Remove(objDesc2))
                        {
                            statements.AddRange(InitObjectProperties(objDesc2.Name, objDesc2, localVariables, pendingInit));
                        }
                    }
                    // Field-mode objects and other values with no expression form are not
                    // assigned. Property-type entries use "=", and all others use "+=", which is
                    // how events are subscribed.
                    var valueStatement = BuildStatement(prop.Value);
                    if (valueStatement != null)
                    {
                        var assignOp = prop.Type == PropertyType.Property ? "=" : "+=";
                        var statement = SyntaxFactory.ParseStatement(varAccess + " " + assignOp + " " + valueStatement + ";");
                        statements.Add(statement);
                    }
                    break;
            }
            return statements;
        }
    }
}
