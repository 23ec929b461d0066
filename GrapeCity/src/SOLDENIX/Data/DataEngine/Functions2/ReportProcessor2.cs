/*
 * Splits a report definition into two parallel trees, returned together as a Pair. The Aggregate
 * tree keeps the original filters, sorts and group expressions and carries the fields each
 * AggregateRegion scope produces. The Result tree has expressions rewritten through
 * AggregateRewriter.RequestExpression. Processing has two phases: the walk builds scopes and
 * registers every request at once, while each region returns a closure that later builds its
 * output and calls MakeFields on its scope. Tablix regions are the exception: TablixBuilder builds
 * them in one pass and adds hidden cross-join members for CrossAggregate calls.
 */
using GrapeCity.Enterprise.Data.DataEngine;
using GrapeCity.Enterprise.Data.DataEngine.Aggregates;
using GrapeCity.Enterprise.Data.DataEngine.DataProcessing;
using GrapeCity.Enterprise.Data.DataEngine.Definitions;
using GrapeCity.Enterprise.Data.Expressions;
using System;
using System.Collections.Generic;
using System.Linq;

namespace GrapeCity.Data.DataEngine.Functions2
{
	using ExpressionInfo = GrapeCity.Enterprise.Data.Expressions.ExpressionInfo;
	internal static class ReportProcessor2
	{
		/// <summary>
		/// The walk starts with no parent scope at index 0. The returned closure is invoked only
		/// after the whole tree has been walked, and the casts hold because a Report region maps to
		/// a pair of Report objects.
		/// </summary>
		public static Pair<Report> Process(Report report, RecordSetProvider rsp = null)
		{
			var processed = Process(null, report, 0, rsp)();
			return new Pair<Report>((Report)processed.Aggregate, (Report)processed.Result);
		}

		/// <summary>
		/// Before switching on the region type, this reuses the child scope its parent already
		/// created under the same name, or makes a new one that gets a data provider factory only
		/// when rsp has Data.
		/// </summary>
		private static Func<Pair<Region>> Process(AggregateRegion parent, Region region, int index = 0, RecordSetProvider rsp = null)
		{
			if (region is Tablix tablix)
			{
				return CreateTablixProcessor(parent, index, tablix);
			}
			var scope = parent?.Regions?.FirstOrDefault(r => r.Name == region.Name)
				?? new AggregateRegion(region, parent, index, rsp != null && rsp.Data != null ? new Func<IAggregateDataProvider>(() => rsp.Data.AggregateDataProvider) : null);
			// Child scopes are created before the content is processed, so the recursive Process
			// calls for those children find them through the name lookup above. DataSet children
			// get a provider looked up by their own name.
			scope.Regions.AddRange(region.Content.Regions.Select((r, i) => new AggregateRegion(r, scope, i, rsp != null && r is DataSet ? new Func<IAggregateDataProvider>(() => rsp.GetAggregateDataProvider(r.Name)) : null)));
			var filters = region.Filters;
			// Processing the content now registers its field requests in scope; the closures built
			// below only run it later.
			var contentFn = ProcessListContent(scope, region.Content, rsp);
			switch (region)
			{
				case List list:
					return CreateListRegionProcessor(rsp, list, scope, contentFn, filters);
				case DataSet dataSet:
					return CreateDataSetProcessor(region, dataSet, scope, contentFn, filters);
				case Report _:
					return CreateReportRegionProcessor(region, contentFn);
				case Subreport subreport:
					return CreateSubreportProcessor(region, subreport, scope, contentFn);
				default:
					return CreateRegionProcessor(region, contentFn, filters);
			}
		}

		/// <summary>
		/// The tablix is built as soon as the walk reaches it, and the closure just hands back the
		/// prebuilt pair. Its scope is always new rather than looked up among the parent's regions.
		/// </summary>
		private static Func<Pair<Region>> CreateTablixProcessor(AggregateRegion parent, int index, Tablix tablix)
		{
			var builder = new TablixBuilder(tablix);
			var prebuilt = builder.Build(parent, index);
			Func<Pair<Region>> result = () => prebuilt;
			return result;
		}

