/*
 * Builds a Visual Basic designer partial class as a Roslyn syntax tree from a root object
 * descriptor. BuildCompilationUnit declares one WithEvents field per root property and maps each
 * property value to "Me.<name>" in a dictionary. That dictionary goes into InitializeComponent
 * generation, where GetLocalVariableName adds names for local-variable objects and later steps
 * read them back to refer to those objects in assignments and collection fills. The method body is
 * built in a fixed order: the resources declaration if one is requested, object construction,
 * BeginInit calls, field property setup, root property setup, then EndInit calls. Values become VB
 * source text through FormatValue and BuildStatement, and that text is then parsed into
 * statements.
 */
namespace GrapeCity.ActiveReports.RoslynSerializer.Common.VB;

using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.VisualBasic;
using Microsoft.CodeAnalysis.VisualBasic.Syntax;

using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

internal static class VbDesignerClassWriter
{
    /// <summary>
    /// Returns a compilation unit with a public partial class named after the last segment of
    /// obj.TypeName, marked DesignerGenerated and inheriting parentType. parentType is dereferenced
    /// with the null-forgiving operator, so callers must supply it.
    /// </summary>
    public static CompilationUnitSyntax BuildCompilationUnit(RootObjectDescriptor obj, ResourceManagerType resourceManagerType, string? parentType)
    {
        // For "Reports.Sales.Invoice" the last dot is at index 13, so the slice from 14 gives
        // "Invoice". With no dot LastIndexOf returns -1, the slice starts at 0 and the whole name
        // is kept.
        var objTypeName = obj.TypeName[(obj.TypeName.LastIndexOf('.') + 1)..];
        var contextVariables = new Dictionary<BaseDescriptor, string>();
        // Fields are sorted by name so the output does not depend on descriptor order. A field's
        // type is the value's own TypeName when the value is an ObjectDescriptor; otherwise it
        // falls back to the root class's short name.
        var fields = obj.Properties
            .OrderBy(x => x.Name)
            .Select(p =>
            {
                var modifiers = SyntaxFactory.TokenList(ConvertModifiers(p.Modifiers));
                var name = SyntaxFactory.ModifiedIdentifier(p.Name);
                var type = SyntaxFactory.ParseTypeName((p.Value as ObjectDescriptor)?.TypeName ?? objTypeName);
                var variable = SyntaxFactory.VariableDeclarator(name).WithAsClause(SyntaxFactory.SimpleAsClause(type));
                return SyntaxFactory.FieldDeclaration(variable).AddModifiers([.. modifiers]);
            })
            .ToArray();

        // Each value descriptor is keyed to "Me.<name>". BuildCollectionFilling later looks up
        // Field-mode items here by indexer, so they must be registered. If two properties share a
        // value descriptor, the later one overwrites the earlier.
        foreach (var prop in obj.Properties)
        {
            contextVariables[prop.Value] = "Me." + prop.Name;
        }

        var apply = SyntaxFactory.AttributeList(
            SyntaxFactory.SingletonSeparatedList(
                SyntaxFactory.Attribute(SyntaxFactory.ParseName("Global.Microsoft.VisualBasic.CompilerServices.DesignerGenerated")).
                    WithArgumentList(SyntaxFactory.ArgumentList())));

        var inheritsStatement = SyntaxFactory.InheritsStatement(SyntaxFactory.ParseTypeName(parentType!));

        // The three-line designer note is attached as leading trivia, so it appears directly above
        // the Sub declaration.
        var initializeComponent = BuildInitializeComponentSub(obj, contextVariables, resourceManagerType)
            .WithLeadingTrivia(DesignerGeneratedCommentTrivia());

        StatementSyntax? classDefinition = SyntaxFactory.ClassBlock(
            SyntaxFactory.ClassStatement(objTypeName)
                .AddAttributeLists(apply)
                .AddModifiers(SyntaxFactory.Token(SyntaxKind.PartialKeyword))
                .AddModifiers(SyntaxFactory.Token(SyntaxKind.PublicKeyword)))
            .WithInherits(SyntaxFactory.SingletonList(inheritsStatement))
            .WithMembers(SyntaxFactory.List<StatementSyntax>(fields).Add(initializeComponent));

        // The namespace is everything before the last dot, so "Reports.Sales.Invoice" gives
        // "Reports.Sales". With no dot it is null and the class is emitted at top level.
        var ns = obj.TypeName.Contains('.') ? obj.TypeName[..obj.TypeName.LastIndexOf('.')] : null;

        classDefinition = string.IsNullOrEmpty(ns)
            ? classDefinition
            : SyntaxFactory.NamespaceBlock(SyntaxFactory.NamespaceStatement(SyntaxFactory.ParseName(ns)))
            .WithMembers(SyntaxFactory.List<StatementSyntax>().Add(classDefinition));
        return SyntaxFactory.CompilationUnit().AddMembers(classDefinition);
    }

