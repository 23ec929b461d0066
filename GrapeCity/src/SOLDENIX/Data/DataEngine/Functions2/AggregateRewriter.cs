using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Text;
using GrapeCity.Enterprise.Data.DataEngine;
using GrapeCity.Enterprise.Data.DataEngine.Aggregates;
using GrapeCity.Enterprise.Data.DataEngine.Definitions;
using GrapeCity.Enterprise.Data.Expressions;
using GrapeCity.Enterprise.Data.Expressions.Evaluation;
using GrapeCity.Enterprise.Data.Expressions.Tools;

namespace GrapeCity.Data.DataEngine.Functions2
{
	using ExpressionInfo = GrapeCity.Enterprise.Data.Expressions.ExpressionInfo;
    /// <summary>   Expression aggregate requester. </summary>
    internal static class AggregateRewriter
    {
        // request the expression so that when the expression is evaluated the aggregate value is returned
        /// <summary>   Request expression. </summary>
        /// <param name="scope">    The scope. </param>
        /// <param name="expr">     The expression. </param>
        /// <returns>   An ExpressionInfo. </returns>
        public static ExpressionInfo RequestExpression(AggregateRegion scope, ExpressionInfo expr)
        {
            // Null, empty and constant expressions need no grouping context, so they are returned
            // unchanged.
            if (expr.IsNullOrEmpty() || expr.IsConstant)
                return expr; // no change

            var identifierExpr = expr as IdentifierExpressionInfo;
            // Expressions that reference Slicers, either in the qualifier or anywhere inside, are
            // left as they are and are never registered as aggregates.
            if (identifierExpr != null && identifierExpr.Qualifier.FindReference("Slicers") != null) {
                return expr;
            }

            // identifier that contain 'Slicers' indication
            if (expr.FindReference("Slicers") != null) {
                return expr;
            }

            // Only an expression made up entirely of aggregates and constants becomes a single
            // First aggregate. Anything else is walked piece by piece so that only its aggregate
            // parts are replaced.
            if (!IsSimpleAggregate(expr, false, scope))
                return ResolveSimpleAggregates(expr, scope);

            // create AggregateInfo to represent the expression
            var info = AggregateInfo.First(expr);
            return RequestAggregate(scope, info);
        }

        /// <summary>   Request aggregate. </summary>
        /// <param name="scope">    The scope. </param>
        /// <param name="info">     The information. </param>
        /// <returns>   An ExpressionInfo. </returns>
        private static ExpressionInfo RequestAggregate(this AggregateRegion scope, AggregateInfo info)
        {
            // replace the expr with an aggregate function 
            // GetAggregate, GetRegionAggregate etc
            // that allow looking up for the value of the expression
            if (!info.IsScopeSpecified)
                return RequestAggregate(info, scope, 0, 0);

            ExpressionInfo resolved;
            if (info.IsNothingScope)
            {
                // A "Nothing" scope means the whole dataset. The call resolves to the first
                // enclosing scope whose region is a DataSet. If there is none, the aggregate falls
                // back to the report scope.
                resolved = scope.ResolveScope<ExpressionInfo>(s => s.Region is DataSet, (s, regionLevel) => RequestAggregate(info, s, regionLevel));
                return resolved ?? ResetToReportScope(scope, info);
            }

            // resolves to the first scope that has a matching scope name
            resolved = scope.ResolveScope<ExpressionInfo>(info.ScopeName,
                (s, regionLevel, groupLevel) => RequestAggregate(info, s, regionLevel, groupLevel));
            // A named scope that matches takes priority over the region/column chain that is tried
            // next.
            if (resolved != null) // there is a matching scope
            {
                return resolved;
            }

            // there is no matching scope, check the RS 2008 'DataRegion.Column' chain
            resolved = scope.ResolveRegionScope<ExpressionInfo>(info.ScopeName,
                (s, regionLevel, groupLevel) =>
                {
                    // Region-chain matches use GetRegionAggregate and always pass both levels,
                    // even when they are zero, unlike the trimmed GetAggregate form.
                    int slot = s.InsertAggregate(info);
                    return string.Format("=GetRegionAggregate({0}, {1}, {2})", slot, regionLevel, groupLevel);
                });
            // A scope name that matches neither a scope nor a region is not treated as an error.
            // It silently resolves at report scope.
            return resolved ?? ResetToReportScope(scope, info);
        }


