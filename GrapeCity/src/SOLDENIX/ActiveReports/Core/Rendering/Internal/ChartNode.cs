/*
 * Turns a chart's series and category groupings into two trees of ChartNode, one node per static
 * member or one per dynamic grouping at each level. Each grouping list is first folded into a
 * chain of ChartLevel objects, outermost grouping first, and BuildMembers then walks that chain
 * recursively to produce the nodes. An empty grouping list is replaced by a single static member,
 * so each tree has at least one root node. For one-figure charts, the series tree is hung beneath
 * the innermost category nodes, and a synthetic dynamic series grouped by "=1" becomes the only
 * series member.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Rendering.Tools;
using GrapeCity.Enterprise.Data.Expressions;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
	using Chart = GrapeCity.ActiveReports.PageReportModel.Chart;
	/// <summary>
	/// <para>Constructs the full definition of chart grouping based on grouping levels.</para>
	/// </summary>
	internal sealed class ChartNode
	{
		/// <summary>
		/// Root members of the finished category and series trees, as returned by MakeDefinition.
		/// </summary>
		public struct ChartDef
		{
			public readonly ChartNode[] CategoryMembers;
			public readonly ChartNode[] SeriesMembers;

			public ChartDef(ChartNode[] categoryMembers, ChartNode[] seriesMembers)
			{
				CategoryMembers = categoryMembers;
				SeriesMembers = seriesMembers;
			}
		}

		/// <summary>
		/// One link in a grouping chain; ChildLevel points to the next inner grouping, and null
		/// marks the innermost.
		/// </summary>
		private class ChartLevel
		{
			private Style style;

			private StaticMemberCollection staticMembers;

			private DynamicCategoriesSeries dynamic;

			private ChartLevel childLevel;
			private bool isCategory;

			public ChartLevel(SeriesGrouping grouping, ChartLevel child)
			{
				ChildLevel = child;
				Style = grouping.Style;
				StaticMembers = grouping.StaticSeries;
				Dynamic = grouping.DynamicSeries;
			}

			/// <summary>
			/// Style is not set here, so nodes built from category levels have a null Style.
			/// </summary>
			public ChartLevel(CategoryGrouping grouping, ChartLevel child)
			{
				ChildLevel = child;
				StaticMembers = grouping.StaticCategories;
				Dynamic = grouping.DynamicCategories;
				IsCategory = true;
			}

			public Style Style
			{
				get { return style; }
				private set { style = value; }
			}

			public StaticMemberCollection StaticMembers
			{
				get { return staticMembers; }
				private set { staticMembers = value; }
			}

			public DynamicCategoriesSeries Dynamic
			{
				get { return dynamic; }
				private set { dynamic = value; }
			}

			public ChartLevel ChildLevel
			{
				get { return childLevel; }
				private set { childLevel = value; }
			}

			/// <summary>
			/// A level with at least one static member is treated as static and its dynamic
			/// definition is ignored.
			/// </summary>
			public bool IsStatic { get { return StaticMembers != null && StaticMembers.Count > 0; } }
			public bool IsCategory
			{
				get { return isCategory; }
				private set { isCategory = value; }
			}
		}

		private Grouping grouping;
		private SortByCollection sorting;
		private ExpressionInfo label;
		private Style style;
		private ChartNode[] children;
		private bool isCategory;
		private int staticIndex;

		public static ChartDef MakeDefinition(Chart chart)
		{
			var series = BuildSeriesMembers(chart.SeriesGroupings).ToArray();
			IEnumerable<ChartNode> categories = null;
			// The series nodes are reused as the category leaves, so the same instances sit under
			// every innermost category node.
			if (chart.IsOneFigureChart())
			{
				categories = series;
				series = new ChartNode[] { CreateOneFigureSeries() };
			}
			return new ChartDef(
				BuildCategoryMembers(chart.CategoryGroupings, categories).ToArray(),
				series);
		}

		private static ChartNode CreateOneFigureSeries()
		{
			return new ChartNode(new ChartLevel(
				new SeriesGrouping
				{
					DynamicSeries =
					{
						Grouping =
						{
							Name = "OneFigureChartGrouping",
							GroupExpressions = { ExpressionInfo.FromString("=1") }
						}
					}
				},
				null),
				ExpressionInfo.EmptyString, null, 0);
		}

		/// <summary>
		/// Reverse then Aggregate builds the chain inside out: for groupings [A, B], B is wrapped
		/// first with a null child, then A wraps B, so A is the outermost level.
		/// </summary>
		private static IEnumerable<ChartNode> BuildSeriesMembers(IEnumerable<SeriesGrouping> groupings)
		{
			return BuildMembers(FallbackIfEmpty(groupings, new SeriesGrouping[] { new SeriesGrouping { StaticSeries = { new StaticMember() } } })
				.Reverse()
				.Aggregate((ChartLevel)null, (level, grouping) => new ChartLevel(grouping, level)));
		}

		private static IEnumerable<ChartNode> BuildCategoryMembers(IEnumerable<CategoryGrouping> groupings, IEnumerable<ChartNode> leafMembers = null)
		{
			return BuildMembers(FallbackIfEmpty(groupings, new CategoryGrouping[] { new CategoryGrouping { StaticCategories = { new StaticMember() } } })
				.Reverse()
				.Aggregate((ChartLevel)null, (level, grouping) => new ChartLevel(grouping, level)), leafMembers);
		}

		/// <summary>
		/// Falls back only when the first sequence yields nothing; any items it does yield are
		/// passed through unchanged and the fallback is skipped.
		/// </summary>
		private static IEnumerable<T> FallbackIfEmpty<T>(IEnumerable<T> first, IEnumerable<T> fallback)
		{
			var count = 0;
			foreach (var item in first)
			{
				yield return item;
				count++;
			}
			if (count != 0)
			{
				yield break;
			}
			foreach (var item in fallback)
			{
				yield return item;
			}
		}

		/// <summary>
		/// staticIndex carries the position of the nearest enclosing static member down through any
		/// dynamic levels below it.
		/// </summary>
		private static IEnumerable<ChartNode> BuildMembers(ChartLevel level, IEnumerable<ChartNode> leafMembers = null, int staticIndex = 0)
		{
			if (level == null)
			{
				// Below the innermost level, the tree ends in the supplied leaves, or in nothing.
				return leafMembers ?? Enumerable.Empty<ChartNode>();
			}

			if (level.IsStatic)
			{
				// Example: two static members, A and B, above a dynamic level give nodes with
				// StaticIndex 0 and 1, each holding one dynamic child with the same StaticIndex.
				return level.StaticMembers.Select((member, index) => new ChartNode(level, member.Label, BuildMembers(level.ChildLevel, leafMembers, index), index));
			}

			// A dynamic level yields a single node, which keeps the inherited staticIndex instead
			// of starting a new one.
			var result = new ChartNode(level, level.Dynamic.Label, BuildMembers(level.ChildLevel, leafMembers, staticIndex), staticIndex);
			return new ChartNode[] { result };
		}

		public Grouping Grouping
		{
			get { return grouping; }
			private set { grouping = value; }
		}

		public SortByCollection Sorting
		{
			get { return sorting; }
			private set { sorting = value; }
		}

		public ExpressionInfo Label
		{
			get { return label; }
			private set { label = value; }
		}

		public Style Style
		{
			get { return style; }
			private set { style = value; }
		}

		public ChartNode[] Children
		{
			get { return children; }
			private set { children = value; }
		}

		public bool IsCategory
		{
			get { return isCategory; }
			private set { isCategory = value; }
		}

		public int StaticIndex
		{
			get { return staticIndex; }
			private set { staticIndex = value; }
		}

		private ChartNode(ChartLevel level, ExpressionInfo label, IEnumerable<ChartNode> children, int staticIndex)
		{
			// Static nodes keep no grouping or sorting; a null Grouping is what IsStatic and
			// GroupName check for later.
			Grouping = level.IsStatic ? null : level.Dynamic.Grouping;
			Sorting = level.IsStatic ? null : level.Dynamic.Sorting;
			Label = label;
			Style = level.Style;
			// ToArray forces the lazy child sequences, so each node's subtree is fully built when
			// the node is created.
			Children = (children ?? Enumerable.Empty<ChartNode>()).ToArray();
			IsCategory = level.IsCategory;
			StaticIndex = staticIndex;
		}

		public string GroupName
		{
			get { return Grouping == null ? string.Empty : Grouping.Name; }
		}

		public bool IsStatic
		{
			get { return Grouping == null; }
		}
	}
}