    /// <summary>
    /// Produces "Private Sub InitializeComponent()" marked DebuggerStepThrough. The three trailing
    /// nulls leave out the As, Handles and Implements clauses.
    /// </summary>
    private static MethodBlockSyntax BuildInitializeComponentSub(
        RootObjectDescriptor obj,
        Dictionary<BaseDescriptor, string> contextVariables,
        ResourceManagerType resourceManagerType)
    {
        var debuggerStepThrough = SyntaxFactory.AttributeList(
            SyntaxFactory.SingletonSeparatedList(
            SyntaxFactory.Attribute(SyntaxFactory.ParseName("System.Diagnostics.DebuggerStepThrough"))
            .WithArgumentList(SyntaxFactory.ArgumentList())));

        var declarationStatement = SyntaxFactory.SubStatement(
            SyntaxFactory.SingletonList(debuggerStepThrough),
            SyntaxFactory.TokenList(SyntaxFactory.Token(SyntaxKind.PrivateKeyword)),
            SyntaxFactory.Token(SyntaxKind.SubKeyword),
            SyntaxFactory.Identifier("InitializeComponent"),
            typeParameterList: null,
            SyntaxFactory.ParameterList(),
            null,
            null,
            null);
        var statements = GenerateInitializeComponentBlockStatements(obj, contextVariables, resourceManagerType);
        return SyntaxFactory.SubBlock(declarationStatement, SyntaxFactory.List(statements));
    }

    /// <summary>
    /// Lowercases only the first character, so "TextBox" becomes "textBox". Null or empty input is
    /// returned unchanged.
    /// </summary>
    private static string ToCamelCase(string str)
    {
        if (!string.IsNullOrEmpty(str))
        {
            return char.ToLowerInvariant(str[0]) + str[1..];
        }

        return str;
    }