		/// <summary>
		/// Filters stay only on the aggregate region; the result region gets null filters, as in
		/// the List, DataSet and Tablix processors.
		/// </summary>
		private static Func<Pair<Region>> CreateRegionProcessor(Region region, Func<Pair<Content>> contentFn, Filter[] filters)
		{
			Func<Pair<Region>> result = () =>
			{
				var content = contentFn();
				return PairFactory.Of(new SimpleRegion(region.Name, filters, content.Aggregate), new SimpleRegion(region.Name, null, content.Result));
			};
			return result;
		}

		/// <summary>
		/// The nested report is processed as a separate tree, with no parent scope and no record
		/// set provider. Its parameter values are rewritten against this scope now for the result
		/// side, while the aggregate side keeps the original parameters.
		/// </summary>
		private static Func<Pair<Region>> CreateSubreportProcessor(Region region, Subreport subreport, AggregateRegion scope, Func<Pair<Content>> contentFn)
		{
			var processedReport = Process(subreport.Report);
			var parameterRes = ArrayExtensions.ConvertArray(subreport.Parameters, scope, (p, s) => new Parameter(p.Name, AggregateRewriter.RequestExpression(s, p.Value)));
			Func<Pair<Region>> result = () =>
			{
				var content = contentFn();
				return PairFactory.Of(
					new Subreport(region.Name, processedReport.Aggregate, subreport.Parameters, content.Aggregate.Fields),
					new Subreport(region.Name, processedReport.Result, parameterRes, content.Result.Fields));
			};
			return result;
		}

		private static Func<Pair<Region>> CreateReportRegionProcessor(Region region, Func<Pair<Content>> contentFn)
		{
			Func<Pair<Region>> result = () =>
			{
				var content = contentFn();
				return PairFactory.Of(new Report(region.Name, content.Aggregate), new Report(region.Name, content.Result));
			};
			return result;
		}

		private static Func<Pair<Region>> CreateDataSetProcessor(Region region, DataSet dataSet, AggregateRegion scope, Func<Pair<Content>> contentFn, Filter[] filters)
		{
			// Parameters are rewritten before the closure runs. The rewrite is materialized at
			// once, so its requests are registered before MakeFields runs.
			var parameterRes = dataSet.Parameters.Select(p => new Parameter(p.Name, AggregateRewriter.RequestExpression(scope, p.Value))).ToArray();
			Func<Pair<Region>> result = () =>
			{
				var content = contentFn();
				// Filters and original parameters go to the aggregate data set; the result data
				// set has no filters and gets the rewritten parameters.
				return PairFactory.Of(new DataSet(region.Name, filters, content.Aggregate, dataSet.FieldNames, dataSet.Parameters), new DataSet(region.Name, null, content.Result, dataSet.FieldNames, parameterRes));
			};
			return result;
		}

		/// <summary>
		/// The group gets its own scope, a child of the list scope with no cross scope, at position
		/// None and index -1. Sorts, group and group content are all rewritten against it now. When
		/// the closure runs, the list content's fields are replaced with the list scope's
		/// MakeFields.
		/// </summary>
		private static Func<Pair<Region>> CreateListRegionProcessor(RecordSetProvider rsp, List list, AggregateRegion scope, Func<Pair<Content>> contentFn, Filter[] filters)
		{
			var groupScope = new AggregateRegion(list.Group, scope, null, false, TablixPosition.None, -1);
			var sort = ProcessListSorts(groupScope, list.Sort);
			var grp = ProcessListGroup(groupScope, list.Group);
			var groupContentFn = ProcessListContent(groupScope, list.GroupContent, rsp);
			Func<Pair<Region>> result = () =>
			{
				var content = contentFn();
				var aggregateContent = MakeListContent(scope, content.Aggregate);
				var groupContent = groupContentFn();

				return PairFactory.Of(
					new List(list.Name, aggregateContent, filters, grp.Aggregate, sort.Aggregate, groupContent.Aggregate, list.HandleEmptyGroups),
					new List(list.Name, content.Result, null, grp.Result, sort.Result, groupContent.Result, list.HandleEmptyGroups));
			};
			return result;
		}