        // return the function after inserting the aggregate so it can be looked up
        /// <summary>   Requests an aggregate. </summary>
        /// <param name="scope">        The scope. </param>
        /// <param name="info">         The information. </param>
        /// <param name="regionLevel">  The region level. </param>
        /// <param name="groupLevel">   The group level. </param>
        /// <returns>   An ExpressionInfo. </returns>
        private static ExpressionInfo RequestAggregate(AggregateInfo info, AggregateRegion scope, int regionLevel = 0, int groupLevel = 0)
        {
            // This is read before info is replaced on the next line, because the copy is built
            // with recursion off.
            var autoRecursive = (info.IsRecursive) ? 1 : 0;

            // The aggregate is re-created without its scope name before it is inserted. The scope
            // has already been resolved into the region and level arguments, so the slot stores
            // only the function and its arguments. The recursive flag is carried in the call's
            // third argument instead.
            info = new AggregateInfo(info.Func, info.Arguments, null, false, false);
            int slot = scope.InsertAggregate(info);
            // Trailing zero arguments are trimmed so the call stays as short as the lookup allows:
            // levels (0, 2) with no recursion give "=GetAggregate(slot,0,2)", while (0, 0, 0)
            // gives "=GetAggregate(slot)". A zero in front of a non-zero value is kept, because
            // the position of each argument matters.
            var args = new[] { regionLevel, groupLevel, autoRecursive }.AsEnumerable().Reverse().SkipWhile(i => i == 0).Reverse()
                .Select(i => i.ToString(CultureInfo.InvariantCulture)).ToArray();
            var spec = (args.Length > 0) ? "," + string.Join(",", args) : "";
            return string.Format("=GetAggregate({0}{1})", slot, spec);
        }

        private static ExpressionInfo ResetToReportScope(AggregateRegion scope, AggregateInfo info)
        {
            return RequestAggregate(info, scope, 0, 0);
        }

        /// <summary>   Request group index. </summary>
        /// <param name="scope">    The scope. </param>
        /// <param name="scopeName">    Name of the scope. </param>
        /// <returns>   An ExpressionInfo. </returns>
        private static ExpressionInfo RequestGroupIndex(AggregateRegion scope, string scopeName)
        {
            int regionLevel = 0;
            int index = GetGroupLevel(scope, scopeName);
            // If the name is not found among the row scopes, the column chain is tried, and
            // regionLevel 1 marks the column axis. The index stays -1 when neither chain has the
            // name.
            if (index < 0) // if we can't locate a group level then try the column - only for matrix
            {
                if (!string.IsNullOrEmpty(scopeName) && scope.Column != null)
                {
                    // check if there is a valid name
                    regionLevel = 1;
                    index = GetGroupLevel(scope.Column, scopeName);
                }
            }
            return string.Format("={0}({1}, {2})", "GetGroupIndex", index, regionLevel);
        }

        /// <summary>   Gets a group level. </summary>
        /// <param name="scope">    The scope. </param>
        /// <param name="scopeName">    Name of the scope. </param>
        /// <returns>   The group level. </returns>
        private static int GetGroupLevel(AggregateRegion scope, string scopeName)
        {
            var level = 0;
            var currentScope = scope;
            while(currentScope != null)
            {
                // Unnamed scopes still count as a level but are never matched, so the level counts
                // every ancestor step and not only the named ones.
                if (string.IsNullOrEmpty(currentScope.Name))
                {
                    currentScope = currentScope.Parent;
                    level++;
                    continue;
                }
                // An empty scopeName matches the first named scope reached, not necessarily the
                // starting scope.
                if (string.IsNullOrEmpty(scopeName) || StringComparer.InvariantCultureIgnoreCase.Equals(currentScope.Name, scopeName))
                    return level;
                currentScope = currentScope.Parent;
                level++;
            }
            return -1;
        }

