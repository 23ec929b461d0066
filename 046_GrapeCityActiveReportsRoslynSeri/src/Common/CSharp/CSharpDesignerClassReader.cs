using System;
using System.Collections.Generic;
using Microsoft.CodeAnalysis.CSharp;
using Microsoft.CodeAnalysis.CSharp.Syntax;
using System.Linq;
using System.Text;
using Microsoft.CodeAnalysis;
using System.CodeDom;
using GrapeCity.ActiveReports.Core.Document;
using GrapeCity.ActiveReports.Core;
using System.ComponentModel;
using System.Diagnostics;
#if !ACTIVEREPORTS_DESIGNER
using GrapeCity.ActiveReports.SectionReportModel;
#else
using GrapeCity.ActiveReports.Design.SectionReport;
using GrapeCity.ActiveReports.Design.IO;
#endif

namespace GrapeCity.ActiveReports.RoslynSerializer.Common.CSharp
{
  static class CSharpDesignerClassReader
  {
    /// <summary>
    /// Get tree of objects descriptors
    /// </summary>
    /// <param name="classDesignPart">partial class from designer.cs file</param>
    /// <param name="mainPart">partial class from main .cs file</param>
    /// <returns>objects descriptors tree</returns>
    public static RootObjectDescriptor ParseClass(ClassDeclarationSyntax classDesignPart, ClassDeclarationSyntax mainPart = null)
    {
      var root = new RootObjectDescriptor { TypeName = classDesignPart.Identifier.ValueText };
      AddFieldProperties(root, classDesignPart);
      var methodSyntax = FindInitializeComponent(classDesignPart) ?? (mainPart != null ? FindInitializeComponent(mainPart) : null);
      if (methodSyntax?.Body != null && mainPart != null)
      {
        var designerFields = methodSyntax.Body.ChildNodes().OfType<ExpressionStatementSyntax>().Select(s => s.Expression).OfType<AssignmentExpressionSyntax>().
          Where(a => a.Left is MemberAccessExpressionSyntax { Expression: ThisExpressionSyntax }).Select(a => ((MemberAccessExpressionSyntax)a.Left).Name.Identifier.ValueText).ToHashSet();
        AddFieldProperties(root, mainPart, designerFields.Contains);
      }
      if (methodSyntax == null || methodSyntax.Body == null)
      {
        System.Diagnostics.Trace.WriteLine("Initialize method not found");
        return root;
      }
      var localVars = new Dictionary<string, BaseDescriptor> { { "this", root } };
      foreach (var statement in methodSyntax.Body.ChildNodes())
      {
        if (statement is LocalDeclarationStatementSyntax declaration && declaration.Declaration != null)
        {
          foreach (var variable in declaration.Declaration.Variables)
          {
            string name = variable.Identifier.Text;
            if (variable.Initializer?.Value is ObjectCreationExpressionSyntax creation)
            {
              if (creation.Type.GetText()?.ToString() != null)
              {
                localVars.Add(name, ParseObjectCreation(creation, localVars));
              }
            }
          }
        }
        else if (statement is ExpressionStatementSyntax expressionStatement)
        {
          if (expressionStatement.Expression is AssignmentExpressionSyntax { OperatorToken: { } op } assignment && (op.Text is "=" or "+="))
          {
            var property = FindProperty(localVars, assignment.Left);
            if (property != null)
            {
              property.Value = ParseValue(assignment.Right, localVars);
              if (property.Value is ObjectDescriptor objDesc) objDesc.Name = property.Name;
            }
          }
          else if (expressionStatement.Expression is InvocationExpressionSyntax invocation)
          {
            if (invocation.Expression is MemberAccessExpressionSyntax memberAccess)
            {
              var method = memberAccess.Name.ToString();
              switch (method)
              {
                case "AddRange":
                  var addingProperty = FindProperty(localVars, memberAccess.Expression);
                  if (addingProperty != null)
                  {
                    addingProperty.Value ??= new CollectionDescriptor();
                    var collectionDescriptor = (CollectionDescriptor)addingProperty.Value;
                    if (invocation.ArgumentList.Arguments[0].Expression is ArrayCreationExpressionSyntax arrayCreation &&
                        arrayCreation.Initializer != null)
                    {
                      var expressions = arrayCreation.Initializer.Expressions;
                      foreach (var expr in expressions)
                      {
                        var prop = FindProperty(localVars, expr);
                        if (prop != null)
                        {
                          collectionDescriptor.Values.Add(prop.Value);
                        }
                        else if (expr is IdentifierNameSyntax identifier && localVars.TryGetValue(identifier.Identifier.ValueText, out var value))
                        {
                          collectionDescriptor.Values.Add(value);
                        }
                      }
                    }
                  }
                  break;
                case "Add":
                  var collectionProperty = FindProperty(localVars, memberAccess.Expression);
                  if (collectionProperty != null)
                  {
                    collectionProperty.Value ??= new CollectionDescriptor();
                    var collectionDescriptor = (CollectionDescriptor)collectionProperty.Value;
                    var argument = invocation.ArgumentList.Arguments[0];
                    if (argument.Expression is MemberAccessExpressionSyntax member)
                    {
                      var property = FindProperty(localVars, member);
                      if (property != null)
                      {
                        collectionDescriptor.Values.Add(property.Value);
                      }
                    }
                    else if (argument.Expression is ObjectCreationExpressionSyntax objCreation)
                    {
                      collectionDescriptor.Values.Add(ParseObjectCreation(objCreation, localVars));
                    }
                  }
                  break;
                case "ApplyResources":
                  var property2 = FindProperty(localVars, invocation.ArgumentList.Arguments[0].Expression);
                  if (property2 != null)
                  {
                    if (property2.Value is ObjectDescriptor objDescr)
                      objDescr.Localized = true;
                  }
                  break;
              }
            }
          }
        }
      }
      return root;
    }