    /// <summary>
    /// localVariables is the dictionary filled in BuildCompilationUnit, so it already holds the
    /// "Me." entries. Declarations added to it here are read by later steps in this method.
    /// </summary>
    private static StatementSyntax[] GenerateInitializeComponentBlockStatements(RootObjectDescriptor obj, Dictionary<BaseDescriptor, string> localVariables, ResourceManagerType resourceManagerType)
    {
        var methodStatements = new List<StatementSyntax>();
        var typeName = obj.TypeName[(obj.TypeName.LastIndexOf('.') + 1)..];

        // No resources variable is declared for any other ResourceManagerType value.
        if (resourceManagerType == ResourceManagerType.ResourceManager)
        {
            methodStatements.Add(
                SyntaxFactory.ParseExecutableStatement("Dim resources As System.Resources.ResourceManager = New System.Resources.ResourceManager(GetType(" + typeName + "))"));
        }
        else if (resourceManagerType == ResourceManagerType.ComponentResourceManager)
        {
            methodStatements.Add(
                  SyntaxFactory.ParseExecutableStatement("Dim resources As System.ComponentModel.ComponentResourceManager = New System.ComponentModel.ComponentResourceManager(GetType(" + typeName + "))"));
        }

        // Keeps the root properties whose Type has an underlying integer value of 0 or 1. This set
        // drives construction, BeginInit and per-field setup.
        var rootProperties = obj.Properties.Where(x => (int)x.Type <= 1).ToArray();

        // Union removes duplicates between the root's properties and the base's non-Metadata
        // properties, using the default equality of Property. Only object-valued entries produce
        // construction statements.
        foreach (var prop in rootProperties
            .Union(obj.Base.Properties.Where(x => x.Type != PropertyType.Metadata))
            .OrderBy(p => p.Name))
        {
            if (prop.Value is ObjectDescriptor objProp)
            {
                methodStatements.AddRange(InitializeObjects(prop, objProp, localVariables));
            }
        }

        // Snapshot of the LocalVar objects named so far. It serves as the pending-initialization
        // set: InitObjectProperty removes an object when it emits that object's property setup, so
        // each local object is configured once, before the statement that first uses it.
        var contentObjects = localVariables
            .Where(x => x.Key is ObjectDescriptor { WritingMode: WritingModes.LocalVar })
            .ToDictionary(entry => entry.Key, entry => entry.Value);

        // BeginInit is issued for every root field whose value supports initialization, before any
        // property on it is assigned.
        methodStatements.AddRange(
            rootProperties
            .Where(p => p.Value is ObjectDescriptor { SupportInitialize: true })
            .Select(prop =>
                SyntaxFactory.ParseExecutableStatement(
                    "CType(Me." + prop.Name + ", System.ComponentModel.ISupportInitialize).BeginInit()")));

        if (obj.Base.SupportInitialize)
        {
            methodStatements.Add(SyntaxFactory.ParseExecutableStatement("CType(Me, System.ComponentModel.ISupportInitialize).BeginInit()"));
        }

        // Only Field-mode objects get property setup here. A "' Name" banner is put on the first
        // generated statement, and fields that produce no statements get no banner.
        foreach (var prop in rootProperties)
        {
            var propInit = new List<StatementSyntax>();

            if (prop.Value is ObjectDescriptor { WritingMode: WritingModes.Field } inlineObj)
            {
                propInit.AddRange(InitObjectProperties("Me." + prop.Name, inlineObj, localVariables, contentObjects));
            }

            if (propInit.Count > 0)
            {
                propInit[0] = propInit[0].WithLeadingTrivia(BuildCodeCommentTrivia(prop.Name));
                methodStatements.AddRange(propInit);
            }
        }

        var rootObjectTrivia = BuildCodeCommentTrivia(typeName);
        var rootObjectInit = new List<StatementSyntax>();
        // Only Property-type entries of the base are assigned on "Me". They are sorted by name and
        // placed under a banner with the class's short name.
        foreach (var prop in obj.Base.Properties.Where(x => x.Type == PropertyType.Property).OrderBy(x => x.Name))
        {
            rootObjectInit.AddRange(InitObjectProperty("Me", prop, localVariables, contentObjects));
        }

        if (rootObjectInit.Count > 0)
        {
            rootObjectInit[0] = rootObjectInit[0].WithLeadingTrivia(rootObjectTrivia);
        }

        methodStatements.AddRange(rootObjectInit);

        // EndInit calls come after all property setup: first for each root property whose value
        // supports initialization, then for the base object.
        methodStatements.AddRange(obj.Properties
            .Where(p => p.Value is ObjectDescriptor { SupportInitialize: true })
            .Select(prop =>
                SyntaxFactory.ParseExecutableStatement(
                    "CType(Me." + prop.Name + ", System.ComponentModel.ISupportInitialize).EndInit()")));

        if (obj.Base.SupportInitialize)
        {
            methodStatements.Add(SyntaxFactory.ParseExecutableStatement("CType(Me, System.ComponentModel.ISupportInitialize).EndInit()"));
        }

        return methodStatements.ToArray();
    }

