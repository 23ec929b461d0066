/*
 * Static extension helpers that inspect and rewrite report expression trees. Most queries walk
 * every node that Flatten yields over Children and test it for a reference kind, a named function
 * or a collection property. Many of them return false or an empty result at once for null, empty
 * or constant expressions. Page-level detection (IsPageLevelExpression) takes precedence over
 * data-time detection (HasDataTimeRefs, parameter references) inside IsDataTime. Aggregate
 * detection sends each unqualified aggregate call through ArgumentCount and ResolveParams to
 * decide whether a scope argument was given. ReplaceFields, ReplaceRowNumber and Replace rebuild
 * the tree recursively, returning new node objects with empty source text.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using GrapeCity.Enterprise.Data.Expressions;
using GrapeCity.Enterprise.Data.Expressions.Evaluation;
using GrapeCity.Enterprise.Data.Expressions.Tools;


namespace GrapeCity.ActiveReports.Rdl.Tools
{
  public static class ExpressionInfoExtensions
  {
    /// <summary>
    /// Checks whether expression contains aggregates.
    /// </summary>
    /// <param name="e">Expression</param>
    /// <returns>True if expression contains at least one aggregate.</returns>
    public static bool ContainsAggregates(this ExpressionInfo e)
    {
      // True as soon as one node is an unqualified call whose name is in Aggregates; scope
      // arguments play no part here.
      return GetAggregates(e).Any();
    }

    /// <summary>
    /// Checks whether expression contains aggregates with scope
    /// </summary>
    /// <param name="expressionInfo">Expression to check</param>
    /// <returns>True if expression contains at least one aggregate with scope</returns>
    public static bool ContainsAggregatesWithScope(this ExpressionInfo expressionInfo)
    {
      // A Nothing scope also counts as specified, so Sum(x, Nothing) gives true while Sum(x) gives
      // false; see DescribeImpl.
      return GetAggregates(expressionInfo).Any(t => t.IsScopeSpecified);
    }

    /// <summary>
    /// Gets fields referenced in expression
    /// </summary>
    /// <param name="expression">Expression</param>
    /// <returns>Array of field names</returns>
    public static string[] GetReferencedFields(this ExpressionInfo expression)
    {
      return GetExpressionReferences(expression, ExpressionReferenceType.Fields);
    }

    /// <summary>
    /// Uses the same lookup as GetReferencedFields, so constant expressions and references that
    /// evaluate to an empty name give false.
    /// </summary>
    public static bool ReferencesFields(this ExpressionInfo expression)
    {
      return GetExpressionReferences(expression, ExpressionReferenceType.Fields).Any();
    }

    public static bool ReferencesDataSets(this ExpressionInfo expression)
    {
      return GetExpressionReferences(expression, ExpressionReferenceType.DataSets).Any();
    }

    public static bool ReferencesDataSource(this ExpressionInfo expression)
    {
      return GetExpressionReferences(expression, ExpressionReferenceType.DataSources).Any();
    }

    /// <summary>
    /// Gets parameters referenced in expression
    /// </summary>
    /// <param name="expression">Expression</param>
    /// <returns>Array of parameter names</returns>
    public static string[] GetReferencedParameters(this ExpressionInfo expression)
    {
      return GetExpressionReferences(expression, ExpressionReferenceType.Parameters);
    }

    /// <summary>
    /// Gets report items referenced in expression
    /// </summary>
    /// <param name="expression">Expression</param>
    /// <returns>Array of report item names</returns>
    public static string[] GetReferencedReportItems(this ExpressionInfo expression)
    {
      return GetExpressionReferences(expression, ExpressionReferenceType.ReportItems);
    }

    /// <summary>
    /// Checks whether expression has references to functions like
    /// RunningValue and RowNumber
    /// </summary>
    /// <param name="expression">Expression</param>
    /// <returns>True if has refs.</returns>
    public static bool ContainsRunningValueOrRowNumber(this ExpressionInfo expression)
    {
      // Constant and empty expressions cannot hold calls, so the tree walk is skipped for them.
      if (expression.IsNullOrEmpty() || expression.IsConstant)
        return false;
      return expression
        .Flatten(t => t.Children())
        .Any(t => t.IsFunc("RunningValue", "RowNumber"));
    }

    /// <summary>
    /// Collection names passed to FindReference as the reference kind; GetExpressionReferences
    /// accepts any of these strings as its type argument.
    /// </summary>
    static class ExpressionReferenceType
    {
      public const string ReportItems = "ReportItems";
      public const string DataSets = "DataSets";
      public const string DataSources = "DataSources";
      public const string Fields = "Fields";
      public const string Parameters = "Parameters";
    }

    /// <summary>
    /// Gets array of values of specified data reference type
    /// </summary>
    public static string[] GetExpressionReferences(this ExpressionInfo expression, string type)
    {
      // Returns an empty array rather than null, so callers can call Any or iterate the result
      // without a null check.
      if (expression.IsNullOrEmpty() || expression.IsConstant)
        return new string[0];
      // The HashSet collapses repeated references to the same name into one entry, and the order
      // of the returned array is not defined; references whose name is an empty string are dropped
      // before evaluation.
      return new HashSet<string>(expression.Flatten(t => t.Children())
        .Select(t => new { t, r = t.FindReference(type) })
        .Where(by => by.r != null && !by.r.IsEmptyString)
        .Select(by => by.r.EvalConstString()))
        .ToArray();
    }

    /// <summary>
    /// Resolves the reference to report item from the <paramref name="expression"/>
    /// Expression may be in the form of ReportItems!TextBox1.Value or ReportItems!TextBox1 or ReportItems("TextBox1").Value
    /// or ReportItems("TextBox1"), etc.
    /// </summary>
    /// <param name="expression">Report item expression.</param>
    /// <returns>Name of referenced report item.</returns>
    public static string ResolveReportItemReference(ExpressionInfo expression)
    {
      // For a trailing .Value or .Name (compared ignoring case) the lookup runs on the qualifier,
      // so ReportItems!TextBox1.Value resolves through its ReportItems!TextBox1 part; every other
      // shape is searched as a whole.
      if (expression is IdentifierExpressionInfo info)
      {
        if (info.Qualifier != null && (string.Equals(info.Identifier, "Value", StringComparison.OrdinalIgnoreCase) ||
          string.Equals(info.Identifier, "Name", StringComparison.OrdinalIgnoreCase)))
          return (string)info.Qualifier.FindReference(ExpressionReferenceType.ReportItems);
      }

      return (string)expression.FindReference(ExpressionReferenceType.ReportItems);
    }



    public static bool ContainsRowNumber(this ExpressionInfo expression)
    {
      if (expression.IsNullOrEmpty() || expression.IsConstant)
        return false;
      return expression
        .Flatten(t => t.Children())
        .Any(t => t.IsFunc("RowNumber"));
    }

    /// <summary>
    /// Identifies if it is an expression that will be delayed in rendering content
    /// because it references values available only on page level.
    /// </summary>
    public static bool IsDelayedContentExpression(this ExpressionInfo expression)
    {
      return IsPageLevelExpression(expression);
    }

    /// <summary>
    /// Checks run from cheapest-to-name to the general function scan and return on the first hit,
    /// so an expression with a Fields reference never reaches the function test.
    /// </summary>
    public static bool HasDataTimeRefs(this ExpressionInfo expression)
    {
      if (expression.IsNullOrEmpty())
        return false;

      if (HasFieldRefs(expression))
        return true;

      if (HasCustomCodeDataTimeRefs(expression))
        return true;

      if (HasUserContextRefs(expression))
        return true;

      if (HasSlicersRefs(expression))
        return true;

      // Final check: an unqualified call to one of the DataTimeFunctions names, looked up with
      // exact case.
      return expression.Flatten(t => t.Children()).Any(t =>
      {
        if (t is not FunctionExpressionInfo fe || fe.Qualifier != null)
          return false;
        // RunningValue with a constant first argument is treated as page-level by
        // IsPageLevelExpression, so it is excluded here to keep the two classifications apart.
        if (string.Equals(fe.MethodName, "RunningValue", StringComparison.OrdinalIgnoreCase) &&
          fe.Arguments.Length > 0 && fe.Arguments[0].IsConstant)
        {
          return false;
        }
        return DataTimeFunctions.Contains(fe.MethodName);
      });
    }

    // Custom code is treated as data-bound unless every Code reference
    // is a call that has at least one page-level argument.
    private static bool HasCustomCodeDataTimeRefs(this ExpressionInfo expression)
    {
      // Counts every identifier named Code, ignoring case, whether it qualifies a call or stands
      // alone.
      var codeIndexerCount = expression.Flatten(x => x.Children())
        .Count(x => x is IdentifierExpressionInfo id && string.Equals(id.Identifier, "Code", StringComparison.OrdinalIgnoreCase));
      if (codeIndexerCount > 0)
      {
        // Counts calls qualified by Code that pass at least one page-level argument, such as
        // Code.F(Globals!PageNumber).
        var customCodeRefs = expression
          .Flatten(x => x.Children())
          .OfType<FunctionExpressionInfo>()
          .Where(funcExpr => funcExpr.Qualifier is IdentifierExpressionInfo id && string.Equals(id.Identifier, "Code", StringComparison.OrdinalIgnoreCase))
          .Where(customCodeFuncExpr => customCodeFuncExpr.Arguments.Any(x => IsPageLevelExpression(x)))
          .Count();
        // Every Code identifier must be matched by such a call; with two Code identifiers and only
        // one qualifying call, 1 < 2 and the expression is data-bound.
        if (customCodeRefs < codeIndexerCount)
          return true;
      }

      return false;
    }

    private static bool HasFieldRefs(this ExpressionInfo e)
    {
      if (e.IsNullOrEmpty() || e.IsConstant)
        return false;

      // Any node carrying a Fields reference counts, including field references nested inside
      // function arguments.
      if (e.Flatten(t => t.Children()).Any(t => t.FindReference("Fields") != null))
        return true;

      // A GetFields call counts as a field reference whatever its qualifier, and its name is
      // compared ignoring case.
      if (e.Flatten(t => t.Children()).OfType<FunctionExpressionInfo>().Any(f => string.Equals(f.MethodName, "GetFields", StringComparison.OrdinalIgnoreCase)))
        return true;

      return false;
    }

    /// <summary>
    /// Identifies is expression references data source field, parameter or data set field.
    /// </summary>
    public static bool IsDataTime(this ExpressionInfo e)
    {
      if (e.IsNullOrEmpty() || e.IsConstant)
        return false;

      // The page-level test runs before the data tests, so an expression that mixes
      // Globals!PageNumber with Fields references is not reported as data-time.
      if (e.IsPageLevelExpression())
        return false;

      return e.HasDataTimeRefs() || e.HasParamsRefs();
    }

    /// <summary>
    /// Identifies that expression contains at least one of the variables available only on page level (PageNumber, TotalPages, ReportItems).
    /// </summary>
    public static bool IsPageLevelExpression(this ExpressionInfo expression)
    {
      if (expression.IsNullOrEmpty() || expression.IsConstant)
        return false;
      // Page-level when a node is a Globals page property, refers to ReportItems, is an
      // unqualified ReportItems or CumulativeTotal call, or is RunningValue whose first argument
      // is constant.
      return expression.Flatten(t => t.Children()).Any(t => IsPropertyRef(t, "Globals", PageProperties) ||
        t.HasRefsToId("ReportItems") ||
        t.IsFunc("ReportItems", "CumulativeTotal") ||
        t.IsFunc("RunningValue", args => args.Length != 0 && args[0].IsConstant));
    }

    /// <summary>
    /// Gets cumulative expressions that need second step calculations from an expression
    /// For example: (Globals.CumulativeTotalPages + RunningValue(Fields.Total, Sum, Nothing))
    /// Will return both Globals.CumulativeTotalPages and RunningValue(Fields.Total, Sum, Nothing)
    /// </summary>
    /// <param name="expr">An expression</param>
    public static IEnumerable<ExpressionInfo> GetCumulativeExprs(this ExpressionInfo expr)
    {
      // Unlike most queries here there is no null or constant guard, and the sequence is evaluated
      // lazily when enumerated.
      return expr.Flatten(e => e.Children()).Where(e => e.IsFunc("CumulativeTotal", "RunningValue"));
    }

    /// <summary>
    /// Matches only unqualified calls, ignoring case in the name, and then lets the caller inspect
    /// the argument array, for example to require a constant first argument.
    /// </summary>
    private static bool IsFunc(this ExpressionInfo t, string name, Func<ExpressionInfo[], bool> argumentsPredicate)
    {
      return t is FunctionExpressionInfo f &&
        f.Qualifier == null &&
        string.Equals(f.MethodName, name, StringComparison.OrdinalIgnoreCase) &&
        argumentsPredicate(f.Arguments);
    }

    /// <summary>
    /// Not an extension method; qualified calls such as X.CumulativeTotal() do not match.
    /// </summary>
    public static bool HasCumulativeTotal(ExpressionInfo e)
    {
      if (e.IsNullOrEmpty() || e.IsConstant)
        return false;
      return e.Flatten(t => t.Children()).Any(t => IsCumulativeTotal(t));
    }

    private static bool IsCumulativeTotal(ExpressionInfo t)
    {
      return t is FunctionExpressionInfo fe && fe.Qualifier == null && string.Equals(fe.MethodName, "CumulativeTotal", StringComparison.OrdinalIgnoreCase);
    }

    public static bool HasParamsRefs(this ExpressionInfo e)
    {
      // Compares the identifier's expression text with exact case, so a differently cased
      // Parameters is not found.
      return e.Flatten(t => t.Children()).OfType<IdentifierExpressionInfo>().Any(t => t.Expression == "Parameters");
    }

    public static bool HasIdentifierRefs(this ExpressionInfo e, params string[] ids)
    {
      // Array.IndexOf compares with ordinal, case-sensitive string equality, so ids must match the
      // expression text exactly.
      return e.Flatten(t => t.Children()).OfType<IdentifierExpressionInfo>().Any(t => Array.IndexOf(ids, t.Expression) >= 0);
    }

    public static bool HasSlicersRefs(this ExpressionInfo e)
    {
      return e.Flatten(t => t.Children()).OfType<IdentifierExpressionInfo>().Any(t => t.Expression == "Slicers");
    }

    public static bool HasCustomCodeRefs(this ExpressionInfo e)
    {
      // Unlike the neighbouring identifier checks, Code is matched ignoring case.
      return e.Flatten(t => t.Children()).OfType<IdentifierExpressionInfo>().Any(t => t.Expression.Equals("Code", StringComparison.OrdinalIgnoreCase));
    }

    private static bool HasUserContextRefs(this ExpressionInfo e)
    {
      return e.Flatten(t => t.Children()).OfType<IdentifierExpressionInfo>().Any(t => t.Expression == "UserContext");
    }

    public static bool IsThemeExpression(this ExpressionInfo expr)
    {
      return expr.HasRefsToId("Theme");
    }

    public static bool IsPartPropertyExpression(this ExpressionInfo expr)
    {
      return expr.HasRefsToId("PartProperties");
    }

    /// <summary>
    /// Returns true if the expression is a compound expression such as UCase(Fields!Reference.Value) & " " & LCase(Fields!Reference.Value)
    /// </summary>
    /// <param name="expr">Expression</param>
    public static bool IsCompoundExpression(this ExpressionInfo expr)
    {
      // Null-safe; the node must report IsExpression as well as be a CompoundExpressionInfo.
      return (expr != null && expr.IsExpression && expr is CompoundExpressionInfo);
    }
    public static bool HasMeReferences(this ExpressionInfo expr)
    {
      return expr.HasRefsToId("Me");
    }
    private static bool HasDocumentMapProperty(this ExpressionInfo expr, string propertyName)
    {
      // Returns false for null or non-expression values before walking, then looks for
      // DocumentMap.propertyName in either identifier or call form through IsPropertyRef.
      return expr != null &&
        expr.IsExpression &&
        expr.Flatten(x => x.Children())
        .Any(
          x => IsPropertyRef(x, "DocumentMap", propertyName));
    }
    public static bool HasDocumentMapReferences(this ExpressionInfo expr)
    {
      return expr.HasRefsToId("DocumentMap");
    }
    private const string DocumentMapId = "DocumentMap";
    public static bool HasDocumentMapPageNumber(this ExpressionInfo expr)
    {
      return HasDocumentMapProperty(expr, "PageNumber");
    }
    public static bool HasDocumentMapPath(this ExpressionInfo expr)
    {
      return HasDocumentMapProperty(expr, "Path");
    }

    public static bool IsThemeConstantsExpression(this ExpressionInfo expression)
    {
      if (expression.IsNullOrEmpty() || expression.IsConstant)
        return false;
      // Matches a Constants call qualified by a Theme identifier, with both names compared
      // ignoring case.
      var lastRes = expression.Flatten(t => t.Children())
        .Any(t => t is FunctionExpressionInfo fe &&
        string.Equals(fe.MethodName, "Constants", StringComparison.OrdinalIgnoreCase) &&
        fe.Qualifier is IdentifierExpressionInfo id &&
        string.Equals(id.Identifier, "Theme", StringComparison.OrdinalIgnoreCase));
      return lastRes;
    }

    /// <summary>
    /// Check whether this expression has Cumulative expressions
    /// </summary>
    /// <param name="e">Expression info to check.</param>
    /// <returns>True if expression contains cumulative page references or CumulativeTotal.</returns>
    public static bool HasCumulativeExpressions(this ExpressionInfo e)
    {
      if (e.IsNullOrEmpty() || e.IsConstant)
        return false;
      // Only the two cumulative Globals properties count, plus unqualified CumulativeTotal calls;
      // plain PageNumber or TotalPages does not.
      var lastRes = e.Flatten(t => t.Children()).Any(t => IsPropertyRef(t, "Globals", new[] { "CumulativePageNumber", "CumulativeTotalPages" }) || t.IsFunc("CumulativeTotal"));
      return lastRes;
    }

    public static bool IsPropertyRef(this ExpressionInfo e, string collectionName, params string[] properties)
    {
      // Identifier form, as in Globals.PageNumber: the property name must match exactly and the
      // qualifier must be the collection; a matching name under another qualifier returns false
      // without trying the call forms.
      if (e is IdentifierExpressionInfo id && properties.Contains(id.Identifier))
        return id.Qualifier.IsId(collectionName);
      if (e is FunctionExpressionInfo f && f.Arguments.Length == 1)
      {
        // Call form Globals("PageNumber"): the single argument is evaluated as a constant and
        // compared ignoring case.
        if (f.Qualifier == null && string.Equals(f.MethodName, collectionName, StringComparison.OrdinalIgnoreCase))
        {
          var arg = f.Arguments[0];
          return arg != null && Contains(properties, arg.EvalConst(false));
        }
        // Any one-argument method called on the collection identifier is read the same way,
        // whatever the method name.
        if (f.Qualifier.IsId(collectionName))
        {
          var arg = f.Arguments[0];
          return arg != null && Contains(properties, arg.EvalConst(false));
        }
      }
      return false;
    }

    private static bool Contains(string[] values, object value)
    {
      // Convert.ToString returns an empty string for a null value, so a non-constant argument
      // matches no property name.
      var name = Convert.ToString(value, CultureInfo.InvariantCulture);
      return values.Any(p =>
        StringComparer.InvariantCultureIgnoreCase.Equals(p, name));
    }

    /// <summary>
    /// Globals properties whose values are only known after pagination; IsPageLevelExpression looks
    /// them up.
    /// </summary>
    static readonly string[] PageProperties = new string[]
    {
      "PageNumber",
      "PageNumberInSection",
      "TotalPages",
      "TotalPagesInSection",
      "CumulativePageNumber",
      "CumulativeTotalPages",
    };

    /// <summary>
    /// Row- and group-dependent functions that HasDataTimeRefs treats as needing data; lookups are
    /// case-sensitive.
    /// </summary>
    private static readonly HashSet<string> DataTimeFunctions =
      new HashSet<string> { "CountRows", "RowNumber", "GroupIndex", "RunningValue", "Level" };

    /// <summary>
    /// Rebuilds the tree, handing each field-bearing node to replaceField together with the Fields
    /// reference found in it; the callback's result takes that node's place.
    /// </summary>
    public static ExpressionInfo ReplaceFields(
    this ExpressionInfo expression,
    Func<ExpressionInfo, /* parent expression */
      ExpressionInfo, /* fields expression */
      ExpressionInfo> replaceField)
    {
      // Also stops recursion when a qualifier or argument is null, which is why this guard comes
      // before the callback check.
      if (expression == null)
        return null;
      if (replaceField == null)
        throw new ArgumentNullException(nameof(replaceField));
      if (expression is FunctionExpressionInfo infoFx)
      {
        // When the call itself carries a Fields reference the whole call is passed to replaceField
        // and its arguments are not visited.
        var fieldsRef = expression.FindReference("Fields");
        if (fieldsRef != null)
          return replaceField(infoFx, fieldsRef);
        // Unqualified Lookup and LookupSet calls, matched with exact case, are returned unchanged
        // together with everything inside them.
        if (infoFx.Qualifier == null)
          if (infoFx.MethodName == "Lookup" || infoFx.MethodName == "LookupSet")
            return infoFx;
        // Otherwise qualifier and every argument are rewritten, and a new call node with empty
        // source text replaces the original.
        var inf = ReplaceFields(infoFx.Qualifier, replaceField);
        var arguments = infoFx.Arguments.Select(a => ReplaceFields(a, replaceField));
        return new FunctionExpressionInfo(string.Empty, expression.ResultType, inf, infoFx.MethodName,
          arguments.ToArray());
      }
      if (expression is CompoundExpressionInfo infoComp)
      {
        // binary operators
        var left = ReplaceFields(infoComp.InfoLeft, replaceField);
        var right = ReplaceFields(infoComp.InfoRight, replaceField);
        return new CompoundExpressionInfo(string.Empty, expression.ResultType, left, right, infoComp.OperatorType);
      }
      if (expression is IntrinsicCastExpressionInfo infoCast)
      {
        var value = ReplaceFields(infoCast.Value, replaceField);
        return new IntrinsicCastExpressionInfo(
          string.Empty,
          value,
          expression.ResultType,
          infoCast.IntrinsicType);
      }
      if (expression is IdentifierExpressionInfo infoId)
      {
        // Support Fields.Items.Value
        var fieldsRef = infoId.Qualifier.FindReference("Fields");
        // Only the form ending in .Value is replaced here, with the identifier node as parent;
        // other identifiers keep their name and only their qualifier is rewritten.
        if (fieldsRef != null && string.Equals(infoId.Identifier, "Value", StringComparison.OrdinalIgnoreCase))
          return replaceField(infoId, fieldsRef);
        var q = ReplaceFields(infoId.Qualifier, replaceField);
        return new IdentifierExpressionInfo(string.Empty, infoId.ResultType, q, infoId.Identifier);
      }
      // Constants and any other node kinds are returned as they are.
      return expression;
    }

    /// <summary>
    /// Replaces every unqualified RowNumber call, whatever its arguments, with an integer constant;
    /// for RowNumber(Nothing) + 1 and rowNumber 5 the result is the tree for 5 + 1.
    /// </summary>
    public static ExpressionInfo ReplaceRowNumber(ExpressionInfo expression, int rowNumber)
    {
      if (expression is FunctionExpressionInfo func)
      {
        // The call's arguments are discarded together with the call.
        if (func.Qualifier == null && string.Equals(func.MethodName, "RowNumber", StringComparison.OrdinalIgnoreCase))
          return new ConstantExpressionInfo(string.Empty, rowNumber, ExpressionResultType.Integer, false);
        // A null qualifier matches no type pattern and comes back as null, so unqualified calls
        // are rebuilt without one.
        var qualifier = ReplaceRowNumber(func.Qualifier, rowNumber);
        var arguments = func.Arguments.Select(a => ReplaceRowNumber(a, rowNumber));
        return new FunctionExpressionInfo(string.Empty, expression.ResultType, qualifier, func.MethodName, arguments.ToArray());
      }
      if (expression is CompoundExpressionInfo op)
      {
        var left = ReplaceRowNumber(op.InfoLeft, rowNumber);
        var right = ReplaceRowNumber(op.InfoRight, rowNumber);
        return new CompoundExpressionInfo(string.Empty, expression.ResultType, left, right, op.OperatorType);
      }
      if (expression is IntrinsicCastExpressionInfo ice)
      {
        var val = ReplaceRowNumber(ice.Value, rowNumber);
        return new IntrinsicCastExpressionInfo(string.Empty, val, expression.ResultType, ice.IntrinsicType);
      }
      // Identifiers and other nodes are returned as is, so RowNumber is not searched inside
      // identifier qualifiers.
      return expression;
    }

    /// <summary>
    /// replaceFn is applied to a node before its children; it returns the node to use and whether
    /// to descend into that returned node.
    /// </summary>
    public static ExpressionInfo Replace(this ExpressionInfo expr, Func<ExpressionInfo, Tuple<ExpressionInfo, bool>> replaceFn)
    {
      var (Item1, Item2) = replaceFn(expr);
      expr = Item1;
      // A false flag keeps the returned node and its whole subtree untouched.
      if (Item2 == false)
        return expr;
      // Children are rebuilt from the replaced node, not the original, so a replacement's own
      // children are also offered to replaceFn.
      if (expr is CompoundExpressionInfo ce)
        return new CompoundExpressionInfo(string.Empty, ce.ResultType, ce.InfoLeft.Replace(replaceFn), ce.InfoRight?.Replace(replaceFn), ce.OperatorType);
      if (expr is FunctionExpressionInfo fun)
        return new FunctionExpressionInfo(string.Empty, fun.ResultType, fun.Qualifier?.Replace(replaceFn), fun.MethodName, fun.Arguments.Select(x => x.Replace(replaceFn)).ToArray());
      if (expr is IntrinsicCastExpressionInfo ice)
        return new IntrinsicCastExpressionInfo(string.Empty, ice.Value?.Replace(replaceFn), ice.ResultType, ice.IntrinsicType);
      if (expr is IdentifierExpressionInfo id)
        return new IdentifierExpressionInfo(string.Empty, id.ResultType, id.Qualifier?.Replace(replaceFn), id.Identifier);
      // Unlike ReplaceFields and ReplaceRowNumber, this walk also descends into NewExpressionInfo
      // arguments.
      if (expr is NewExpressionInfo n)
        return new NewExpressionInfo(string.Empty, n.ResultType, n.QualifierName, n.Arguments.Select(x => x.Replace(replaceFn)).ToArray());
      return expr;
    }

    /// <summary>
    /// Gets a collection of aggregate information from expression. Includes a scope information parameter.
    /// Descends only into the collections it knows: CompoundExpressionInfo, FunctionExpressionInfo.
    /// Every other ExpressionInfo type (IdentifierExpressionInfo, ConstantExpressionInfo, NewExpressionInfo,
    /// IntrinsicCastExpressionInfo, ConversionExpressionInfo, NothingExpressionInfo,
    /// UnknownExpressionInfo, ParseNowExpressionInfo, ToDateExpressionInfo) is a leaf that cannot syntactically
    /// contain an aggregate call — Describe returns null for it by construction.
    /// </summary>
    /// <param name="e">Expression to parse.</param>
    /// <returns>A sequence with all descendants which are aggregates.</returns>
    private static IEnumerable<AggregateInfo> GetAggregates(this ExpressionInfo e)
    {
      // Each node is described once and only nodes that yield an AggregateInfo are kept; the
      // sequence is lazy, so Any in the callers can stop early.
      return e.Flatten(x => x.Children()).Select(f => new { f, a = DescribeExpr(f) }).Where(by => by.a != null).Select(by => by.a);
    }

    private static AggregateInfo DescribeExpr(ExpressionInfo expr)
    {
      return expr is FunctionExpressionInfo fn ? Describe(fn) : null;
    }

    private static AggregateInfo Describe(FunctionExpressionInfo expr)
    {
      // The name must be an exact-case member of Aggregates and the call must have no qualifier.
      if (expr != null && expr.Qualifier == null && Aggregates.Contains(expr.MethodName))
        return DescribeImpl(expr.MethodName, expr.Arguments);
      return null;
    }

    private class AggregateInfo
    {
      public bool IsScopeSpecified;
    }

    /// <summary>
    /// Aggregate names recognized by Describe and by the AggregateIf check in ArgumentCount; the
    /// set uses case-sensitive comparison.
    /// </summary>
    public static HashSet<string> Aggregates = new HashSet<string>
    {
      "Sum", "Avg", "Max", "Min", "Count",
      "CountDistinct", "CountRows", "StDev", "StDevP",
      "Var", "VarP", "First", "Last", "Aggregate",
      "Median", "Mode", "DistinctSum", "AggregateIf", "ToArray",
    };

    /// <summary>
    /// Returns null when the argument list is malformed, so such calls are not counted as
    /// aggregates at all.
    /// </summary>
    private static AggregateInfo DescribeImpl(string fn, ExpressionInfo[] args, bool isRunningValue = false)
    {
      if (fn == null)
        return null;
      // paramsCount is the index of the first argument after the aggregate's own inputs; a
      // negative value marks an unsupported form, and too few arguments reject the call.
      var paramsCount = ArgumentCount(fn, args);
      if (paramsCount < 0 || (paramsCount > 0 && args.Length < paramsCount))
        return null;
      var scopeName = string.Empty; // indicates parent group
      var isNothingScope = false; // indicates Nothing keyword for scope
      var isRecursive = false; // indicates recursive flag
      ResolveParams(args, paramsCount, ref scopeName, ref isNothingScope, ref isRecursive);
      if (isRunningValue)
      {
        // Recursive flag does not working for RunningValue.
        if (isRecursive)
          return null;
        // RunningValue function with Nothing parameter used as isRunningValue report item
        if (string.IsNullOrEmpty(scopeName))
          isNothingScope = true;
      }
      // Sum(x, "Group1") sets scopeName to Group1 and Sum(x, Nothing) sets isNothingScope, both
      // giving true; Sum(x) leaves both unset and gives false.
      return new AggregateInfo
      {
        // A Nothing scope indicates the immediate parent group and should be considered as specifying the scope.
        IsScopeSpecified = isNothingScope || !string.IsNullOrEmpty(scopeName),
      };
    }

    /// <summary>
    /// Three separate switches: CountRows takes its scope first, DistinctSum after two arguments,
    /// and every other aggregate after one.
    /// </summary>
    private static int ArgumentCount(string fn, ExpressionInfo[] args)
    {
      switch (fn)
      {
        case "CountRows": return 0;
      }
      switch (fn)
      {
        case "DistinctSum": return 2;
      }
      switch (fn)
      {
        // AggregateIf names its inner aggregate in the second argument; with Sum there the count
        // is 3, so the scope is read from args[3].
        case "AggregateIf":
          if (args.Length >= 2)
          {
            var name = EvalScopeName(args[1]);
            if (Aggregates.Contains(name) == false) return -1;
            // An unknown inner name or a nested AggregateIf yields -1, and with fewer than two
            // arguments there is no name to read.
            if (name == "AggregateIf") return -1; // nested AggregateIf not support
            switch (name)
            {
              case "DistinctSum": return 4;
              case "CountRows": return 2; // scope(optional)
              default: return 3; // other aggregates take 3 arguments under AggregateIf
            }
          }
          return -1;
      }
      return 1; // Scope
    }

    /// <summary>
    /// Reads at most two arguments starting at index with a small state machine: state 0 takes
    /// either a Simple/Recursive flag or a scope, state 1 takes a scope after a flag, state 2 takes
    /// a flag after a scope, and state 3 stops.
    /// </summary>
    private static void ResolveParams(ExpressionInfo[] args, int index, ref string scopeName, ref bool isNothingScope, ref bool isRecursive)
    {
      var state = 0;
      for (; state < 3 && index < args.Length; index++)
      {
        var element = EvalScopeName(args[index]);
        switch (state)
        {
          // For ("Simple", "G1") the flag is read first, then state 1 sets scope G1; for ("G1",
          // "Recursive") the scope comes first and state 2 sets isRecursive.
          case 0:
            if (string.Equals(element, "Simple", StringComparison.OrdinalIgnoreCase) ||
              string.Equals(element, "Recursive", StringComparison.OrdinalIgnoreCase))
            {
              isRecursive = string.Equals(element, "Recursive", StringComparison.OrdinalIgnoreCase);
              state = 1;
              break;
            }
            // Otherwise the argument is the scope name, optionally followed by the recursive flag
            isNothingScope = args[index] is NothingExpressionInfo;
            // A Nothing argument leaves scopeName empty but sets isNothingScope, which
            // DescribeImpl still treats as a specified scope.
            scopeName = isNothingScope ? string.Empty : element;
            state = 2;
            break;
          // After a flag the next argument is always taken as the scope, even if it spells another
          // flag.
          case 1:
            isNothingScope = args[index] is NothingExpressionInfo;
            scopeName = isNothingScope ? string.Empty : element;
            state = 3;
            break;
          // Any value other than Recursive, ignoring case, clears the recursive flag.
          case 2:
            isRecursive = string.Equals(element, "Recursive", StringComparison.OrdinalIgnoreCase);
            state = 3;
            break;
        }
      }
    }

    private static string EvalScopeName(ExpressionInfo e)
    {
      // A bare unqualified identifier gives its own name, so an unquoted scope or an aggregate
      // name such as Sum is read without evaluation; everything else is evaluated as a constant
      // string.
      if (e is IdentifierExpressionInfo id && id.Qualifier is null) return id.Identifier;
      return e.EvalConstString();
    }
  }
}
