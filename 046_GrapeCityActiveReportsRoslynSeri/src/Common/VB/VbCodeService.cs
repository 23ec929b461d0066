/*
 * Reads and edits Visual Basic source with Roslyn: it lists the Sub methods of a named class,
 * appends empty handler Subs, and adds or removes entries in a method's Handles clause so the code
 * matches a wanted set of event bindings. Type names move between VB keywords and .NET full names
 * through TypesMap and its inverse BackwardTypesMap, so GetMethods reports parameters as full
 * names and AddEmptyMethod writes them back as keywords. UpdateEvents compares the Handles entries
 * gathered by GetEvents with the wanted events and rewrites at most one method statement per call
 * through AddHandler or RemoveHandler. Every operation reparses the given text and returns new
 * text; no tree is kept between calls.
 */
using System;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.VisualBasic;
using Microsoft.CodeAnalysis.VisualBasic.Syntax;
using VBSyntaxKind = Microsoft.CodeAnalysis.VisualBasic.SyntaxKind;

namespace GrapeCity.ActiveReports.RoslynSerializer.Common.VB
{
    /// <summary>
    /// Holds no instance state; every member reads only the static maps or its arguments, so the
    /// shared Instance can serve all callers.
    /// </summary>
    internal class VbCodeService : ICodeService
    {
        public static VbCodeService Instance { get; } = new VbCodeService();

        /// <summary>
        /// Lookups use the invariant culture with CompareOptions.None, so they are case-sensitive:
        /// "Integer" maps to "System.Int32", while "integer" is not found and GetTypeName returns
        /// it unchanged.
        /// </summary>
        private static readonly Dictionary<string, string> TypesMap =
            new Dictionary<string, string>(CultureInfo.InvariantCulture.CompareInfo.GetStringComparer(CompareOptions.None))
            {
                {"Void", typeof(void).FullName},
                {"Boolean", typeof(bool).FullName},
                {"Byte", typeof(byte).FullName},
                {"Sbyte", typeof(sbyte).FullName},
                {"Char", typeof(char).FullName},
                {"Decimal", typeof(decimal).FullName},
                {"Double", typeof(double).FullName},
                {"Single", typeof(float).FullName},
                {"Integer", typeof(int).FullName},
                {"UInteger", typeof(uint).FullName},
                {"Long", typeof(long).FullName},
                {"Ulong", typeof(ulong).FullName},
                {"Object", typeof(object).FullName},
                {"Short", typeof(short).FullName},
                {"UShort", typeof(ushort).FullName},
                {"String", typeof(string).FullName}
            };

        /// <summary>
        /// Has no "Void" or "Object" entry, so GetTypeCode returns TypeCode.Empty for those names
        /// rather than TypeCode.Object.
        /// </summary>
        private static readonly Dictionary<string, TypeCode> TypeCodesMap =
           new Dictionary<string, TypeCode>(CultureInfo.InvariantCulture.CompareInfo.GetStringComparer(CompareOptions.None))
           {
                {"Boolean", TypeCode.Boolean},
                {"Byte", TypeCode.Byte},
                {"Sbyte", TypeCode.SByte},
                {"Char", TypeCode.Char},
                {"Decimal", TypeCode.Decimal},
                {"Double", TypeCode.Double},
                {"Single", TypeCode.Single},
                {"Integer", TypeCode.Int32},
                {"UInteger", TypeCode.UInt32},
                {"Long", TypeCode.Int64},
                {"Ulong", TypeCode.UInt64},
                {"Short", TypeCode.Int16},
                {"UShort", TypeCode.UInt16},
                {"String", TypeCode.String},
           };

        /// <summary>
        /// Keyed by the Roslyn kind of a predefined-type keyword; unlike TypesMap it also covers
        /// Date, mapped to DateTime.
        /// </summary>
        private static readonly Dictionary<VBSyntaxKind, Type> PredefinedConversionTypesMap = new Dictionary<VBSyntaxKind, Type>
        {
            { VBSyntaxKind.BooleanKeyword, typeof(bool) },
            { VBSyntaxKind.ByteKeyword, typeof(byte) },
            { VBSyntaxKind.CharKeyword, typeof(char) },
            { VBSyntaxKind.DateKeyword, typeof(DateTime) },
            { VBSyntaxKind.DecimalKeyword, typeof(decimal) },
            { VBSyntaxKind.DoubleKeyword, typeof(double) },
            { VBSyntaxKind.IntegerKeyword, typeof(int) },
            { VBSyntaxKind.LongKeyword, typeof(long) },
            { VBSyntaxKind.ObjectKeyword, typeof(object) },
            { VBSyntaxKind.SByteKeyword, typeof(sbyte) },
            { VBSyntaxKind.ShortKeyword, typeof(short) },
            { VBSyntaxKind.SingleKeyword, typeof(float) },
            { VBSyntaxKind.StringKeyword, typeof(string) },
            { VBSyntaxKind.UIntegerKeyword, typeof(uint) },
            { VBSyntaxKind.ULongKeyword, typeof(ulong) },
            { VBSyntaxKind.UShortKeyword, typeof(ushort) },
        };