        /// <summary>   Request level. </summary>
        /// <param name="scope">    The scope. </param>
        /// <param name="scopeName">    Name of the scope. </param>
        /// <returns>   An ExpressionInfo. </returns>
        private static ExpressionInfo RequestLevel(AggregateRegion scope, string scopeName)
        {
            if (string.IsNullOrEmpty(scopeName))
            {
                // With no scope name, this finds the nearest scope whose group has a parent
                // (recursive) expression. Index 0, meaning the current scope itself, keeps the
                // plain "=Level()" form.
                var targetScope = scope.SelfAndAncestors().AsIndexed()
                    .FirstOrDefault(scopesWithIndexes => scopesWithIndexes.Item.Group != null
                        && !scopesWithIndexes.Item.Group.Parent.IsNullOrEmpty());

                if (targetScope.Item != null && targetScope.Index != 0)
                    return string.Format("=Level({0})", targetScope.Index);

                return ExpressionConstants.Level;
            }

            var level = scope.ResolveScope<string>(scopeName, (s, regionLevel, groupLevel) =>
            {
                return string.Format("=Level({0}, {1})", regionLevel, groupLevel); // like  Level(1, 0)
            });
            // An unresolved scope name gives level 0, not an error.
            return level ?? ExpressionConstants.Zero;
        }

        // determines if the expression contains only aggregates and constants
        // that is it needs no column context
        /// <summary>   Determine if we should is simple aggregate. </summary>
        /// <param name="e">            The ExpressionInfo to process. </param>
        /// <param name="withScope">    true to with scope. </param>
        /// <param name="scope">        The scope. </param>
        /// <returns>   True if simple aggregate, false if not. </returns>
        public static bool IsSimpleAggregate(ExpressionInfo e, bool withScope = false, AggregateRegion scope = null)
        {
            if (e.IsNullOrEmpty() || e.IsConstant) return true;

            // Lookups are descended only through their source key expression, so expressions
            // evaluated against the lookup's target dataset do not mark the whole expression as an
            // aggregate.
            return !e.Flatten(c => {
                var lookup = c.AsLookup();
                return lookup == null ? c.Children() : new[] { lookup.SourceKeyExpression };
            })
                .Any(c =>
                {
                    if (c.FindReference("Slicers") != null)
                        return true;
                    if (scope.ResolveAggregateFunction(c) != AggregateDataProviderExtension.NoAggregate)
                        return true;
                    var fn = c as FunctionExpressionInfo;
                    if (fn == null || fn.Qualifier != null)
                        return false;
                    // When withScope is true, a standard aggregate counts only if it names its
                    // scope explicitly.
                    if (AggregateFunctions.Lookup.ContainsKey(fn.MethodName))
                        return !withScope || AggregateHelper.Describe(fn)?.IsScopeSpecified == true;
                    return _aggregateFunctions.Contains(fn.MethodName);
                });
        }

        #region private methods and static fields

        private static string CrossAggregateFnName = "CrossAggregate";
        private static HashSet<string> _aggregateFunctions = new HashSet<string>(new[]
        {
            "Level",
            "RunningValue",
            "RowNumber",
            "GroupIndex",
            "Previous",
            CrossAggregateFnName
        }, StringComparer.InvariantCultureIgnoreCase);

        private static ExpressionInfo CreazeAggregateInfoByDescribe(AggregateRegion scope, string expr)
        {
            var info = AggregateHelper.Describe((FunctionExpressionInfo)(ExpressionInfo)expr);

            if (info == null)
                return ExpressionInfo.EmptyString;

            return RequestAggregate(scope, info);
        }