    /// <summary>
    /// Converts a descriptor to VB expression text. For a property member with Owner
    /// "Ns.Outer+Anchor" and Name "Left, Top", it gives "Ns.Outer.Anchor.Left or
    /// Ns.Outer.Anchor.Top". Method arguments are formatted recursively. Unnamed local objects and
    /// unmatched descriptors give null, which callers skip.
    /// </summary>
    private static string? BuildStatement(BaseDescriptor obj)
        => obj switch
        {
            ConstDescriptor constant => FormatValue(constant.Value),
            ObjectDescriptor { WritingMode: WritingModes.Inline } obX => BuildObjectCreation(obX),
            ObjectDescriptor { WritingMode: WritingModes.LocalVar, Name: var oname } => string.IsNullOrEmpty(oname) ? null : oname,
            MemberDescriptor { MemberType: MemberTypes.Property } property => string.Join(" or ", property.Name.Split(',').Select(name => property.Owner.Replace('+', '.') + "." + name.Trim())),
            MemberDescriptor { MemberType: MemberTypes.Method } method => $"{method.Owner.Replace('+', '.')}.{method.Name}({string.Join(", ", method.Arguments.Select(x => BuildStatement(x)))})",
            _ => null
        };

    /// <summary>
    /// Constant properties become direct assignments. Object-valued ones are handed to WriteObject,
    /// which may call back here for Content objects, so nested paths like "Me.a.b.c = 1" come out
    /// depth-first.
    /// </summary>
    private static IEnumerable<StatementSyntax> WriteObjectProperties(string ownerName, ObjectDescriptor objProp, Dictionary<BaseDescriptor, string> localVariables)
    {
        foreach (var prop in objProp.Properties.OrderBy(x => x.Name))
        {
            if (prop.Value is ConstDescriptor constant)
            {
                var v = FormatValue(constant.Value);
                yield return SyntaxFactory.ParseExecutableStatement(ownerName + "." + prop.Name + " = " + v);
            }
            else if (prop.Value is ObjectDescriptor propObj)
            {
                foreach (var stmt in WriteObject(ownerName + "." + prop.Name, propObj, localVariables))
                {
                    yield return stmt;
                }
            }
        }
    }

    /// <summary>
    /// Content objects write their properties under the owner's path. LocalVar objects set constant
    /// properties on the variable, then assign the variable to the owner. Any other mode yields
    /// nothing.
    /// </summary>
    private static IEnumerable<StatementSyntax> WriteObject(string ownerName, ObjectDescriptor obj, Dictionary<BaseDescriptor, string> localVariables)
    {
        if (obj.WritingMode == WritingModes.Content)
        {
            foreach (var stmt in WriteObjectProperties(ownerName, obj, localVariables))
            {
                yield return stmt;
            }
        }

        if (obj.WritingMode == WritingModes.LocalVar)
        {
            // The indexer throws KeyNotFoundException if the object was never given a variable
            // name.
            var varName = localVariables[obj];
            foreach (var prop in obj.Properties.OrderBy(x => x.Name))
            {
                if (prop.Value is ConstDescriptor constant)
                {
                    var v = FormatValue(constant.Value);
                    yield return SyntaxFactory.ParseExecutableStatement(varName + "." + prop.Name + " = " + v);
                }
            }

            if (varName is not null)
            {
                yield return SyntaxFactory.ParseExecutableStatement(ownerName + " = " + varName);
            }
        }
    }

    private static SyntaxTriviaList DesignerGeneratedCommentTrivia() => SyntaxFactory
        .TriviaList(
            SyntaxFactory.CommentTrivia("'NOTE: The following procedure is required by the ActiveReports Designer"),
            SyntaxFactory.CommentTrivia("'It can be modified using the ActiveReports Designer."),
            SyntaxFactory.CommentTrivia("'Do not modify it using the code editor."));

    private static SyntaxTriviaList BuildCodeCommentTrivia(string typeName) => SyntaxFactory
        .TriviaList(
             SyntaxFactory.CommentTrivia("'"),
             SyntaxFactory.CommentTrivia("' " + typeName),
             SyntaxFactory.CommentTrivia("'"));