        /// <summary>
        /// Inverse of TypesMap, built once with the default ordinal comparer; this works because
        /// every full name in TypesMap is distinct. For example, "System.Single" maps back to
        /// "Single".
        /// </summary>
        private static readonly Dictionary<string, string> BackwardTypesMap = TypesMap
            .ToDictionary(x => x.Value, x => x.Key);

        public static Type GetConversionType(VBSyntaxKind conversionKeyword)
        {
            // Any keyword kind outside the map yields typeof(string) instead of failing.
            return PredefinedConversionTypesMap.TryGetValue(conversionKeyword, out var type)
                ? type
                : typeof(string);
        }

        public static TypeCode GetTypeCode(string syntaxName)
        {
            return TypeCodesMap.TryGetValue(syntaxName, out var code) ? code : TypeCode.Empty;
        }

        /// <summary>
        /// Names outside TypesMap, such as a user type "EventArgs", pass through exactly as
        /// written.
        /// </summary>
        private string GetTypeName(string syntaxName)
        {
            return TypesMap.TryGetValue(syntaxName, out var typeName) ? typeName : syntaxName;
        }

        /// <summary>
        /// Full names with no VB keyword here, such as "System.DateTime", are returned as given.
        /// </summary>
        public string PutTypeName(string typeName)
        {
            return BackwardTypesMap.TryGetValue(typeName, out var syntaxName) ? syntaxName : typeName;
        }

        public bool ValidateMethodName(string handlerName)
        {
            // A new VB CodeDom provider is created on each call, and the name is judged by that
            // provider's identifier rules.
            CodeDomProvider provider = CodeDomProvider.CreateProvider("VisualBasic");
            return provider.IsValidIdentifier(handlerName);
        }

        /// <summary>
        /// Finds the first class whose identifier matches className anywhere in the parsed text and
        /// returns its Sub methods with zero-based positions. Only direct members are scanned, so
        /// Subs in nested classes are not included.
        /// </summary>
        public MethodDeclaration[] GetMethods(string code, string className)
        {
            var mainPart = SyntaxFactory.ParseSyntaxTree(code)
                .GetCompilationUnitRoot()
                .DescendantNodes()
                .OfType<ClassBlockSyntax>()
                .FirstOrDefault(x => x.ClassStatement.Identifier.ValueText == className);
            // A missing class gives an empty array, not null.
            if (mainPart == null)
                return Array.Empty<MethodDeclaration>();

            var methods = mainPart.Members.OfType<MethodBlockSyntax>().ToArray();
            var list = new List<MethodDeclaration>();
            foreach (var method in methods)
            {
                // GetLocation covers the node's span without leading trivia, so the position is
                // that of the block's first token; both line and character are zero-based.
                var span = method.GetLocation().GetLineSpan();
                var rowNumber = span.StartLinePosition.Line;
                var columnNumber = span.StartLinePosition.Character;
                var methodStatement = method.BlockStatement as MethodStatementSyntax;
                // Function blocks carry a FunctionStatement kind and are skipped, which is why
                // ReturnType can always be void.
                if (methodStatement != null && method.BlockStatement.Kind() == VBSyntaxKind.SubStatement)
                {
                    // Parameter types come from the As clause text mapped to full names, so
                    // "sender As Object" becomes type "System.Object" with name "sender".
                    var methodDeclaration = new MethodDeclaration
                    {
                        Name = methodStatement.Identifier.Text,
                        ReturnType = typeof(void).FullName,
                        Parameters = methodStatement.ParameterList.Parameters.Select(x => new MethodParameter
                        {
                            Type = GetTypeName(x.AsClause.Type.GetText().ToString()),
                            Name = x.Identifier.GetText().ToString(),
                        }).ToArray(),
                        RowNumber = rowNumber,
                        ColumnNumber = columnNumber
                    };

                    list.Add(methodDeclaration);
                }
            }

            return list.ToArray();
        }