        /// <summary>   Resolve simple aggregates. </summary>
        /// <param name="expr"> The expression. </param>
        /// <param name="scope">    The scope. </param>
        /// <returns>   An ExpressionInfo. </returns>
        private static ExpressionInfo ResolveSimpleAggregates(ExpressionInfo expr, AggregateRegion scope)
        {
            // Resolution of the Aggregate functions - e.g. Sum, Avg etc
            if (scope != null)
            {
                AggregateFunction func = scope.ResolveAggregateFunction(expr);
                if (func != AggregateDataProviderExtension.NoAggregate)
                {
                    // The region's own aggregate function wraps the whole expression, and the
                    // region's name is used as the scope.
                    var info = new AggregateInfo(func, new[] { expr }, scope.Name);
                    return RequestAggregate(scope, info);
                }
            }

            var fn = expr as FunctionExpressionInfo;
            if (fn != null)
            {
                if (fn.Qualifier == null)
                {
                    // A First whose argument the region itself aggregates is collapsed into that
                    // region aggregate over the argument, so no nested First is registered.
                    if (string.Equals(fn.MethodName, "First", StringComparison.OrdinalIgnoreCase) && scope != null)
                    {
                        ExpressionInfo aggExpr = fn.Arguments.FirstOrDefault();
                        if (aggExpr != null)
                        {
                            AggregateFunction aggFunction = scope.ResolveAggregateFunction(aggExpr);
                            if (aggFunction != AggregateDataProviderExtension.NoAggregate)
                            {
                                var info = new AggregateInfo(aggFunction, new[] { aggExpr }, scope.Name);
                                return RequestAggregate(scope, info);
                            }
                        }
                    }

                    // resolution of the the aggregate - hopefully it is a aggregate
                    AggregateInfo requestInfo = AggregateHelper.Describe(fn);
                    if (requestInfo != null)
                    {
                        // In detail scope an unscoped aggregate would otherwise cover only the
                        // current detail row. Here it is bound to the nearest named ancestor
                        // instead. If no ancestor is named, the aggregate is left unscoped.
                        if (scope.IsDetail && !requestInfo.IsScopeSpecified && scope.Parent != null)
                        {
                            // should attempt to determine if there is a aggregate scope as ancestor
                            var parentScope = scope.Parent;
                            while (parentScope != null && string.IsNullOrEmpty(parentScope.Name))
                            { // Use first named parent scope as a default scope for aggregates
                                parentScope = parentScope.Parent;
                            }

                            if (parentScope != null && !string.IsNullOrEmpty(parentScope.Name))
                            { // add the parent scope name as a scope for the aggregate
                                requestInfo = 
                                    new AggregateInfo(requestInfo.Func, requestInfo.Arguments, parentScope.Name, false, requestInfo.IsRecursive);
                            }
                        }
                        
                        return RequestAggregate(scope, requestInfo);
                    }

                    if (string.Equals(fn.MethodName, "Previous", StringComparison.OrdinalIgnoreCase))
                        return PreviousRewriter.RequestPrevious(scope, fn);

                    if (string.Equals(fn.MethodName, "Level", StringComparison.OrdinalIgnoreCase))
                    {
                        string scopeName = AggregateHelper.EvalScopeName(fn.Arguments.FirstOrDefault());
                        return RequestLevel(scope, scopeName);
                    }

                    if (string.Equals(fn.MethodName, "RunningValue", StringComparison.OrdinalIgnoreCase))
                    {
                        requestInfo = AggregateHelper.DescribeRunningValue(fn);
                        return requestInfo == null ? NothingExpressionInfo.Create()
                            : RunningValueRewriter.RequestRunningValue(scope, requestInfo);
                    }

                    if (string.Equals(fn.MethodName, "GroupIndex", StringComparison.OrdinalIgnoreCase))
                    {
                        var args = fn.Arguments.ToList();
                        // A GroupIndex call with no arguments uses the current scope's name.
                        string scopeName = args.Count > 0 ? AggregateHelper.EvalScopeName(args[0]) : scope.Name;
                        return RequestGroupIndex(scope, scopeName);
                    }

                    if (string.Equals(fn.MethodName, "CrossAggregate", StringComparison.OrdinalIgnoreCase))
                    {
                        return RequestCrossAggregate(scope, fn);
                    }

                    if (string.Equals(fn.MethodName, "RowNumber", StringComparison.OrdinalIgnoreCase))
                    {
                        requestInfo = AggregateHelper.DescribeRowNumber(fn);
                        return RunningValueRewriter.RequestRunningValue(scope, requestInfo);
                    }
                }

                // A plain identifier qualifier is kept as it is. Any other qualifier is rewritten
                // like an argument.
                ExpressionInfo qualifier = fn.Qualifier is IdentifierExpressionInfo
                    ? fn.Qualifier : RequestExpression(scope, fn.Qualifier);

                ExpressionInfo[] args2 = Array.ConvertAll(fn.Arguments, a => RequestExpression(scope, a));
                return new FunctionExpressionInfo("", expr.ResultType, qualifier, fn.MethodName, args2);
            }

            var compExpr = expr as CompoundExpressionInfo;
            if (compExpr != null)
            {
                ExpressionInfo left = RequestExpression(scope, compExpr.InfoLeft);
                ExpressionInfo right = RequestExpression(scope, compExpr.InfoRight);
                return new CompoundExpressionInfo("", expr.ResultType, left, right, compExpr.OperatorType);
            }

            var intExpr = expr as IntrinsicCastExpressionInfo;
            if (intExpr != null)
            {
                ExpressionInfo val = RequestExpression(scope, intExpr.Value);
                return new IntrinsicCastExpressionInfo("", val, expr.ResultType, intExpr.IntrinsicType);
            }
            return expr;
        }