		/// <summary>
		/// A missing group gives a pair of nulls. The aggregate group always keeps the original
		/// expressions and no parent. Only when a parent expression is set are the single group
		/// expression and the parent rewritten for the result group; otherwise the result group
		/// reuses the original expressions.
		/// </summary>
		private static Pair<Group> ProcessListGroup(AggregateRegion scope, Group group)
		{
			if (group == null)
			{
				return default(Pair<Group>);
			}
			var filters = ProcessListFilters(scope, group);
			var groupExpressions = group.GroupExpressions;
			var parentExpression = group.Parent;
			if (!parentExpression.IsNullOrEmpty())
			{
				// Example: one group expression with a parent passes, while two group expressions
				// with a parent throw InvalidDefinitionException.
				if (groupExpressions.Length != 1)
					throw new InvalidDefinitionException("Parent is only allowed if the grouping has exactly one group expression.");
				groupExpressions = new ExpressionInfo[] { AggregateRewriter.RequestExpression(scope, groupExpressions[0]) };
				parentExpression = AggregateRewriter.RequestExpression(scope, parentExpression);
			}
			var aggregateGroup = new Group(group.Name, group.GroupExpressions, filters.Aggregate, null);
			var resultGroup = new Group(group.Name, groupExpressions, filters.Result, parentExpression);
			return PairFactory.New(aggregateGroup, resultGroup);
		}

		/// <summary>
		/// Filters are first validated for group scope. A filter whose expression and every value
		/// are simple aggregates in this scope goes unchanged to the aggregate side. Any other
		/// filter has its expression and values rewritten and goes to the result side, so each
		/// filter lands on exactly one side.
		/// </summary>
		private static Pair<Filter[]> ProcessListFilters(AggregateRegion scope, Group group)
		{
			if (group == null)
			{
				return default(Pair<Filter[]>);
			}
			FilterBuilder.Validate(group.Filters, FilterBuilder.Scope.Group);
			var aggregateFilters = new List<Filter>();
			var resultFilters = new List<Filter>();
			foreach (var filter in group.Filters)
			{
				if (IsAggregatedFilter(filter, scope))
					aggregateFilters.Add(filter);
				else
					resultFilters.Add(new Filter(AggregateRewriter.RequestExpression(scope, filter.Expression), filter.Op, Array.ConvertAll(filter.Values, x => AggregateRewriter.RequestExpression(scope, x))));
			}
			return PairFactory.New(aggregateFilters.ToArray(), resultFilters.ToArray());
		}

		/// <summary>
		/// Array.TrueForAll returns true for an empty Values array, so such a filter is decided by
		/// its expression alone.
		/// </summary>
		private static bool IsAggregatedFilter(Filter f, AggregateRegion scope)
		{
			return AggregateRewriter.IsSimpleAggregate(f.Expression, true, scope) && Array.TrueForAll(f.Values, v => AggregateRewriter.IsSimpleAggregate(v, true, scope));
		}

		/// <summary>
		/// Null sorts give a pair of nulls. Each sort is checked as a simple aggregate with no
		/// scope passed. Matching sorts go unchanged to the aggregate side, and the rest are
		/// rewritten for the result side.
		/// </summary>
		private static Pair<Sort[]> ProcessListSorts(AggregateRegion scope, IEnumerable<Sort> sorts)
		{
			if (sorts == null)
			{
				return default(Pair<Sort[]>);
			}
			var aggregateSorts = new List<Sort>();
			var resultSorts = new List<Sort>();
			foreach (var sort in sorts)
			{
				if (AggregateRewriter.IsSimpleAggregate(sort.Expression, true, null))
				{
					aggregateSorts.Add(sort);
				}
				else
				{
					resultSorts.Add(new Sort(AggregateRewriter.RequestExpression(scope, sort.Expression), sort.Direction));
				}
			}
			return PairFactory.New(aggregateSorts.ToArray(), resultSorts.ToArray());
		}

		/// <summary>
		/// Runs the content closure at once, so requests and MakeFields happen together; the tablix
		/// code uses this because it builds in one pass.
		/// </summary>
		private static Pair<Content> RenderContent(AggregateRegion scope, Content content, RecordSetProvider rsp = null)
		{
			return ProcessListContent(scope, content, rsp)();
		}