    /// <summary>
    /// Field items are looked up by indexer and throw if not registered. LocalVar items fall back
    /// to their descriptor Name, and items that format to null are dropped.
    /// </summary>
    private static IEnumerable<StatementSyntax> BuildCollectionFilling(CollectionDescriptor collectionDescriptor, string owner,
        Dictionary<BaseDescriptor, string> varNames)
    {
        var formattedValues = collectionDescriptor.Values
            .Select(item => item switch
            {
                ObjectDescriptor { WritingMode: WritingModes.Field } obj => varNames[obj],
                ObjectDescriptor { WritingMode: WritingModes.LocalVar } obj => varNames.TryGetValue(obj, out var localName) ? localName : obj.Name,
                ObjectDescriptor { WritingMode: WritingModes.Inline } obj => BuildObjectCreation(obj),
                ConstDescriptor { Value: var value } => FormatValue(value),
                _ => default!
            })
            .Where(x => x is not null)
            .ToArray();

        if (collectionDescriptor.WritingMode == CollectionWritingModes.Add)
        {
            // Add mode gives one ".Add(...)" statement per surviving item.
            return formattedValues
            .Select(formattedValue => SyntaxFactory.ParseExecutableStatement(owner + ".Add(" + formattedValue + ")"));
        }

        if (collectionDescriptor.WritingMode == CollectionWritingModes.AddRange)
        {
            // AddRange mode gives a single statement, e.g. "Me.grid.Columns.AddRange(New Column()
            // { col1, col2 })". Any other mode emits nothing.
            return [SyntaxFactory.ParseExecutableStatement(owner + ".AddRange(New " + collectionDescriptor.ItemType + "() { " + string.Join(", ", formattedValues) + " })")];
        }

        return Array.Empty<StatementSyntax>();
    }

    /// <summary>
    /// Constructor arguments go through BuildStatement, and a null result leaves an empty slot
    /// between the commas.
    /// </summary>
    private static string BuildObjectCreation(ObjectDescriptor inlineObj)
            => "New " + inlineObj.TypeName + "(" + string.Join(",", inlineObj.ConstructorArguments.Select(x => BuildStatement(x))) + ")";
    /// <summary>
    /// Embedded quotes are doubled and control characters split the literal into a concatenation,
    /// so a"b followed by CRLF and c becomes "a""b" &amp; vbCrLf &amp; "c". CRLF is replaced before
    /// lone CR and LF, so it becomes a single vbCrLf.
    /// </summary>
    private static string FormatStringLiteral(string value)
        => "\""
            + value.Replace("\"", "\"\"")
            .Replace("\r\n", "\" & vbCrLf & \"")
            .Replace("\r", "\" & vbCr & \"")
            .Replace("\n", "\" & vbLf & \"")
            .Replace("\t", "\" & vbTab & \"")
            + "\"";

    /// <summary>
    /// The suffixes F, L and D give Single, Long and Decimal literal types, and invariant culture
    /// keeps "." as the decimal separator. Enums are checked before byte and print as full type
    /// name with '+' turned to '.' followed by the value. Other types fall back to ToString.
    /// </summary>
    private static string FormatValue(object? value)
        => value switch
        {
            string s => FormatStringLiteral(s),
            float f => f.ToString(CultureInfo.InvariantCulture) + "F",
            long l => l.ToString(CultureInfo.InvariantCulture) + "L",
            double d => d.ToString(CultureInfo.InvariantCulture),
            decimal m => m.ToString(CultureInfo.InvariantCulture) + "D",
            bool b => b ? "True" : "False",
            Enum e => $"{e.GetType().FullName!.Replace('+', '.')}.{value}",
            byte by => $"CType({by}, Byte)",
            null => "Nothing",
            _ => value.ToString()
        };