        private static ExpressionInfo RequestCrossAggregate(AggregateRegion scope, FunctionExpressionInfo fn)
        {
            if (fn.Arguments.Length < 4)
            {
                Trace.TraceError(string.Format("The {0} function must be invoked with 4 arguments but invoked with {1}: {2}", CrossAggregateFnName, fn.Arguments.Length, fn));
                return NothingExpressionInfo.Create();
            }

            string funName = fn.Arguments[1].EvalConstString();
            string leftExpression = fn.Arguments[0].Expression;
            var leftGroup = AggregateHelper.EvalScopeName(fn.Arguments[2]);
            var barGroup = AggregateHelper.EvalScopeName(fn.Arguments[3]);
            // The row-side group is searched from the parent and the column-side group from the
            // column chain. The traverse counts are the number of parent steps needed to reach
            // each named scope.
            var barScope = FindScope(scope.Parent, barGroup, out int barTraverse);
            var fooScope = FindScope(scope.Column, leftGroup, out int fooTraverse);
            
            if (barScope == null || fooScope == null)
            {
                Trace.TraceError($"Invalid scope specified for the {CrossAggregateFnName} function: {fn}");
                return NothingExpressionInfo.Create();
            }

            // When either named scope is the tablix itself, there is no cross, so the call becomes
            // a single aggregate scoped by the other group.
            if (barScope.Region is Tablix)
            {
                return CreazeAggregateInfoByDescribe(scope, $"={funName}({leftExpression}, {leftGroup})");
            }
            if (fooScope.Region is Tablix)
            {
                return CreazeAggregateInfoByDescribe(scope, $"={funName}({leftExpression}, {barGroup})");
            }

            // Both groups are the immediate scopes, so an unscoped aggregate already gives the
            // cell value.
            if (barTraverse == 0 && fooTraverse == 0)
            {
                return CreazeAggregateInfoByDescribe(scope, $"={funName}({leftExpression})");
            }
            var barRef = barScope.CrossScope;
            var fooRef = fooScope.CrossScope;
            if (barRef == null || fooRef == null)
            {
                return ExpressionInfo.EmptyString;
            }
            // The aggregate is stored on the cross scope of the axis that did not move. When the
            // row side moved, it goes on the row side's cross scope.
            int exprOffset = (barTraverse == 0 ? fooRef : barRef).RequestAggregate((FunctionExpressionInfo)(ExpressionInfo)$"={funName}({leftExpression})");
            var expr = $"=GetCrossAggregate" + string.Format("({0},{1},{2},{3},{4})", barRef.Index, barTraverse, fooRef.Index, fooTraverse, exprOffset);
            return expr;
        }