		/// <summary>
		/// Field rewriting and child region processing happen when this is called, which registers
		/// their requests in scope. The returned closure later runs the child closures and takes
		/// the aggregate fields from scope.MakeFields. Null content yields a closure that returns a
		/// pair of nulls.
		/// </summary>
		private static Func<Pair<Content>> ProcessListContent(AggregateRegion scope, Content content, RecordSetProvider rsp = null)
		{
			if (content == null)
			{
				return () => default(Pair<Content>);
			}
			var fields = Array.ConvertAll(content.Fields, x => AggregateRewriter.RequestExpression(scope, x));
			var regionsFns = ArrayExtensions.ConvertArrayWithIndex(content.Regions, (r, i) => Process(scope, r, i, rsp));
			return () =>
			{
				Pair<Region>[] regions = Array.ConvertAll(regionsFns, f => f());
				Region[] aggregateRegions = Array.ConvertAll(regions, x => x.Aggregate);
				Region[] resultRegions = Array.ConvertAll(regions, x => x.Result);

				return PairFactory.New(
					new Content(scope.MakeFields().ToArray(), aggregateRegions),
					new Content(fields, resultRegions));
			};
		}

		/// <summary>
		/// Keeps the regions and takes the fields from scope.MakeFields at the moment of the call.
		/// </summary>
		private static Content MakeListContent(AggregateRegion scope, Content content)
		{
			return new Content(scope.MakeFields(), content.Regions);
		}

		/// <summary>
		/// Aggregate holds the form with original filters, sorts and scope fields, and Result holds
		/// the form with rewritten expressions. A default Pair has both halves null, which the
		/// processors return for missing input.
		/// </summary>
		public struct Pair<T> {
			public readonly T Aggregate;

			public readonly T Result;

			public Pair(T aggregate, T result)
			{
				this.Aggregate = aggregate;
				this.Result = result;
			}
		}

		private static class PairFactory
		{
			public static Pair<T> New<T>(T aggregate, T result)
			{
				return new Pair<T>(aggregate, result);
			}

			/// <summary>
			/// Widens any Region subtype to Pair&lt;Region&gt;, so each processor can return its
			/// own region class.
			/// </summary>
			public static Pair<Region> Of<T>(T aggregate, T result) where T : Region
			{
				return new Pair<Region>(aggregate, result);
			}
		}

		/// <summary>
		/// Holds the state for one Build call: the leaf counters and lists are never reset. Build
		/// runs CollectCrossAggregates first, then columns, then rows, because rows read the column
		/// scopes that column building fills, and both read crossMembers.
		/// </summary>
		private class TablixBuilder
		{
			private readonly Tablix tablix;

			/// <summary>
			/// Gives each leaf row member a running index in visit order; that index picks the
			/// matching body row.
			/// </summary>
			private readonly MemberIndexSelector rowLeafCounter;

			private readonly MemberIndexSelector columnLeafCounter;

			/// <summary>
			/// Leaf column scopes in left-to-right order, hidden cross columns included; a body
			/// cell's column index is its position here.
			/// </summary>
			private readonly List<AggregateRegion> columnScopes = new List<AggregateRegion>();

			private readonly List<TablixRowEntry> rows = new List<TablixRowEntry>();

			/// <summary>
			/// Keyed by the scope names from CrossAggregate calls. Row and column names share one
			/// dictionary, and the first registration for a name wins.
			/// </summary>
			private readonly Dictionary<string, CrossJoinScope> crossMembers = new Dictionary<string, CrossJoinScope>();

			public TablixBuilder(Tablix tablix)
			{
				this.tablix = tablix;
				this.rowLeafCounter = MakeLeafCounter();
				this.columnLeafCounter = MakeLeafCounter();
			}

			/// <summary>
			/// Each call on a leaf returns the next number and advances the counter, so it must be
			/// called exactly once per member; non-leaves get -1. Example: leaves A and B under
			/// non-leaf P, visited as A, B, P, give 0, 1, -1.
			/// </summary>
			private static MemberIndexSelector MakeLeafCounter()
			{
				var index = 0;
				return member =>
				{
					if (member.IsLeaf())
						return index++;
					else
						return -1;
				};
			}