        /// <summary>
        /// Maps each Handles entry text, such as "MyBase.ReportStart" or "Detail1.Format", to the
        /// names of the methods that handle it. DescendantNodes also reaches methods of nested
        /// classes. A null class gives an empty dictionary.
        /// </summary>
        public static Dictionary<string, List<string>> GetEvents(ClassBlockSyntax mainPart)
        {
            var events = new Dictionary<string, List<string>>();
            if (mainPart != null)
            {

                // Keeps only method statements that have a Handles clause with at least one entry;
                // both Sub and Function statements qualify.
                var methods = mainPart.DescendantNodes().OfType<MethodBlockSyntax>().Where(x =>
                {
                    var statementSyntax = x.BlockStatement as MethodStatementSyntax;
                    return statementSyntax != null
                           && statementSyntax.HandlesClause != null
                           && statementSyntax.HandlesClause.Events.Count > 0;
                });

                foreach (var method in methods)
                {
                    var methodStatement = (MethodStatementSyntax)method.BlockStatement;
                    var enumerator = methodStatement.HandlesClause.Events.GetEnumerator();
                    while (enumerator.MoveNext())
                    {
                        var id = enumerator.Current;
                        // The first handler of an event creates its list; a later handler is
                        // appended unless that name is already present. For example, Subs A and B
                        // that both handle Detail.Format give ["A", "B"].
                        if (!events.ContainsKey(id.ToString()))
                        {
                            events.Add(id.ToString(), new List<string> { methodStatement.Identifier.ToString() });
                        }
                        else if (!events[id.ToString()].Contains(methodStatement.Identifier.ToString()))
                        {
                            events[id.ToString()].Add(methodStatement.Identifier.ToString());
                        }
                    }
                }
            }
            return events;
        }

        /// <summary>
        /// stateEvents holds the wanted bindings, keyed by event id with "SectionReport" standing
        /// for the report itself, and each value names the handler. It returns the whole updated
        /// source, or an empty string when the report class is not found.
        /// </summary>
        public static string UpdateEvents(string mainFileCode, RootObjectDescriptor descriptor, Dictionary<string, string> stateEvents)
        {
            var codeTree = SyntaxFactory.ParseSyntaxTree(mainFileCode).GetRoot();
            // With no dot, LastIndexOf returns -1 and +1 gives 0, so the whole TypeName is used;
            // "Reports.Sales" gives "Sales".
            var reportClassName = descriptor.TypeName.Substring(descriptor.TypeName.LastIndexOf('.') + 1);
            var mainPart = codeTree.DescendantNodes().OfType<ClassBlockSyntax>()
                .Where((x => x.ClassStatement.Identifier.Value.ToString() == reportClassName)).FirstOrDefault();
            if (mainPart is not null)
            {
                // A default pair has null key and value, so when nothing is found the method
                // lookups below match no method and the tree stays unchanged.
                KeyValuePair<string, List<string>> deleteEvent = default;
                KeyValuePair<string, string> addEvent = default;
                var events = GetEvents(mainPart);
                foreach (var e in events)
                {
                    // Code keys spell the report as MyBase or Me, while wanted keys use
                    // SectionReport, so both spellings are tried: "MyBase.ReportStart" is looked
                    // up as "SectionReport.ReportStart".
                    if (!stateEvents.ContainsKey(e.Key.Replace("MyBase", "SectionReport")) &&
                        !stateEvents.ContainsKey(e.Key.Replace("Me", "SectionReport")))
                    {
                        deleteEvent = e;
                        break;
                    }
                }

                // Same comparison in the other direction: picks the first wanted event that no
                // Handles clause in the class covers yet.
                foreach (var e in stateEvents)
                {
                    if (!events.ContainsKey(e.Key.Replace("SectionReport", "MyBase")) &&
                        !events.ContainsKey(e.Key.Replace("SectionReport", "Me")))
                    {
                        addEvent = e;
                        break;
                    }
                }

                var updatedTree = codeTree;
                // The handler is found by the method name stored as the wanted event's value.
                var addEventMethod = mainPart.DescendantNodes().OfType<MethodBlockSyntax>().Where((x =>
                {
                    var method = x.BlockStatement as MethodStatementSyntax;
                    return method != null && method.Identifier.Text == addEvent.Value;
                })).FirstOrDefault();

                var deleteEventMethod = mainPart.DescendantNodes().OfType<MethodBlockSyntax>().Where((x =>
                {
                    var method = x.BlockStatement as MethodStatementSyntax;
                    // Only the first method handling the stale event is edited.
                    return method != null && method.Identifier.Text == deleteEvent.Value?.FirstOrDefault();
                })).FirstOrDefault();

                // Adding wins over deleting, so when both are pending only the add is applied in
                // this call and the delete waits for a later call.
                if (addEventMethod is not null)
                {
                    if (addEventMethod.BlockStatement is MethodStatementSyntax addEventMethodStatement)
                    {
                        var modifiedAddEventMethod = AddHandler(addEventMethodStatement, addEvent.Key);
                        // ReplaceNode works on codeTree because mainPart and its methods were
                        // taken from that same tree; only the statement line changes and the body
                        // is kept.
                        updatedTree = updatedTree.ReplaceNode(addEventMethodStatement, modifiedAddEventMethod);
                    }
                }
                else if (deleteEventMethod is not null)
                {
                    if (deleteEventMethod.BlockStatement is MethodStatementSyntax deleteEventMethodStatement)
                    {
                        var modifiedDeleteEventMethod = RemoveHandler(deleteEventMethodStatement, deleteEvent.Key);
                        updatedTree = updatedTree.ReplaceNode(deleteEventMethodStatement, modifiedDeleteEventMethod);
                    }
                }

                // ToFullString keeps all trivia, so untouched code keeps its original text.
                return updatedTree.ToFullString();
            }

            return string.Empty;
        }