        private static AggregateRegion FindScope(AggregateRegion scope, string scopeName, out int traverse)
        {
            traverse = 0;
            // Unnamed scopes never match. If no scope matches, the walk ends at
            // null, so the caller must check for that.
            while (scope != null && !string.Equals(scope.Name, scopeName, StringComparison.OrdinalIgnoreCase))
            {
                scope = scope.Parent;
                traverse++;
            }
            return scope;
        }

        private static class ExpressionConstants
        {
            public static readonly ExpressionInfo Zero = "=0";
            public static readonly ExpressionInfo Level = "=Level()";
        }

        internal static class PreviousRewriter
        {
            public static ExpressionInfo RequestPrevious(AggregateRegion scope, FunctionExpressionInfo fn)
            {
                ExpressionInfo expr = fn.Arguments.FirstOrDefault();
                ValidatePrevious(expr); // check for nested Previous, Aggregate, Level, InScope functions

                // A Previous argument made only of aggregates is requested as Last, so the value
                // kept is the last one of the prior instance.
                ExpressionInfo requestExpr = IsSimpleAggregate(expr, false, null)
                    ? RequestAggregate(scope, AggregateInfo.Last(expr)) : ResolveSimpleAggregates(expr, scope);

                // second argument is the scope name
                string scopeName = AggregateHelper.EvalScopeName(fn.Arguments.Skip(1).FirstOrDefault());

                string prevSpec;
                // if no scope name specified then use the whole report - default is empty string
                if (string.IsNullOrEmpty(scopeName) && scope.TablixPosition == TablixPosition.Outside)
                    prevSpec = string.Empty;
                else
                    prevSpec = GetScopeSpec(scope, scopeName, false) ?? GetScopeSpec(scope, scopeName, true);

                // The C; prefix is added before T;, so a column-header spec reads "T;C;...". Both
                // prefixes are also added when no spec was resolved.
                if (scope.TablixPosition == TablixPosition.ColumnHeader)
                    prevSpec = "C;" + (prevSpec ?? string.Empty);

                if (scope.TablixPosition != TablixPosition.Outside)
                    prevSpec = "T;" + (prevSpec ?? string.Empty);

                // use the constant expression since the parsing does not allow for a constant string argument
                var specExpr = new ConstantExpressionInfo(string.Empty, prevSpec, ExpressionResultType.String, true);
                return new FunctionExpressionInfo(string.Empty, ExpressionResultType.Variant, null, fn.MethodName, requestExpr, specExpr);
            }