			/// <summary>
			/// The ToArray calls force every member to be built before the pair is made, so rows
			/// and columnScopes are complete when read. The result tablix drops hidden members,
			/// hidden rows and cells with a null result.
			/// </summary>
			public Pair<Region> Build(AggregateRegion parent, int index)
			{
				var scope = new AggregateRegion(tablix, parent, index, null);
				var content = RenderContent(scope, tablix.Content);
				var filters = tablix.Filters;
				var sorts = ProcessListSorts(scope, tablix.Sorts);
				// Must precede member building, which looks up crossMembers.
				this.CollectCrossAggregates(tablix.Body);
				// Columns come before rows because BuildRowMember builds each body row's cells
				// from columnScopes.
				var columnMembers = this.tablix.ColumnMembers.Select((m, i) => BuildColumnMember(scope, m, i)).ToArray();
				var rowMembers = this.tablix.RowMembers.Select((m, i) => BuildRowMember(scope, m, i)).ToArray();
				return PairFactory.Of(
					new Tablix(tablix.Name, filters,
						columnMembers.Select(m => m.MakeAggregateMember()),
						rowMembers.Select(m => m.MakeAggregateMember()),
						MakeListContent(scope, content.Aggregate),
						rows.Select(r => new TablixRow(r.Cells.Select(c => c.Aggregate))),
						sorts.Aggregate),
					new Tablix(tablix.Name, null,
						columnMembers.Where(m => !m.Scope.SkipInResult).Select(m => m.MakeResultMember()),
						rowMembers.Where(m => !m.Scope.SkipInResult).Select(m => m.MakeResultMember()),
						content.Result,
						rows.Where(r => !r.SkipInResult).Select(r => new TablixRow(r.Cells.Where(c => c.Result != null).Select(c => c.Result))),
						sorts.Result));
			}

			/// <summary>
			/// Yields the expression and then its sub-expressions, depth first: left then right for
			/// compound expressions, and arguments then qualifier for functions. Other expression
			/// kinds yield only themselves.
			/// </summary>
			private IEnumerable<ExpressionInfo> EnumerateSubExpressions(ExpressionInfo expression)
			{
				yield return expression;
				switch ((object)expression)
				{
					case CompoundExpressionInfo compound:
						foreach (var item in EnumerateSubExpressions(compound.InfoLeft))
						{
							yield return item;
						}
						foreach (var item in EnumerateSubExpressions(compound.InfoRight))
						{
							yield return item;
						}
						break;
					case FunctionExpressionInfo function:
						foreach (var item in function.Arguments.SelectMany(EnumerateExpressions))
						{
							yield return item;
						}
						if (function.Qualifier != null)
						{
							foreach (var item in EnumerateSubExpressions(function.Qualifier))
							{
								yield return item;
							}
						}
						break;
				}
			}

			private void CollectCrossAggregates(TablixRow[] body)
			{
				// Scans every cell field, nested calls included, for four-argument CrossAggregate
				// calls, whose third and fourth arguments name the column and row scopes.
				foreach (var function in body.SelectMany(r => r.Cells).SelectMany(c => c.Fields).SelectMany(EnumerateSubExpressions).OfType<FunctionExpressionInfo>().Where(f => f.MethodName == "CrossAggregate" && f.Arguments.Length == 4))
				{
					var columnScopeName = AggregateHelper.EvalScopeName(function.Arguments[2]);
					var rowScopeName = AggregateHelper.EvalScopeName(function.Arguments[3]);
					var rowMember = FindMemberForGroup(this.tablix.RowMembers, rowScopeName);
					var columnMember = FindMemberForGroup(this.tablix.ColumnMembers, columnScopeName);
					// Skipped when either group is not found or when both members are leaves.
					if (rowMember == null || columnMember == null || rowMember.IsLeaf() && columnMember.IsLeaf())
						continue;
					// A leaf member is its own cross member. A non-leaf gets a new synthetic leaf
					// with no group and one empty-string field, with Index set to the count of
					// existing children; the builders append it as a hidden last child.
					if (!this.crossMembers.ContainsKey(rowScopeName))
					{
						if (rowMember.IsLeaf())
							this.crossMembers.Add(rowScopeName, new CrossJoinScope { Member = rowMember });
						else
						{
							var member = new TablixMember(null, null, new Content(new[] { ExpressionInfo.EmptyString }, null), System.Linq.Enumerable.Empty<TablixMember>());
							this.crossMembers.Add(rowScopeName, new CrossJoinScope { Member = member, Index = rowMember.Members.Length });
						}
					}
					if (!this.crossMembers.ContainsKey(columnScopeName))
					{
						if (columnMember.IsLeaf())
							this.crossMembers.Add(columnScopeName, new CrossJoinScope { Member = columnMember });
						else
						{
							var member = new TablixMember(null, null, new Content(new[] { ExpressionInfo.EmptyString }, null), System.Linq.Enumerable.Empty<TablixMember>());
							this.crossMembers.Add(columnScopeName, new CrossJoinScope { Member = member, Index = columnMember.Members.Length });
						}
					}
				}
			}