    private static MethodDeclarationSyntax FindInitializeComponent(ClassDeclarationSyntax classPart)
      => classPart.DescendantNodes().OfType<MethodDeclarationSyntax>().FirstOrDefault(x => x.Identifier.ValueText == "InitializeComponent");

    private static void AddFieldProperties(RootObjectDescriptor rootModel, ClassDeclarationSyntax classPart,
      Func<string, bool> filter = null)
    {
      foreach (var member in classPart.ChildNodes().OfType<FieldDeclarationSyntax>())
      {
        var access = ParseModifiers(member.Modifiers.Select(m => m.ValueText).ToArray());
        foreach (var fieldName in member.Declaration.Variables.Select(variable => variable.Identifier.ValueText))
        {
          if (filter == null || filter(fieldName))
          {
            if (!rootModel.HasProperty(fieldName))
              rootModel.AddProperty(new Property
              {
                Name = fieldName,
                Type = PropertyType.Property,
                Modifiers = access,
                IsOwnProperty = true
              });
          }
        }
      }
    }

    private static AccessModifiers ParseModifiers(string[] toArray)
    {
      var result = AccessModifiers.Private;
      foreach (var access in toArray)
      {
        switch (access)
        {
          case "public":
            result |= AccessModifiers.Public;
            break;
          case "protected":
            result |= AccessModifiers.Protected;
            break;
          case "internal":
            result |= AccessModifiers.Internal;
            break;
        }
      }
      return result;
    }

    private static BaseDescriptor ParseValue(ExpressionSyntax expr, Dictionary<string, BaseDescriptor> contextVariables)
    {
      switch (expr)
      {
        case ObjectCreationExpressionSyntax objectCreation:
          return ParseObjectCreation(objectCreation, contextVariables);
        case IdentifierNameSyntax identifier:
          return contextVariables.TryGetValue(identifier.Identifier.ValueText, out var variable) ? variable : ReadConst(expr);
        case MemberAccessExpressionSyntax member:
          return new MemberDescriptor
          {
            MemberType = MemberTypes.Property,
            Name = member.Name.Identifier.ValueText,
            Owner = member.Expression.ToString()
          };
        case InvocationExpressionSyntax invocation:
          return new MemberDescriptor
          {
            MemberType = MemberTypes.Method,
            Name = GetName(invocation.Expression),
            Owner = GetTypeName(invocation.Expression),
            Arguments = invocation.ArgumentList.Arguments.Select(a => ReadConst(a.Expression)).ToArray()
          };
        case ParenthesizedExpressionSyntax parenthesized:
          return ParseValue(parenthesized.Expression, contextVariables);
        case CastExpressionSyntax cast:
          return ReadCast(contextVariables, cast);
        case BinaryExpressionSyntax binOr when binOr.Kind() == SyntaxKind.BitwiseOrExpression:
          return ReadEnumConcatenation(binOr, contextVariables);
        default:
          return ReadConst(expr);
      }
    }

    private static string GetTypeName(ExpressionSyntax expr)
    {
      return (expr as MemberAccessExpressionSyntax)?.Expression.ToString();
    }

    private static string GetName(ExpressionSyntax expr)
    {
      return expr is MemberAccessExpressionSyntax memberAccess ?
        memberAccess.Name.Identifier.ValueText : expr.ToString();
    }

    private static BaseDescriptor ReadCast(Dictionary<string, BaseDescriptor> contextVariables, CastExpressionSyntax cast)
    {
      var result = ParseValue(cast.Expression, contextVariables);
      if (result is ObjectDescriptor obj)
      {
        obj.TypeName = cast.Type.ToString();
      }
      else if (result is ConstDescriptor constant)
      {
        constant.TypeName = cast.Type.ToString();
        var typeCode = CSharpCodeService.GetTypeCode(constant.TypeName);
        if (typeCode != TypeCode.Empty)
        {
          try
          {
            constant.Value = Convert.ChangeType(constant.Value, typeCode);
          }
          catch (Exception) { }
        }
      }
      return result;
    }