            private static string GetScopeSpec(AggregateRegion scope, string scopeName, bool isColumn = false)
            {
                var sb = new StringBuilder();
                if (isColumn)
                {
                    sb.Append("C;");
                    scope = scope.Column;
                }

                // A null return here is treated as the report scope by the caller, which then
                // tries the column chain.
                if (scope == null) return null; // resolved to the Report scope! - no previous, null == report

                bool hasScope = false;

                foreach (var current in scope.SelfAndAncestors())
                {
                    // Entries before the matching scope are still written. S; marks where the
                    // named scope begins, and the walk stops at the tablix.
                    if (!hasScope &&
                        (StringComparer.InvariantCultureIgnoreCase.Equals(current.Name, scopeName) || string.IsNullOrEmpty(scopeName)))
                    {
                        hasScope = true;

                        // ? temporary change for detail spec - add specifier for table ancestor
                        if (scope.TablixPosition == TablixPosition.Outside)
                            break;

                        sb.Append("S;"); // S for scope; for Matrix scope is inclusive of Rows and Columns
                    }

                    if (current.Region is Tablix)
                        break;

                    if (current.Group != null)
                        sb.AppendFormat("G_{0};", RequestGroupExpressionIndex(current, current.Group));
                    else if (current.Region != null)
                    {
                        sb.AppendFormat("R_{0};", current.Index);
                    }
                    else
                        sb.Append("P;"); // page header/footer

                    // list or tablix
                    if (current.MemberIndex >= 0)
                    {
                        sb.AppendFormat("M_{0};", current.MemberIndex);
                    }
                }
                if (!hasScope) return null;
                return sb.ToString();
            }

            private static string RequestGroupExpressionIndex(AggregateRegion parent, Group g)
            {
                // parent is the grouping scope
                Func<ExpressionInfo, Tuple<ExpressionInfo, FunctionExpressionInfo>> makeKeyAndAggregate =
                    a => Tuple.Create(a, RequestAggregate(parent, AggregateInfo.First(a)) as FunctionExpressionInfo);

                var result = g.GroupExpressions.Select(makeKeyAndAggregate)
                    .Where(x => x.Item2 != null)
                    .Select(x => x.Item2.Arguments.FirstOrDefault())
                    .Where(a => a != null)
                    .Select(a => a.Expression);
                return string.Join(",", result.ToArray());
            }

            /// <summary>   Nested aggregate functions are not allowed. This method
            ///             also enforces other nested aggregate function rules </summary>
            /// <exception cref="InvalidDefinitionException">   Thrown when an Invalid Definition error
            ///                                                 condition occurs. </exception>
            /// <param name="e">    The ExpressionInfo to check. </param>
            private static void ValidatePrevious(ExpressionInfo e)
            {
                var fn = e as FunctionExpressionInfo;
                if (fn == null)
                    return;

                // Each nested function that is not allowed is rejected. Only the top-level
                // function of the argument is checked here.
                if (string.Equals(fn.MethodName, "Previous", StringComparison.OrdinalIgnoreCase))
                    throw new InvalidDefinitionException("Previous function cannot contain nested Previous function.");

                if (string.Equals(fn.MethodName, "Aggregate", StringComparison.OrdinalIgnoreCase))
                    throw new InvalidDefinitionException("Previous function cannot contain nested Aggregate function.");

                if (string.Equals(fn.MethodName, "Level", StringComparison.OrdinalIgnoreCase))
                    throw new InvalidDefinitionException("Previous function cannot contain nested Level function.");

                if (string.Equals(fn.MethodName, "InScope", StringComparison.OrdinalIgnoreCase))
                    throw new InvalidDefinitionException("Previous function cannot contain nested InScope function.");

                AggregateInfo info = AggregateHelper.Describe(fn);
                if (info != null)
                {
                    if (info.IsRecursive) throw new InvalidDefinitionException("Previous function cannot contain nested recursive aggregates.");
                    if (info.Func == AggregateFunction.Aggregate) throw new InvalidDefinitionException("Previous function cannot contain nested Aggregate function.");
                }
            }
        }

        internal static class RunningValueRewriter
        {
            public static ExpressionInfo RequestRunningValue(AggregateRegion scope, AggregateInfo aggregate)
            {
                // for report scope just evaluate everything for the report
                if (scope.Region is Report)
                {
                    return RequestAggregate(scope, aggregate);
                }

                // in column context then insert get running value (based on cell)
                if (scope.Column != null)
                {
                    return RequestCellRunningValue(scope, aggregate);
                }

                // normal running value with set of applicable members
                IEnumerable<AggregateRegion> members = DescribeRunningValueMembers(scope, aggregate);
                return string.Format("=GetRunningValue({0})", DescribeRunningValueMembers(members, aggregate));
            }