			/// <summary>
			/// Searches depth first in pre-order and returns the first member whose group name
			/// matches, or null.
			/// </summary>
			private TablixMember FindMemberForGroup(TablixMember[] members, string groupName)
			{
				foreach (var member in members)
				{
					if (member.Group?.Name == groupName)
						return member;
					if (member.Members != null)
					{
						var found = FindMemberForGroup(member.Members, groupName);
						if (found != null)
							return found;
					}
				}
				return null;
			}

			/// <summary>
			/// The cross entry is a hidden column built with skipInResult true and index -1. The
			/// member check keeps a leaf that is its own cross member from adding itself again. The
			/// leaf counter runs after the children, so leaf scopes enter columnScopes left to
			/// right, with a cross column after its siblings.
			/// </summary>
			private TablixMemberEntry BuildColumnMember(AggregateRegion parent, TablixMember member, int index, bool skipInResult = false)
			{
				var scope = new AggregateRegion(member.Group, parent, this.GetCrossMember(member), skipInResult, TablixPosition.ColumnHeader, index);
				var header = RenderContent(scope, member.Header);
				var children = member.Members.Select((m, i) => this.BuildColumnMember(scope, m, i)).ToList();
				CrossJoinScope crossMember;
				if (this.crossMembers.TryGetValue(scope.Name, out crossMember) && member != crossMember.Member)
				{
					var crossEntry = this.BuildColumnMember(scope, crossMember.Member, -1, true);
					children.Add(crossEntry);
				}
				if (this.columnLeafCounter(member) >= 0)
					this.columnScopes.Add(scope);
				return new TablixMemberEntry(scope, member, header, children.ToArray());
			}

			/// <summary>
			/// Returns the entry registered for the member's group name, or null when there is no
			/// group, the name is empty or nothing is registered.
			/// </summary>
			private CrossJoinScope GetCrossMember(TablixMember member)
			{
				if (!string.IsNullOrEmpty(member.Group?.Name) && this.crossMembers.TryGetValue(member.Group.Name, out var crossMember))
				{
					return crossMember;
				}
				return null;
			}

			/// <summary>
			/// Row leaves take the body row with the same index. Hidden rows never call the leaf
			/// counter, so row indexes match the body directly, while column indexes include hidden
			/// cross columns and need an offset.
			/// </summary>
			private TablixMemberEntry BuildRowMember(AggregateRegion parent, TablixMember member, int index)
			{
				var scope = new AggregateRegion(member.Group, parent, GetCrossMember(member), false, TablixPosition.RowHeader, index);
				var header = RenderContent(scope, member.Header);
				var children = member.Members.Select((m, i) => this.BuildRowMember(scope, m, i)).ToArray();
				var rowIndex = this.rowLeafCounter(member);
				if (rowIndex >= 0 && tablix.Body.Length > 0)
				{
					var row = tablix.Body[rowIndex];
					// Body rows hold no cells for hidden cross columns. Example: column scopes A,
					// X (hidden) and B at indexes 0, 1, 2: A reads Cells[0], X gets empty fields
					// and raises the offset to 1, and B reads Cells[2 - 1], which is Cells[1].
					var columnCrossOffset = 0;
					var cells = System.Linq.Enumerable.ToArray(this.columnScopes.Select((columnScope, columnIndex) =>
					{
						if (columnScope.SkipInResult)
						{
							columnCrossOffset++;
							// Empty rendered fields have a null result, so Build drops these cells
							// from result rows.
							return EmptyRenderedExpressionFields(columnScope.Parent.CrossScope.Fields);
						}
						else
						{
							// Each cell gets a scope joining this row scope with the column scope.
							return RenderContent(new AggregateRegion(string.Empty, scope, columnScope, TablixPosition.Body, -1), row.Cells[columnIndex - columnCrossOffset]);
						}
					}));
					this.rows.Add(new TablixRowEntry(cells));
				}
				// A row whose group has a separate cross member gets a hidden child: its member
				// skips the leaf counter, every column gets empty cross fields, and its row is
				// marked to skip the result. The row is added after the children's rows, matching
				// the member's place as the last child.
				if (scope.CrossScope != null && member != scope.CrossScope.Member)
				{
					var hiddenMember = this.BuildHiddenMember(scope, scope.CrossScope.Member);
					var hiddenCells = System.Linq.Enumerable.ToArray(this.columnScopes.Select(columnScope =>
					{
						return EmptyRenderedExpressionFields(scope.CrossScope.Fields);
					}));
					this.rows.Add(TablixRowEntry.Hidden(hiddenCells));
					children = children.Concat(new[] { hiddenMember }).ToArray();
				}
				return new TablixMemberEntry(scope, member, header, children);
			}