        /// <summary>
        /// Appends an empty Private Sub to the end of the named class and writes the new text back
        /// through code. It returns false and leaves code unchanged when no class has that name.
        /// </summary>
        public bool AddEmptyMethod(
            MethodDeclaration methodDeclaration,
            ref string code,
            string className)
        {
            var root = SyntaxFactory.ParseSyntaxTree(code).GetCompilationUnitRoot();
            var classPart = root.DescendantNodes().OfType<ClassBlockSyntax>().FirstOrDefault(c => c.ClassStatement.Identifier.Text == className);
            if (classPart == null)
                return false;

            var leadingTrivia = classPart.GetLeadingTrivia();
            // Indentation is the last whitespace trivia before the class, doubled: a class
            // indented 4 spaces gets a Sub indented 8. With no such trivia, the default trivia
            // gives an empty string and no indent.
            var spaces = leadingTrivia.Reverse().FirstOrDefault(t => t.IsKind(VBSyntaxKind.WhitespaceTrivia)).ToFullString();
            // Types go back to VB keywords, so a parameter ("e", "System.EventArgs") is written as
            // "e As System.EventArgs", and ("sender", "System.Object") as "sender As Object".
            string args = string.Join(", ", methodDeclaration.Parameters.Select(p => p.Name + " As " + PutTypeName(p.Type)));
            // The method is built as source text and parsed, so Roslyn creates its tokens with the
            // chosen indentation and CRLF line breaks.
            var method = SyntaxFactory
                .ParseCompilationUnit(
                    "\r\n"
                    + spaces + spaces + "Private Sub " + methodDeclaration.Name + "(" + args + ")\r\n"
                    + "\r\n"
                    + spaces + spaces + "End Sub\r\n"
                    + "\r\n")
                .DescendantNodes().First(x => x is MethodBlockSyntax);

            // The class receives three separate members: the Sub statement, a statement parsed
            // from a bare line break, and End Sub. Together they read as an empty method body.
            var start = ((MethodBlockSyntax)method).BlockStatement;
            var newline = SyntaxFactory.ParseExecutableStatement("\r\n");
            var end = ((MethodBlockSyntax)method).EndBlockStatement;

            var newRoot = root.ReplaceNodes(
                new List<ClassBlockSyntax> { classPart },
                (original, rewritten) => original.AddMembers(start, newline, end));
            code = newRoot.ToFullString();

            return true;
        }