            private static IEnumerable<AggregateRegion> DescribeRunningValueMembers(AggregateRegion scope, AggregateInfo aggregate)
            {
                if (!aggregate.IsScopeSpecified)
                    return new[] { scope };

                if (aggregate.IsNothingScope)
                {
                    // A Nothing scope accumulates across every scope up to, but not including, the
                    // dataset.
                    return scope.SelfAndAncestors().TakeWhile(x => x.Region is DataSet == false).ToArray();
                }

                var list = new List<AggregateRegion>();
                for (AggregateRegion current = scope; current != null; current = current.Parent)
                {
                    list.Add(current);
                    // The walk stops at the scope named in the call, or at a scope that contains a
                    // region with that name. An unmatched name accumulates only in the current
                    // scope.
                    if (StringComparer.InvariantCultureIgnoreCase.Equals(current.Name, aggregate.ScopeName) ||
                        current.Regions.Any(r => StringComparer.InvariantCultureIgnoreCase.Equals(r.Name, aggregate.ScopeName))) return list;
                }

                return new[] { scope };
            }

            private static string DescribeRunningValueMembers(IEnumerable<AggregateRegion> scopeChain, AggregateInfo aggregate) //like FallFirst,Year1
            {
                // Every member scope receives its own copy of the aggregate, and the resulting
                // slot numbers are joined with commas.
                return string.Join(", ", scopeChain.Select(member => member.InsertAggregate(aggregate).ToString(CultureInfo.InvariantCulture)));
            }

            private static ExpressionInfo RequestCellRunningValue(AggregateRegion scope, AggregateInfo aggregate)
            {
                if (!aggregate.IsScopeSpecified || aggregate.IsNothingScope)
                {
                    // GetMatrix(...).Parent assumes the scope sits inside a tablix. The -1,-1
                    // traverse values mean unscoped.
                    var scopes = GetMatrix(scope.Parent).Parent.SelfAndAncestors().TakeWhile(x => x.Region is DataSet == false).ToArray();

                    return scopes.Length==0
                        ? string.Format("=GetCellRunningValue({0},{1},{2})",
                            scope.InsertAggregate(aggregate), -1, -1)
                        : string.Format("=GetCellRunningValue({0},{1},{2},{3})",
                            scope.InsertAggregate(aggregate), -1, -1, DescribeRunningValueMembers(scopes, aggregate));
                }

                var rowTraverse = GetTraverseMatrixRows(scope.Parent, aggregate.ScopeName);
                var colTraverse = GetTraverseMatrixRows(scope.Column, aggregate.ScopeName);

                // The name must be found on at least one axis. Otherwise the running value
                // evaluates to Nothing.
                if (rowTraverse == -1 && colTraverse == -1)
                    return NothingExpressionInfo.Create();
                return string.Format("=GetCellRunningValue({0},{1},{2})", scope.InsertAggregate(aggregate), rowTraverse, colTraverse);
            }

            private static AggregateRegion GetMatrix(AggregateRegion original)
            {
                //scope is column/row, go up to first tablix
                AggregateRegion p = null;
                AggregateRegion current = original;
                // The walk continues to the root, so the outermost tablix is kept rather than the
                // nearest one.
                while (current.Parent != null)
                {
                    current = current.Parent;
                    if ((current.Region is Tablix)) p = current;
                }
                return p;
            }

            private static int GetTraverseMatrixRows(AggregateRegion scope, String scopeName)
            {
                var traverseMatrixRows = 0;
                while (scope != null)
                {
                    if (StringComparer.InvariantCultureIgnoreCase.Equals(scope.Name, scopeName)) return traverseMatrixRows;
                    scope = scope.Parent;
                    ++traverseMatrixRows;
                }
                return -1;
            }
        }
        #endregion
    }
}
