/*
 * Turns a chart's series and category groupings into trees of member definitions. Each grouping
 * list is folded into a chain of GroupingLevel objects, outermost first, ending in an added level
 * with one static member. MakeGroupingDefinitions then walks that chain recursively. Static levels
 * expand into one member per static entry, and dynamic levels into a single member. A static
 * member's position is passed down to its dynamic descendants. For a one-figure chart,
 * MakeDefinition moves the series tree under the categories as leaf members and puts one
 * constant-grouped series in its place.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Rendering.Tools;
using GrapeCity.Enterprise.Data.Expressions;
using SortBy = GrapeCity.ActiveReports.PageReportModel.SortByCollection;
namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
	internal sealed class ChartMemberDefinition
	{
		/// <summary>
		/// Top-level member arrays for the two axes. For a one-figure chart, SeriesMembers holds
		/// only the default constant series.
		/// </summary>
		public struct ChartDef
		{
			public readonly ChartMemberDefinition[] CategoryMembers;
			public readonly ChartMemberDefinition[] SeriesMembers;
			public ChartDef(ChartMemberDefinition[] categoryMembers, ChartMemberDefinition[] seriesMembers)
			{
				CategoryMembers = categoryMembers;
				SeriesMembers = seriesMembers;
			}
		}
		public GrapeCity.ActiveReports.PageReportModel.Grouping Grouping
		{
			get;
			private set;
		}
		public SortBy Sorting
		{
			get;
			private set;
		}
		public ExpressionInfo Label
		{
			get;
			private set;
		}
		public GrapeCity.ActiveReports.PageReportModel.Style Style
		{
			get;
			private set;
		}
		public ChartMemberDefinition[] Children
		{
			get;
			private set;
		}
		public bool IsCategory
		{
			get;
			private set;
		}
		public int StaticIndex
		{
			get;
			private set;
		}
		/// <summary>
		/// Static levels leave Grouping and Sorting null, so a null Grouping is what marks a static
		/// member for IsStatic and GroupName. The category GroupingLevel never sets Style, so
		/// category members get a null Style.
		/// </summary>
		private ChartMemberDefinition(GroupingLevel grouping, ExpressionInfo label, IEnumerable<ChartMemberDefinition> children, int staticIndex)
		{
			Grouping = (grouping.IsStatic ? null : grouping.Dynamic.Grouping);
			Sorting = (grouping.IsStatic ? null : grouping.Dynamic.Sorting);
			Label = label;
			Style = grouping.Style;
			Children = (children ?? System.Linq.Enumerable.Empty<ChartMemberDefinition>()).ToArray();
			IsCategory = grouping.IsCategory;
			StaticIndex = staticIndex;
		}
		public string GroupName
		{
			get
			{
				if (Grouping == null)
				{
					return string.Empty;
				}
				return Grouping.Name;
			}
		}
		public bool IsStatic => Grouping == null;
		private static IEnumerable<T> Concat<T>(IEnumerable<T> first, IEnumerable<T> second)
		{
			foreach (T item in first)
			{
				yield return item;
			}
			foreach (T item2 in second)
			{
				yield return item2;
			}
		}
		public static ChartDef MakeDefinition(GrapeCity.ActiveReports.PageReportModel.Chart chart)
		{
			ChartMemberDefinition[] array = MakeSeriesDefinitions(chart.SeriesGroupings).ToArray();
			IEnumerable<ChartMemberDefinition> seriesMembers = null;
			if (chart.IsOneFigureChart())
			{
				seriesMembers = array;
				array = new ChartMemberDefinition[1]
				{
					defaultSeriesDefinition
				};
			}
			return new ChartDef(MakeCategoryDefinitions(chart.CategoryGroupings, seriesMembers).ToArray(), array);
		}
		/// <summary>
		/// Builds a new instance on each read. Its only group expression is the constant =1, so
		/// every row falls into one group. No static series are added, so the level counts as
		/// dynamic.
		/// </summary>
		private static ChartMemberDefinition defaultSeriesDefinition => new ChartMemberDefinition(new GroupingLevel(new SeriesGrouping
		{
			DynamicSeries = 
			{
				Grouping = 
				{
					Name = "OneFigureChartGrouping",
					GroupExpressions = 
					{
						GrapeCity.Enterprise.Data.Expressions.ExpressionInfo.FromString("=1")
					}
				}
			}
		}, null), GrapeCity.Enterprise.Data.Expressions.ExpressionInfo.EmptyString, null, 0);
		private static IEnumerable<ChartMemberDefinition> MakeSeriesDefinitions(IEnumerable<SeriesGrouping> grouping)
		{
			SeriesGrouping[] source = new SeriesGrouping[1]
			{
				new SeriesGrouping
				{
					StaticSeries = 
					{
						new StaticMember()
					}
				}
			};
			// Appends a level with one static member, reverses the list, then folds it so the
			// first grouping ends up outermost. For groupings [A, B] the list becomes [A, B, S],
			// then [S, B, A] when reversed, giving A with child B with child S. With no groupings,
			// the result is a single static member at index 0.
			return MakeGroupingDefinitions(Concat(grouping, source).Reverse().Aggregate<SeriesGrouping, GroupingLevel>(null, (GroupingLevel level, SeriesGrouping group) => new GroupingLevel(group, level)));
		}
		private static IEnumerable<ChartMemberDefinition> MakeCategoryDefinitions(IEnumerable<CategoryGrouping> grouping, IEnumerable<ChartMemberDefinition> leafMembers = null)
		{
			CategoryGrouping[] source = new CategoryGrouping[1]
			{
				new CategoryGrouping
				{
					StaticCategories = 
					{
						new StaticMember()
					}
				}
			};
			// Built the same way as the series tree. When leafMembers is given, it is attached
			// beneath each innermost category member, and the same instances are shared by all of
			// them.
			return MakeGroupingDefinitions(Concat(grouping, source).Reverse().Aggregate<CategoryGrouping, GroupingLevel>(null, (GroupingLevel level, CategoryGrouping group) => new GroupingLevel(group, level)), leafMembers);
		}
		private static IEnumerable<ChartMemberDefinition> MakeGroupingDefinitions(GroupingLevel level, IEnumerable<ChartMemberDefinition> leafMembers = null, int staticIndex = 0)
		{
			if (level == null)
			{
				// End of the chain. Innermost members receive the shared leaf list, or no children
				// when there is none.
				return leafMembers ?? System.Linq.Enumerable.Empty<ChartMemberDefinition>();
			}
			if (level.IsStatic)
			{
				// Each static entry becomes a member whose position idx is both its own
				// StaticIndex and the staticIndex handed to its descendants.
				return System.Linq.Enumerable.Select<StaticMember, ChartMemberDefinition>(level.StaticMembers, (StaticMember m, int idx) => new ChartMemberDefinition(level, m.Label, MakeGroupingDefinitions(level.ChildLevel, leafMembers, idx), idx));
			}
			// A dynamic level yields one member carrying the index inherited from the nearest
			// enclosing static member, or 0 at the top.
			ChartMemberDefinition item = new ChartMemberDefinition(level, level.Dynamic.Label, MakeGroupingDefinitions(level.ChildLevel, leafMembers, staticIndex), staticIndex);
			return new ChartMemberDefinition[1]
			{
				item
			};
		}
		private class GroupingLevel
		{
			public Style Style
			{
				get;
				private set;
			}

			public StaticMemberCollection StaticMembers
			{
				get;
				private set;
			}

			public DynamicCategoriesSeries Dynamic
			{
				get;
				private set;
			}

			public GroupingLevel ChildLevel
			{
				get;
				private set;
			}

			/// <summary>
			/// A null or empty static collection makes the level dynamic.
			/// </summary>
			public bool IsStatic => StaticMembers != null && StaticMembers.Count > 0;

			public bool IsCategory
			{
				get;
				private set;
			}
			public GroupingLevel(SeriesGrouping grouping, GroupingLevel childLevel)
			{
				ChildLevel = childLevel;
				Style = grouping.Style;
				StaticMembers = grouping.StaticSeries;
				Dynamic = grouping.DynamicSeries;
			}

			public GroupingLevel(CategoryGrouping grouping, GroupingLevel childLevel)
			{
				ChildLevel = childLevel;
				StaticMembers = grouping.StaticCategories;
				Dynamic = grouping.DynamicCategories;
				IsCategory = true;
			}
		}
	}
}