        public static MethodStatementSyntax RemoveHandler(MethodStatementSyntax originalMethod, string eventId)
        {
            // Report-level ids are turned into MyBase form to match the code's spelling.
            eventId = eventId.Replace("SectionReport", "MyBase");
            // With a single entry, the whole Handles clause is dropped without checking the id,
            // and a line break ends the statement.
            if (originalMethod.HandlesClause.Events.Count == 1)
            {
                return originalMethod
                    .WithHandlesClause(null)
                    .WithTrailingTrivia(SyntaxFactory.CarriageReturnLineFeed);
            }

            if (originalMethod.HandlesClause.Events.Count > 1)
            {
                HandlesClauseItemSyntax eventSyntax;
                // MyBase and Me ids match keyword-container entries by member name only, and
                // either spelling is accepted. Other ids must match both the WithEvents variable
                // and the member. First requires the entry to exist in the clause.
                if (eventId.Contains("MyBase") || eventId.StartsWith("Me.", StringComparison.Ordinal))
                {
                    eventSyntax = originalMethod.HandlesClause.Events.Where(x =>
                        x.EventContainer is KeywordEventContainerSyntax
                        && (x.EventMember.Identifier.Text == eventId.Split('.')[1] || x.EventMember.Identifier.Text == eventId.Replace("MyBase", "Me").Split('.')[1])
                        ).First();
                }
                else
                {
                    eventSyntax = originalMethod.HandlesClause.Events.Where(x =>
                        x.EventContainer is WithEventsEventContainerSyntax eventContainerSyntax
                        && eventContainerSyntax.Identifier.Text == eventId.Split('.')[0]
                        && x.EventMember.Identifier.Text == eventId.Split('.')[1]
                        ).First();
                }
                // At least one entry remains after Remove, which RecreateClauseList needs; the
                // remaining entries get uniform spacing.
                var newList = RecreateClauseList(originalMethod.HandlesClause.Events.Remove(eventSyntax));
                return originalMethod
                    .WithTrailingTrivia(
                        SyntaxFactory.Space
                    )
                    .WithHandlesClause(SyntaxFactory.HandlesClause(newList))
                    .WithTrailingTrivia(SyntaxFactory.CarriageReturnLineFeed);
            }

            return originalMethod;
        }

        /// <summary>
        /// Turns "SectionReport.X" into "MyBase.X", then either creates a Handles clause or appends
        /// the entry to the existing one. Only the text before the first dot and the segment after
        /// it are used.
        /// </summary>
        public static MethodStatementSyntax AddHandler(MethodStatementSyntax originalMethod, string eventId)
        {
            eventId = eventId.Replace("SectionReport.", "MyBase.");
            if (originalMethod.HandlesClause == null)
            {
                var eventSyntax = CreateClauseItem(eventId.Split('.')[0], eventId.Split('.')[1]);
                var child = SyntaxFactory.SeparatedList(new[] {eventSyntax});
                // The Space goes onto the statement's last token before the clause is attached,
                // separating ")" from "Handles".
                return originalMethod
                    .WithTrailingTrivia(
                        SyntaxFactory.Space
                    )
                    .WithHandlesClause(
                        SyntaxFactory.HandlesClause(child)
                        .WithTrailingTrivia(SyntaxFactory.CarriageReturnLineFeed)
                    );
            }
            else
            {
                var eventSyntax = CreateClauseItem(eventId.Split('.')[0], eventId.Split('.')[1]);
                var newList = RecreateClauseList(originalMethod.HandlesClause.Events.Add(eventSyntax));
                return originalMethod
                    .WithTrailingTrivia(
                        SyntaxFactory.Space
                    )
                    .WithHandlesClause(SyntaxFactory.HandlesClause(newList))
                    .WithTrailingTrivia(SyntaxFactory.CarriageReturnLineFeed);
            }
        }

        /// <summary>
        /// Even MyBase is written as a WithEvents container; its text still prints as
        /// "MyBase.ReportStart". The leading space separates the entry from "Handles".
        /// </summary>
        private static HandlesClauseItemSyntax CreateClauseItem(string containerName, string eventPropertyName)
        {
            var eventIdentifierName = SyntaxFactory.IdentifierName(eventPropertyName);
            return
                SyntaxFactory.HandlesClauseItem(
                    SyntaxFactory.WithEventsEventContainer(containerName)
                    .WithLeadingTrivia(SyntaxFactory.Space),
                    eventIdentifierName);
        }

        /// <summary>
        /// Gives every entry one leading space and no trailing trivia; SeparatedList inserts
        /// commas, so the result reads "Handles A.X, B.Y". The list must hold at least one entry,
        /// and both callers ensure it does.
        /// </summary>
        private static SeparatedSyntaxList<HandlesClauseItemSyntax> RecreateClauseList(SeparatedSyntaxList<HandlesClauseItemSyntax> modifiedList)
        {
            var newList = new List<HandlesClauseItemSyntax>
            {
                modifiedList.First().WithLeadingTrivia(SyntaxFactory.Space).WithoutTrailingTrivia()
            };
            newList.AddRange(
                modifiedList
                    .Skip(1)
                    .Select(x =>
                        x.WithLeadingTrivia(SyntaxFactory.Space)
                            .WithoutTrailingTrivia()
                    ));
            return SyntaxFactory.SeparatedList(newList);
        }
    }
}