			/// <summary>
			/// Aggregate content with the given fields and no regions, and a null Result.
			/// </summary>
			private static Pair<Content> EmptyRenderedExpressionFields(IEnumerable<ExpressionInfo> fields)
			{
				return PairFactory.New(new Content(fields, null), null);
			}

			/// <summary>
			/// Hidden members have no children, skip the result and sit at position None.
			/// </summary>
			private TablixMemberEntry BuildHiddenMember(AggregateRegion parent, TablixMember member)
			{
				var scope = new AggregateRegion(member.Group, parent, this.GetCrossMember(member), true, TablixPosition.None, -1);
				var header = RenderContent(scope, member.Header);
				var entry = new TablixMemberEntry(scope, member, header, new TablixMemberEntry[0]);
				return entry;
			}

			private IEnumerable<ExpressionInfo> EnumerateExpressions(ExpressionInfo expression)
			{
				return EnumerateSubExpressions(expression);
			}

			internal delegate int MemberIndexSelector(TablixMember member);

			/// <summary>
			/// The public constructor makes a visible row; Hidden marks a row that Build leaves out
			/// of the result tablix.
			/// </summary>
			internal class TablixRowEntry
			{
				public readonly bool SkipInResult;

				public readonly Pair<Content>[] Cells;

				public TablixRowEntry(Pair<Content>[] cells)
				{
					this.Cells = cells;
				}

				private TablixRowEntry(Pair<Content>[] cells, bool skipInResult)
				{
					this.Cells = cells;
					this.SkipInResult = skipInResult;
				}

				public static TablixRowEntry Hidden(Pair<Content>[] cells)
				{
					return new TablixRowEntry(cells, true);
				}
			}

			/// <summary>
			/// Group and sort are processed in the constructor, so their requests are registered in
			/// Scope before MakeAggregateMember calls MakeFields. Members without a group keep
			/// default pairs, which gives a null group and sort on both sides.
			/// </summary>
			internal class TablixMemberEntry
			{
				public readonly AggregateRegion Scope;

				public readonly Pair<Content> Content;

				public readonly TablixMemberEntry[] Members;

				private readonly Pair<Group> group;

				private readonly Pair<Sort[]> sort;

				public TablixMemberEntry(AggregateRegion scope, TablixMember def, Pair<Content> content, TablixMemberEntry[] members)
				{
					this.Scope = scope;
					this.Content = content;
					this.Members = members;
					if (def.Group != null)
					{
						this.group = ProcessListGroup(scope, def.Group);
						this.sort = ProcessListSorts(scope, def.Sort);
					}
				}

				/// <summary>
				/// Rebuilds the aggregate member recursively, taking fields from the scope's
				/// MakeFields and keeping hidden children.
				/// </summary>
				public TablixMember MakeAggregateMember()
				{
					var content = MakeListContent(this.Scope, this.Content.Aggregate);

					return new TablixMember(
						this.group.Aggregate,
						this.sort.Aggregate,
						content,
						this.Members.Select(m => m.MakeAggregateMember()));
				}

				/// <summary>
				/// Keeps the rendered header and drops, at every level, children whose scope skips
				/// the result.
				/// </summary>
				public TablixMember MakeResultMember()
				{
					return new TablixMember(
						this.group.Result,
						this.sort.Result,
						this.Content.Result,
						this.Members.Where(m => !m.Scope.SkipInResult).Select(m => m.MakeResultMember()));
				}
			}
		}
	}
}