    /// <summary>
    /// Public, Protected and Internal map to Public, Protected and Friend, so Protected|Internal
    /// gives "Protected Friend WithEvents". With none of these set the field is Private, and
    /// WithEvents is always appended.
    /// </summary>
    private static SyntaxToken[] ConvertModifiers(AccessModifiers argModifiers)
    {
        var modifiers = new List<SyntaxToken>();
        if (argModifiers.HasFlag(AccessModifiers.Public))
        {
            modifiers.Add(SyntaxFactory.Token(SyntaxKind.PublicKeyword));
        }

        if (argModifiers.HasFlag(AccessModifiers.Protected))
        {
            modifiers.Add(SyntaxFactory.Token(SyntaxKind.ProtectedKeyword));
        }

        if (argModifiers.HasFlag(AccessModifiers.Internal))
        {
            modifiers.Add(SyntaxFactory.Token(SyntaxKind.FriendKeyword));
        }

        if (modifiers.Count == 0)
        {
            modifiers.Add(SyntaxFactory.Token(SyntaxKind.PrivateKeyword));
        }

        modifiers.Add(SyntaxFactory.Token(SyntaxKind.WithEventsKeyword));

        return [.. modifiers];
    }

    /// <summary>
    /// Field objects get "Me.X = New T" with no argument list. LocalVar objects get a Dim whose
    /// constructor arguments come from constant descriptors, and non-constant arguments become
    /// "Nothing". After that, child LocalVar objects found in collections or direct values are
    /// declared recursively, after their parent.
    /// </summary>
    private static List<StatementSyntax> InitializeObjects(Property prop, ObjectDescriptor objProp, Dictionary<BaseDescriptor, string> localVariables)
    {
        var statements = new List<StatementSyntax>();

        if (objProp.WritingMode == WritingModes.Field)
        {
            statements.Add(
                SyntaxFactory.ParseExecutableStatement(
                    "Me." + prop.Name + " = New " + objProp.TypeName));
        }
        else if (objProp.WritingMode == WritingModes.LocalVar)
        {
            // An object that already has a name was declared on an earlier path. Returning here,
            // children included, keeps a shared descriptor from being declared twice.
            if (localVariables.ContainsKey(objProp))
            {
                return statements;
            }

            var varName = GetLocalVariableName(objProp, localVariables);

            var constructor =
            SyntaxFactory.ParseExecutableStatement(
                "Dim " + varName + " As " + objProp.TypeName + " = New " + objProp.TypeName
                + "(" + string.Join(",", objProp.ConstructorArguments.Select(x => FormatValue((x as ConstDescriptor)?.Value))) + ")");
            statements.Add(constructor);
        }

        foreach (var childProp in objProp.Properties.OrderBy(p => p.Name))
        {
            if (childProp.Value is CollectionDescriptor childProps)
            {
                foreach (var item in childProps.Values)
                {
                    if (IsPropertyValueLocalObj(item))
                    {
                        statements.AddRange(InitializeObjects(childProp, (ObjectDescriptor)item, localVariables));
                    }
                }
            }

            if (IsPropertyValueLocalObj(childProp.Value))
            {
                statements.AddRange(InitializeObjects(childProp, (ObjectDescriptor)childProp.Value, localVariables));
            }
        }

        return statements;
    }

    private static bool IsPropertyValueLocalObj(BaseDescriptor propValue)
    {
        if (propValue is not ObjectDescriptor { WritingMode: var wm })
        {
            return false;
        }

        if (wm != WritingModes.LocalVar)
        {
            return false;
        }

        return true;
    }