    private static ObjectDescriptor ParseObjectCreation(ObjectCreationExpressionSyntax newExpr, Dictionary<string, BaseDescriptor> context)
    {
      var type = newExpr.Type.GetText()?.ToString();
      var obj = new ObjectDescriptor { TypeName = type };
      if (newExpr.ArgumentList?.Arguments is { Count: > 0 } arguments)
      {
        obj.ConstructorArguments = arguments.Select(a => ParseValue(a.Expression, context)).ToArray();
      }
      return obj;
    }

    private static ConstDescriptor ReadConst(ExpressionSyntax expr)
    {
      switch (expr)
      {
        case LiteralExpressionSyntax literal:
          return new ConstDescriptor { Value = literal.Token.Value };
        case BinaryExpressionSyntax binaryExpr when binaryExpr.Kind() == SyntaxKind.AddExpression &&
                                                    binaryExpr.Right is var binaryRight &&
                                                    ReadConst(binaryRight).Value is string rightStr:
          var leftExpr = binaryExpr.Left;
          var leftStr = leftExpr is BinaryExpressionSyntax binaryLeft ? ReadBinaryExpressionInCircle(binaryLeft) : ReadConst(leftExpr).Value as string;
          return new ConstDescriptor { Value = leftStr + rightStr };
        case ParenthesizedExpressionSyntax parenthesized:
          return ReadConst(parenthesized.Expression);
        case CastExpressionSyntax cast:
          return ReadConst(cast.Expression);
        default:
          return new ConstDescriptor { Value = expr.ToString() };
      }
    }

    private static BaseDescriptor ReadEnumConcatenation(BinaryExpressionSyntax binaryOr, Dictionary<string, BaseDescriptor> contextVariables)
    {
      var left = ParseValue(binaryOr.Left, contextVariables);
      var right = ParseValue(binaryOr.Right, contextVariables);
      if (left is MemberDescriptor mLeft && right is MemberDescriptor mRight && mLeft.Owner == mRight.Owner)
      {
        return new MemberDescriptor { MemberType = MemberTypes.Property, Name = mLeft.Name + ", " + mRight.Name, Owner = mLeft.Owner };
      }
      return new ConstDescriptor { Value = binaryOr.ToString() };
    }

    private static string ReadBinaryExpressionInCircle(BinaryExpressionSyntax binaryExpression)
    {
      var result = new StringBuilder();

      var currExpr = (ExpressionSyntax)binaryExpression;
      while (true)
      {
        if (currExpr is BinaryExpressionSyntax { RawKind: ((int)SyntaxKind.AddExpression), } currBinaryExpr)
        {
          var rightExpr = (currBinaryExpr).Right;
          result.Insert(0, ReadConst(rightExpr).Value as string ?? "");
          var leftExpr = (currBinaryExpr).Left;
          if (leftExpr is BinaryExpressionSyntax)
            currExpr = (BinaryExpressionSyntax)leftExpr;
          else
          {
            result.Insert(0, ReadConst(leftExpr).Value as string ?? "");
            break;
          }
        }
        else
        {
          result.Insert(0, ReadConst(currExpr).Value as string ?? "");
          break;
        }
      }

      return result.ToString();
    }

    private static Property FindProperty(Dictionary<string, BaseDescriptor> localVars, ExpressionSyntax syntax)
    {
      if (syntax is MemberAccessExpressionSyntax memberAccess)
      {
        if (memberAccess.Expression is ThisExpressionSyntax)
        {
          if (memberAccess.Name is IdentifierNameSyntax identifierName)
          {
            var obj = (ObjectDescriptor)localVars["this"];
            var fieldName = identifierName.Identifier.ValueText;
            return obj.GetProperty(fieldName);
          }
        }
        else
        {
          if (memberAccess is { Expression: MemberAccessExpressionSyntax expression, Name: IdentifierNameSyntax identifier })
          {
            var result = FindProperty(localVars, expression);
            if (result != null)
            {
              result.Value ??= new ObjectDescriptor();
              var value = result.Value;
              var fieldName = identifier.Identifier.ValueText;
              if (value is ObjectDescriptor obj)
                return obj.GetProperty(fieldName);
            }
          }
          else if (memberAccess.Expression is IdentifierNameSyntax name)
          {
            var obj = localVars.TryGetValue(name.Identifier.ValueText, out var local) ? local as ObjectDescriptor : null;
            var firstPropName = memberAccess.Name.ToString();
            return obj?.GetProperty(firstPropName);
          }
        }
      }
      return null;
    }
  }
}
