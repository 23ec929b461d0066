/*
 * Builds a descriptor tree for a Visual Basic designer class from its syntax tree. The tree holds
 * the class's fields as properties, objects created in InitializeComponent, values assigned to
 * their properties, collection items and event handlers. ParseClass first records fields, then
 * finds InitializeComponent and walks its top-level statements in order. A dictionary of locals,
 * seeded with "Me" as the root, lets later statements resolve names that earlier ones declared.
 * ParseValue, ReadConst and FindProperty turn each expression into a descriptor. Events come from
 * VbCodeService.GetEvents and are attached when the owning object is assigned.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using Microsoft.CodeAnalysis;
using VBSyntaxKind = Microsoft.CodeAnalysis.VisualBasic.SyntaxKind;
using Microsoft.CodeAnalysis.VisualBasic;
using Microsoft.CodeAnalysis.VisualBasic.Syntax;

namespace GrapeCity.ActiveReports.RoslynSerializer.Common.VB
{
    internal static class VbDesignerClassReader
    {
        /// <summary>
        /// Fields of the designer part are added first. Fields of the main part are added only when
        /// InitializeComponent assigns them through Me. Statements are then read one at a time, so
        /// an object must be created or assigned before a later statement can set its properties or
        /// add items to it.
        /// </summary>
        public static RootObjectDescriptor ParseClass(ClassBlockSyntax classDesignPart, ClassBlockSyntax mainPart)
        {
            var rootModel = new RootObjectDescriptor();
            // ValueText gives the class name without escaping brackets.
            rootModel.TypeName = classDesignPart.ClassStatement.Identifier.ValueText;
            // Running this before the main part matters because AddFieldProperties skips names
            // already present, so the designer part's field wins on a duplicate.
            AddFieldProperties(rootModel, classDesignPart);

            // The designer part is searched first, then the main part if one was given. A null
            // main part simply leaves only the first search.
            MethodBlockSyntax method =
                FindInitializeComponent(classDesignPart) ?? (mainPart != null ? FindInitializeComponent(mainPart) : null);

            if (method != null)
            {
                var statements = method.Statements;

                //Добавление опрделений в указанной части класса, если InitializeComponent находится в другой.
                if (mainPart != null)
                {
                    // Collects X from each top-level "Me.X = ..." statement. For example,
                    // "Me.label1 = New Label()" adds "label1", so only fields the method really
                    // initialises are taken from the main part.
                    var declaredVars = 
                            method.
                            Statements.OfType<AssignmentStatementSyntax>()
                            .Where(a => a.Left is MemberAccessExpressionSyntax mes && mes.Expression is MeExpressionSyntax)
                            .Select(a => ((MemberAccessExpressionSyntax) a.Left).Name.Identifier.ValueText)
                            .ToHashSet();

                   AddFieldProperties(rootModel, mainPart, declaredVars.Contains);
                }
            }
            else
            {
                // With no InitializeComponent the root keeps only its field properties and no
                // statements are read.
                Trace.WriteLine("Initialize method not found");
                return rootModel;
            }

            // The map's keys are dotted "component.event" strings and its values are lists of
            // handler names, as AddObjEvents reads them.
            var eventMap = VbCodeService.GetEvents(mainPart);
            // "Me" must be present because FindProperty casts this entry to resolve every "Me.X"
            // target.
            var contextVariables = new Dictionary<string, BaseDescriptor>
            {
                ["Me"] = rootModel
            };

            // Handlers declared for both MyBase and Me end up on the root descriptor.
            AddObjEvents(eventMap, "MyBase", rootModel);
            AddObjEvents(eventMap, "Me", rootModel);

            //Получение множества выражений, которые предположительно(!) добавляют собственно компоненты.
            //Метод InitializeComponent может содержаться в любой модификации определения компонента.
            //Плюс, это может выходить за рамки обычной вили - к примеру, код Designer'а содержит только перечисленные выше элементы.
            //                                                      - а код, соответственно, в обычном кодфайле.
            //Если функция InitializeComponent существует: берём её.
            //Иначе - собираем все методы вызываемые в рамках этого класса.
            var initializeStatements = method == null
                                               ? classDesignPart.DescendantNodes().OfType<MethodBlockSyntax>().Select(x => (StatementSyntax)x)
                                               : method.Statements;

            foreach (var statementSyntax in initializeStatements)
            {
                if (statementSyntax is LocalDeclarationStatementSyntax localDeclaration)
                {
                    foreach (VariableDeclaratorSyntax variable in localDeclaration.Declarators)
                    {
                        // Only the first name of a declarator is used, so in "Dim a, b As New T"
                        // only "a" is recorded.
                        string varName = variable.Names.FirstOrDefault()?.Identifier.Text;

                        if (string.IsNullOrEmpty(varName)) continue;
                        ObjectCreationExpressionSyntax newExpr = null;
                        if (variable.Initializer != null)
                        {
                            // Covers the "Dim x = New T(...)" form.
                            newExpr = variable.Initializer.Value as ObjectCreationExpressionSyntax;
                        }

                        if (newExpr == null)
                        {
                            if (variable.AsClause is AsNewClauseSyntax asNewClauseSyntax)
                            {
                                // Covers the "Dim x As New T(...)" form when there is no
                                // initializer.
                                newExpr = asNewClauseSyntax.NewExpression as ObjectCreationExpressionSyntax;
                            }
                        }

                        if (newExpr != null && varName != null)
                        {
                            var desc = ParseObjectCreation(newExpr, contextVariables);
                            // Dictionary.Add throws if the same local name is declared twice in
                            // the method. Locals without New are never recorded.
                            contextVariables.Add(varName, desc);
                        }
                    }
                }
                else if (statementSyntax is AssignmentStatementSyntax assignment && assignment.OperatorToken.Text is ("=" or "+="))
                {
                    // Targets that do not resolve, such as fields of undeclared locals, are
                    // skipped. A += assignment is handled like =, replacing the value.
                    var prop = FindProperty(contextVariables, assignment.Left);
                    if (prop != null)
                    {
                        prop.Value = ParseValue(assignment.Right, contextVariables);
                        if (prop.Value is ObjectDescriptor od)
                        {
                            // Once an object is assigned to a property such as Me.button1, the
                            // handlers keyed "button1.<event>" are attached to that new object.
                            AddObjEvents(eventMap, prop.Name, od);
                        }
                    }
                }
                else if (statementSyntax is ExpressionStatementSyntax exprSt)
                {
                    if (exprSt.Expression is InvocationExpressionSyntax invoc)
                    {
                        if (invoc.Expression is MemberAccessExpressionSyntax mae)
                        {
                            // Handles "X.Items.AddRange(New T() {a, b})": each element is added to
                            // the collection descriptor of the receiver property.
                            if (mae.Name.ToString() == "AddRange")
                            {
                                Property property = FindProperty(contextVariables, mae.Expression);
                                if (property != null)
                                {
                                    // Creates the collection on first use so several AddRange or
                                    // Add calls on one property accumulate into the same list.
                                    property.Value ??= new CollectionDescriptor();
                                    var collectionDescr = (CollectionDescriptor)property.Value;

                                    if (invoc.ArgumentList.Arguments[0] is SimpleArgumentSyntax arg)
                                    {
                                        if (arg.Expression is ArrayCreationExpressionSyntax arrCreation &&
                                            arrCreation.Initializer != null)
                                        {
                                            var initializers = arrCreation.Initializer.Initializers;

                                            foreach (var expression in initializers)
                                            {
                                                // An element like Me.label1 adds the value already
                                                // assigned to that property. A bare name adds a
                                                // local declared earlier, and anything else is
                                                // ignored.
                                                Property reference = FindProperty(contextVariables, expression);
                                                if (reference != null)
                                                {
                                                    collectionDescr.Values.Add(reference.Value);
                                                }
                                                else if (expression is IdentifierNameSyntax identifier)
                                                {
                                                    if (contextVariables.TryGetValue(identifier.Identifier.ValueText, out var value))
                                                    {
                                                        collectionDescr.Values.Add(value);
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                            else if (mae.Name.ToString() == "Add")
                            {
                                Property property = FindProperty(contextVariables, mae.Expression);
                                if (property != null)
                                {
                                    property.Value ??= new CollectionDescriptor();
                                    var collectionDescr = (CollectionDescriptor)property.Value;

                                    if (invoc.ArgumentList.Arguments[0] is SimpleArgumentSyntax arg)
                                    {
                                        // A member access argument adds the value of the
                                        // referenced property. A New expression adds a freshly
                                        // parsed object, and other argument forms are ignored.
                                        if (arg.Expression is MemberAccessExpressionSyntax mace)
                                        {
                                            var value = FindProperty(contextVariables, mace);
                                            if (value != null)
                                                collectionDescr.Values.Add(value.Value);

                                        }
                                        else if (arg.Expression is ObjectCreationExpressionSyntax objcs)
                                        {

                                            collectionDescr.Values.Add(ParseObjectCreation(objcs, contextVariables));
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }

            return rootModel;
        }

        /// <summary>
        /// Turns an assignment's right-hand side into a descriptor. Object creation, member access,
        /// invocations, casts and Or-combined enum values get structured descriptors, and
        /// everything else falls back to ReadConst.
        /// </summary>
        private static BaseDescriptor ParseValue(ExpressionSyntax expr, Dictionary<string, BaseDescriptor> contextVariables)
        {
            switch (expr)
            {
                case ObjectCreationExpressionSyntax newExpr:
                    return ParseObjectCreation(newExpr, contextVariables);
                case IdentifierNameSyntax identifierName:
                    // A local declared earlier with New gives its descriptor. Any other identifier
                    // is read as a constant.
                    return contextVariables.TryGetValue(identifierName.Identifier.ValueText, out var localValue)
                        ? localValue
                        : ReadConst(expr);
                case MemberAccessExpressionSyntax memberAccess:
                    // For example "Color.Red" becomes a property member named "Red" with owner
                    // "Color". The owner is kept as source text, not resolved.
                    return new MemberDescriptor
                    {
                        MemberType = MemberTypes.Property,
                        Name = memberAccess.Name.Identifier.ValueText,
                        Owner = memberAccess.Expression.ToString()
                    };
                case InvocationExpressionSyntax invocation:
                    // For example "Color.FromArgb(1, 2, 3)" becomes method "FromArgb", owner
                    // "Color", with three constant arguments 1, 2 and 3. A bare call "Foo()" gets
                    // a null owner.
                    return new MemberDescriptor
                    {
                        MemberType = MemberTypes.Method,
                        Name = GetName(invocation.Expression),
                        Owner = GetTypeName(invocation.Expression),
                        Arguments = invocation.ArgumentList.Arguments
                            .Select(a => ParseValue(a.GetExpression(), contextVariables))
                            .ToArray()
                    };
                case ParenthesizedExpressionSyntax parenthesized:
                    return ParseValue(parenthesized.Expression, contextVariables);
                case CastExpressionSyntax cast:
                    return ReadCast(contextVariables, cast);
                case PredefinedCastExpressionSyntax cast:
                    return ReadPredefinedCast(contextVariables, cast);
                // Only Or expressions are treated as enum flag combinations. Other binary
                // operators reach ReadConst through the default branch.
                case BinaryExpressionSyntax binary when binary.Kind() == VBSyntaxKind.OrExpression:
                    return ReadEnumConcatenation(binary, contextVariables);
                default:
                    return ReadConst(expr);
            }
        }

        /// <summary>
        /// Gives the qualifier of a member access as text, or null for a bare name.
        /// </summary>
        private static string GetTypeName(ExpressionSyntax expr)
        {

            return expr is MemberAccessExpressionSyntax mas ? mas.Expression.ToString() : null;
        }

        /// <summary>
        /// Gives the member name of a member access, or the whole expression text otherwise.
        /// </summary>
        private static string GetName(ExpressionSyntax expr)
        {
            return expr is MemberAccessExpressionSyntax mas ? mas.Name.Identifier.ValueText : expr.ToString();
        }

        /// <summary>
        /// Handles CType, DirectCast and TryCast. The cast's type name is stamped onto an object or
        /// constant, and a constant's value is converted when a type code is known.
        /// </summary>
        private static BaseDescriptor ReadCast(Dictionary<string, BaseDescriptor> contextVariables, CastExpressionSyntax cast)
        {
            // <CType(Invoice.TotalDue, Decimal)>
            var value = ParseValue(cast.Expression, contextVariables);
            if (value is ObjectDescriptor od)
            {
                od.TypeName = cast.Type.ToString();
            }
            else
            {
                if (value is ConstDescriptor vd)
                {
                    vd.TypeName = cast.Type.ToString();
                    var code = VbCodeService.GetTypeCode(vd.TypeName);
                    // A type code of Empty means VbCodeService has no conversion for the name, so
                    // the value stays as parsed. For CType(5, Decimal) with a Decimal code, the
                    // int 5 becomes the decimal 5.
                    if (code != TypeCode.Empty)
                    {
                        try
                        {
                            // A failed conversion is swallowed, leaving the original value with
                            // the new type name already set.
                            vd.Value = Convert.ChangeType(vd.Value, code);
                        }
                        catch (Exception)
                        {
                        }
                    }
                }
            }

            return value;
        }

        /// <summary>
        /// Handles keyword casts such as CInt or CStr. The target type comes from VbCodeService for
        /// the keyword's syntax kind.
        /// </summary>
        private static BaseDescriptor ReadPredefinedCast(Dictionary<string, BaseDescriptor> contextVariables, PredefinedCastExpressionSyntax cast)
        {
            var type = VbCodeService.GetConversionType(cast.Keyword.Kind());
            var value = ParseValue(cast.Expression, contextVariables);
            if (value is ObjectDescriptor od)
            {
                od.TypeName = type.Name;
            }
            else
            {
                if (value is ConstDescriptor cd)
                {
                    try
                    {
                        // The type name is set before the conversion, so it stays changed even
                        // when ChangeType throws and the value keeps its parsed form.
                        cd.TypeName = type.Name;
                        cd.Value = Convert.ChangeType(cd.Value, type);
                    }
                    catch (Exception)
                    {
                    }
                }
            }

            return value;
        }

        private static ObjectDescriptor ParseObjectCreation(ObjectCreationExpressionSyntax newExpr, Dictionary<string, BaseDescriptor> context)
        {
            // GetText includes trailing trivia, so a line break after the type name is trimmed.
            // Trimming '\n' and then '\r' removes a "\r\n" ending.
            string typeName = newExpr.Type.GetText()?.ToString().TrimEnd('\n').TrimEnd('\r');
            var od = new ObjectDescriptor() { TypeName = typeName };
            // ConstructorArguments is assigned only for a non-empty argument list. "New T()" and
            // "New T" leave it as the descriptor's default.
            if (newExpr.ArgumentList?.Arguments is { } args && args.Count > 0)
            {
                od.ConstructorArguments = args.Select(a => ParseValue(((SimpleArgumentSyntax)a).Expression, context)).ToArray();
            }

            return od;
        }

        /// <summary>
        /// Reduces an expression to a single constant value. Parentheses and casts are unwrapped,
        /// with the cast type dropped. Text that cannot be evaluated is kept as its source string.
        /// </summary>
        private static ConstDescriptor ReadConst(ExpressionSyntax expr)
        {
            // обработка констант вида Const1 + Const2
            // NOTE может так складыватьс 2 Какинеыбыло члена, но и не обработать случай как нужно
            switch (expr)
            {
                case LiteralExpressionSyntax literal:
                    return new ConstDescriptor { Value = literal.Token.Value };
                case BinaryExpressionSyntax binary:
                    return ReadBinary(binary);
                case ParenthesizedExpressionSyntax parenthesized:
                    return ReadConst(parenthesized.Expression);
                case CastExpressionSyntax cast:
                    return ReadConst(cast.Expression);
                case IdentifierNameSyntax identifierName:
                    // Only the VB line-break and tab constants are recognised. Any other name
                    // yields an empty string here.
                    return new ConstDescriptor { Value = ConvertIdentifier(identifierName.Identifier.ValueText) };
                // A Chr or ChrW call with an integer literal becomes a one-character string. Other
                // invocations fall to the default branch.
                case InvocationExpressionSyntax invocation when TryEvaluateChr(invocation, out char chr):
                    return new ConstDescriptor { Value = chr.ToString() };
                default:
                    return new ConstDescriptor { Value = expr.ToString() };
            }
        }

        private static object ConvertIdentifier(string identifierValueText)
        {
            return identifierValueText switch
            {
                "vbLf" => "\n",
                "vbCr" => "\r",
                "vbCrLf" => "\r\n",
                "vbTab" => "\t",
                _ => string.Empty
            };
        }

        /// <summary>
        /// Both + and &amp; join the two sides as text. For example "Line" &amp; vbCrLf gives
        /// "Line\r\n". Any other operator keeps the expression's source text.
        /// </summary>
        private static ConstDescriptor ReadBinary(BinaryExpressionSyntax binary)
        {

            switch ((VBSyntaxKind)binary.Kind())
            {
                case VBSyntaxKind.AddExpression:
                case VBSyntaxKind.ConcatenateExpression:
                    return new ConstDescriptor
                    {
                        Value = $"{ReadConst(binary.Left).Value}{ReadConst(binary.Right).Value}"
                    };
                default:
                    return new ConstDescriptor { Value = binary.ToString() };
            }
        }

        /// <summary>
        /// Recognises calls such as Chr(65) or Microsoft.VisualBasic.ChrW(65) and returns the char
        /// for the integer code, 'A' in this example.
        /// </summary>
        private static bool TryEvaluateChr(InvocationExpressionSyntax invocation, out char result)
        {
            result = '\0';

            string expression = invocation.Expression.ToString();
            int lastDot = expression.LastIndexOf('.');
            string methodName = lastDot >= 0 ? expression.Substring(lastDot + 1) : expression;
            string namespaceName = lastDot >= 0 ? expression.Substring(0, lastDot) : string.Empty;

            // The name is split at the last dot, so "Microsoft.VisualBasic.Chr" gives method "Chr"
            // and qualifier "Microsoft.VisualBasic".
            if (methodName != "Chr" && methodName != "ChrW")
                return false;

            // Only an unqualified call or the VisualBasic module qualifiers are accepted, so a
            // call to some other class's Chr is not evaluated.
            if (namespaceName is not ("" or "Microsoft.VisualBasic" or "Global.Microsoft.VisualBasic"))
                return false;

            var argument = invocation.ArgumentList?.Arguments.FirstOrDefault()?.GetExpression();
            // Only a literal whose token is an int is evaluated. A variable, expression or other
            // literal type returns false.
            if (argument is LiteralExpressionSyntax literal && literal.Token.Value is int code)
            {
                result = (char)code;
                return true;
            }

            return false;
        }

        /// <summary>
        /// Joins flags written as "A.X Or A.Y" into one member named "X, Y" with owner "A". Because
        /// Or is left-associative, "A.X Or A.Y Or A.Z" first gives "X, Y" and then "X, Y, Z".
        /// </summary>
        private static BaseDescriptor ReadEnumConcatenation(BinaryExpressionSyntax binaryOr, Dictionary<string, BaseDescriptor> contextVariables)
        {
            var left = ParseValue(binaryOr.Left, contextVariables);
            var right = ParseValue(binaryOr.Right, contextVariables);
            if (left is MemberDescriptor leftMember && right is MemberDescriptor rightMemer)
            {
                if (leftMember.Owner == rightMemer.Owner)
                {
                    return new MemberDescriptor { MemberType = MemberTypes.Property, Name = leftMember.Name + ", " + rightMemer.Name, Owner = leftMember.Owner };
                }
            }

            // When the sides are not both members of the same owner, the whole expression is kept
            // as source text.
            return new ConstDescriptor { Value = binaryOr.ToString() };
        }

        /// <summary>
        /// Resolves an assignment target or call receiver to a property descriptor. Three forms are
        /// handled: "Me.X" on the root, a nested "a.b.c" chain resolved left to right, and
        /// "local.X" on a declared local. Anything else returns null.
        /// </summary>
        private static Property FindProperty(Dictionary<string, BaseDescriptor> localVars, ExpressionSyntax syntax)
        {
            if (syntax is MemberAccessExpressionSyntax ma)
            {
                ObjectDescriptor ownerObject;
                string name;

                if (ma.Expression is MeExpressionSyntax && ma.Name is IdentifierNameSyntax identifierMe)
                {
                    // Relies on the "Me" entry that ParseClass seeds with the root descriptor.
                    ownerObject = (ObjectDescriptor)localVars["Me"];
                    name = identifierMe.Identifier.ValueText;
                    return ownerObject.GetProperty(name);
                }
                else if (ma is
                {
                    Expression: MemberAccessExpressionSyntax maOwner,
                    Name: IdentifierNameSyntax identifierOwner
                })
                {
                    // For "Me.label1.Font" this first resolves "Me.label1" and then looks up
                    // "Font" on the object held there.
                    var ownerProp = FindProperty(localVars, maOwner);
                    if (ownerProp != null)
                    {
                        // An intermediate property with no value gets an empty object descriptor,
                        // so a nested property can be set before its owner is assigned. If the
                        // owner already holds a non-object value, null is returned.
                        ownerProp.Value ??= new ObjectDescriptor();
                        var owner = ownerProp.Value;

                        name = identifierOwner.Identifier.ValueText;
                        if (owner is ObjectDescriptor objOwner)
                            return objOwner.GetProperty(name);
                    }
                }
                else if (ma.Expression is IdentifierNameSyntax id)
                {
                    // An identifier that was never declared as a local gives no property, so the
                    // statement is skipped.
                    ownerObject = localVars.TryGetValue(id.Identifier.ValueText, out var ownerValue)
                        ? ownerValue as ObjectDescriptor
                        : null;
                    if (ownerObject != null)
                    {
                        return ownerObject.GetProperty(ma.Name.ToString());
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Searches all descendant method blocks, including those in nested types, and takes the
        /// first Sub or Function named InitializeComponent.
        /// </summary>
        private static MethodBlockSyntax FindInitializeComponent(ClassBlockSyntax classPart)
        {
            return classPart.DescendantNodes().OfType<MethodBlockSyntax>().FirstOrDefault(x => x.BlockStatement is MethodStatementSyntax mss && mss.Identifier.ValueText == "InitializeComponent");
        }

        /// <summary>
        /// Only fields declared directly in the class part are read. Every name in a multi-name
        /// declaration becomes its own property, so "Friend WithEvents a, b As Label" adds "a" and
        /// "b". The optional filter limits which names are taken.
        /// </summary>
        private static void AddFieldProperties(RootObjectDescriptor rootModel, ClassBlockSyntax classPart, Func<string, bool> filter = null)
        {
            foreach (var node in classPart.ChildNodes().OfType<FieldDeclarationSyntax>())
            {
                AccessModifiers m = ParseModifiers(node.Modifiers.Select(t => t.ValueText).ToArray());

                foreach (var fieldName in node.Declarators.SelectMany(variable => variable.Names.Select(x => x.Identifier.ValueText)))
                {
                    if (filter == null || filter(fieldName))
                    {
                        // Names already present are skipped, so the first part processed defines a
                        // field's modifiers.
                        if (!rootModel.HasProperty(fieldName))
                        {
                            rootModel.AddProperty(new Property
                            {
                                Name = fieldName,
                                Type = PropertyType.Property,
                                Modifiers = m,
                                IsOwnProperty = true
                            });
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Starts from Private and ORs in each recognised keyword. Friend maps to Internal, and
        /// keywords such as WithEvents, Shared or ReadOnly add nothing.
        /// </summary>
        private static AccessModifiers ParseModifiers(string[] toArray)
        {
            AccessModifiers m = AccessModifiers.Private;
            foreach (var mod in toArray)
            {
                switch (mod)
                {
                    case "Public":
                        m |= AccessModifiers.Public;
                        break;
                    case "Protected":
                        m |= AccessModifiers.Protected;
                        break;
                    case "Friend":
                        m |= AccessModifiers.Internal;
                        break;
                }
            }

            return m;
        }

        /// <summary>
        /// For every map key "component.event" matching componentName, the property named after the
        /// event is set to a System.EventHandler object. Its constructor arguments are the handler
        /// methods, each with owner "this".
        /// </summary>
        private static void AddObjEvents(Dictionary<string, List<string>> eventMap, string componentName, ObjectDescriptor od)
        {
            // Keys are matched by the component name followed by a dot, so only that component's
            // events match.
            foreach (var ev in eventMap.Where(x => x.Key.StartsWith(componentName + ".")))
            {
                // The segment after the first dot is the event name, so "button1.Click" sets the
                // "Click" property.
                var prop = od.GetProperty(ev.Key.Split('.')[1]);
                var evOd = new ObjectDescriptor { TypeName = "System.EventHandler" };
                // One argument per handler name. A list such as ["OnClick", "Log"] gives two
                // member arguments, in the map's order.
                evOd.ConstructorArguments = new BaseDescriptor[ev.Value.Count];
                for (var i = 0; i < ev.Value.Count; i++)
                {
                    var mdescr = new MemberDescriptor { MemberType = MemberTypes.Property, Name = ev.Value[i], Owner = "this" };
                    evOd.ConstructorArguments[i] = mdescr;
                }

                prop.Value = evOd;
            }
        }
    }
}