    /// <summary>
    /// An explicit Name is used as is and registered once. Otherwise the camel-cased short type
    /// name gets the first free counter, so two unnamed "Ns.TextBox" objects become textBox1 and
    /// textBox2.
    /// </summary>
    private static string GetLocalVariableName(ObjectDescriptor objDesc, Dictionary<BaseDescriptor, string> localVariables)
    {
        if (!string.IsNullOrEmpty(objDesc.Name))
        {
            if (!localVariables.ContainsKey(objDesc))
            {
                localVariables.Add(objDesc, objDesc.Name);
            }

            return objDesc.Name;
        }

        var normalized = ToCamelCase(objDesc.TypeName[(objDesc.TypeName.LastIndexOf('.') + 1)..]);
        var i = 1;
        var newName = normalized + i;
        while (localVariables.ContainsValue(newName))
        {
            i++;
            newName = normalized + i;
        }

        // Dictionary.Add throws on an existing key. InitializeObjects checks ContainsKey before
        // calling this.
        localVariables.Add(objDesc, newName);
        return newName;
    }

    private static List<StatementSyntax> InitObjectProperties(string? objName, ObjectDescriptor objProp,
        Dictionary<BaseDescriptor, string> localVariables, Dictionary<BaseDescriptor, string> pendingInit)
    {
        var statements = new List<StatementSyntax>();
        // Resource and Metadata entries are skipped. The sort key puts Property-type entries
        // first, then the rest, each group by name: "0Width" sorts before "1Items".
        foreach (var prop in objProp.Properties
                     .Where(x => x.Type != PropertyType.Resource && x.Type != PropertyType.Metadata)
                     .OrderBy(x => (x.Type != PropertyType.Property ? "1" : "0") + x.Name))
        {
            statements.AddRange(InitObjectProperty(objName, prop, localVariables, pendingInit));
        }

        return statements;
    }

    private static IEnumerable<StatementSyntax> InitObjectProperty(
        string? objName,
        Property prop,
        Dictionary<BaseDescriptor, string> localVariables,
        Dictionary<BaseDescriptor, string> pendingInit)
    {
        var formattedName = objName + "." + prop.Name;

        var statements = new List<StatementSyntax>();

        if (prop.Value is CollectionDescriptor comprop)
        {
            // Pending local items in the collection get their own properties set before the fill
            // statement that references them. Removing each from pendingInit before recursing
            // keeps it from being initialized again.
            foreach (var item in comprop.Values.Where(x => x is ObjectDescriptor { WritingMode: WritingModes.LocalVar } && pendingInit.ContainsKey(x)))
            {
                pendingInit.Remove(item);
                var obj = (ObjectDescriptor)item;
                statements.AddRange(InitObjectProperties(obj.Name, obj, localVariables, pendingInit));
            }

            statements.AddRange(BuildCollectionFilling(comprop, formattedName ?? "", localVariables));
        }
        else if (prop.Value is ObjectDescriptor objProp &&
                 objProp.WritingMode == WritingModes.Content)
        {
            // Content objects are written in place through the owner path, e.g.
            // "Me.label1.Font.Size = 10".
            statements.AddRange(InitObjectProperties(formattedName ?? "", objProp, localVariables, pendingInit));
        }
        else if (prop.Value is ConstDescriptor cprop)
        {
            statements.Add(SyntaxFactory.ParseExecutableStatement(formattedName + " = " + FormatValue(cprop.Value)));
        }
        else
        {
            // A pending local object referenced directly is configured first, so its variable is
            // fully set up before it is assigned.
            if (prop.Value is ObjectDescriptor objDesc &&
                objDesc.WritingMode == WritingModes.LocalVar &&
                pendingInit.ContainsKey(objDesc))
            {
                pendingInit.Remove(objDesc);
                statements.AddRange(InitObjectProperties(objDesc.Name, objDesc, localVariables, pendingInit));
            }

            var propFormattedValue = BuildStatement(prop.Value);

            // Only Property-type entries produce an assignment. Other types here only trigger the
            // pending initialization above, and a null expression is skipped.
            if (propFormattedValue != null && prop.Type == PropertyType.Property)
            {
                const string statementSeparator = "=";
                var statement = SyntaxFactory.ParseExecutableStatement(objName + "." + prop.Name + " " + statementSeparator + " " + propFormattedValue);
                statements.Add(statement);
            }
        }

        return statements;
    }
}
