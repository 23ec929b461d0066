/*
 * Builds the runtime tablix for a page report from its definition and the data scopes bound to it.
 * The constructor copies layout options from the definition, then InitializeInternal turns the row
 * and column header sizes into level widths. It also builds lazily evaluated member trees, where
 * each member's span is measured in those levels, and drops members that filtering could leave
 * empty. It then collects the leaf rows and columns, clamps the frozen counts, and creates the
 * body and the optional corner. Hidden evaluates visibility per data scope, so a changed toggle
 * inverts the result.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Rendering.Components;
using GrapeCity.Enterprise.Data.DataEngine.DataProcessing;
using GrapeCity.Enterprise.Data.Expressions.Tools;
using GrapeCity.ActiveReports.Core.Rendering.Internal;
using ITablixMember = GrapeCity.ActiveReports.Extensibility.Rendering.Components.Tablix.ITablixMember;
using ITablix = GrapeCity.ActiveReports.Extensibility.Rendering.Components.Tablix.ITablix;
using TablixLayoutDirection = GrapeCity.ActiveReports.Extensibility.Rendering.Components.Tablix.TablixLayoutDirection;
using IBandLayoutOptions = GrapeCity.ActiveReports.Extensibility.Rendering.Components.Tablix.IBandLayoutOptions;
using ITablixHierarchy = GrapeCity.ActiveReports.Extensibility.Rendering.Components.Tablix.ITablixHierarchy;
using ITablixBody = GrapeCity.ActiveReports.Extensibility.Rendering.Components.Tablix.ITablixBody;
using ITablixCorner = GrapeCity.ActiveReports.Extensibility.Rendering.Components.Tablix.ITablixCorner;
using TablixDefinition = GrapeCity.ActiveReports.PageReportModel.Tablix;

namespace GrapeCity.ActiveReports.ReportsCore.Rendering.Components.Tablix
{
	internal sealed class Tablix : 
		DataRegionBase2,
		ITablix
	{
		internal IItemCollection<TablixMemberItem> RowLeafs { get; private set; }

		internal IItemCollection<TablixMemberItem> ColumnLeafs { get; private set; }

		public TablixDefinition Definition
		{
			get { return (TablixDefinition)ReportItemDefinition; }
		}

		public TablixScope Data
		{
			get { return (TablixScope)DataScope; }
		}


		/// <summary>
		/// The definition is cast here rather than through Definition because the base constructor
		/// may not have stored it for this use yet; InitializeInternal must run last, since it
		/// reads Definition and the option properties set above.
		/// </summary>
		public Tablix(GrapeCity.ActiveReports.Rendering.Components.IReportItemProgram<ReportItem> program, TablixScope data) : base(program, data)
		{
			var definition = (GrapeCity.ActiveReports.PageReportModel.Tablix)program.Definition;

			FixedColumnHeaders = definition.FixedColumnHeaders;
			FixedRowHeaders = definition.FixedRowHeaders;
			RepeatColumnHeaders = definition.RepeatColumnHeaders;
			RepeatRowHeaders = definition.RepeatRowHeaders;
			GroupsBeforeRowHeaders = definition.GroupsBeforeRowHeaders;
			LayoutDirection = (TablixLayoutDirection)definition.LayoutDirection;
			OmitBorderOnPageBreak = definition.OmitBorderOnPageBreak;
			FrozenRows = definition.FrozenRows;
			FrozenColumns = definition.FrozenColumns;
			RepeatToFill = definition.RepeatToFill;
			TopMargin = definition.TopMargin;
			LeftMargin = definition.LeftMargin;
			RightMargin = definition.RightMargin;
			BottomMargin = definition.BottomMargin;

			HideStaticsIfNoRows = false;
			CanScroll = false;

			InitializeInternal(data);
		}

		private void InitializeInternal(TablixScope data)
		{
			// Level sizes are computed before members are created because CreateMember measures
			// every header span in these levels.
			var rowLevelSizes = CollectLevelSizes(Definition.TablixRowHierarchy.TablixMembers);
			var columnLevelSizes = CollectLevelSizes(Definition.TablixColumnHierarchy.TablixMembers);

			var rowFilterInfo = CollectChildrenFilterInfo(Definition.TablixRowHierarchy);
			var columnFilterInfo = CollectChildrenFilterInfo(Definition.TablixColumnHierarchy);

			var rowMembersData = data.RowMembers;
			var columnMembersData = data.ColumnMembers;

			var rows = CreateMembers(Definition.TablixRowHierarchy.TablixMembers, rowMembersData, false, 0, rowLevelSizes, rowFilterInfo);
			var columns = CreateMembers(Definition.TablixColumnHierarchy.TablixMembers, columnMembersData, true, 0, columnLevelSizes, columnFilterInfo);

			RowHierarchy = new TablixHierarchyComponent(rows, rowLevelSizes);
			ColumnHierarchy = new TablixHierarchyComponent(columns, columnLevelSizes);

			// Row leaves pass filterEmpty as true while column leaves keep the default false.
			RowLeafs = CollectLeafs(RowHierarchy.MemberCollection.Cast<TablixMemberItem>(), true).ToLazyItemCollection();
			ColumnLeafs = CollectLeafs(ColumnHierarchy.MemberCollection.Cast<TablixMemberItem>()).ToLazyItemCollection();

			// FrozenRows is capped by the count of column header levels and FrozenColumns by the
			// count of row header levels. For example, with two column header levels, FrozenRows
			// of 5 becomes 2.
			if (FrozenRows > columnLevelSizes.Count())
			{
				FrozenRows = columnLevelSizes.Count();
			}

			if (FrozenColumns > rowLevelSizes.Count())
			{
				FrozenColumns = rowLevelSizes.Count();
			}

			Body = new ScopedItems(this);

			var cornerDef = Definition.TablixCorner;
			Corner = cornerDef.IfNotNull(e => new TablixCornerComponent(RenderingContext, cornerDef, data.Corner));
		}

		/// <summary>
		/// Each distinct cumulative header edge, in twips, marks a level boundary, and a level's
		/// size is the gap to the previous edge. For example, a 1440-twip header with a nested
		/// 720-twip header gives edges {1440, 2160} and sizes [1440, 720]. Gaps of 1 twip or less
		/// after rounding are dropped, and a shared edge counts once because of the HashSet.
		/// </summary>
		internal static int[] CollectLevelSizes(IEnumerable<TablixMember> members)
		{
			var offsets = new HashSet<float>();
			CollectCellBoundaries(members, 0, offsets);
			var sortedOffsets = offsets.OrderBy(x => x).ToArray();
			return sortedOffsets
				.Select((x, i) => (int)Math.Round(i > 0 ? x - sortedOffsets[i - 1] : x))
				.Where(x => x > 1)
				.ToArray();
		}

		/// <summary>
		/// Extra-total members add no boundary. A member without a header, or with a zero-size
		/// header, passes the parent's offset unchanged to its children.
		/// </summary>
		private static void CollectCellBoundaries(IEnumerable<TablixMember> members, float currentOffset, HashSet<float> offsets)
		{
			foreach (var member in members.Where(e => !e.IsExtraTotal))
			{
				var newOffset = currentOffset;
				if (member.TablixHeader != null)
				{
					var size = member.TablixHeader.Size.ToTwips();
					if (size > 0)
					{
						newOffset = currentOffset + size;
						offsets.Add(currentOffset + size);
					}
				}

				if (member.TablixMembers.Count > 0)
				{
					CollectCellBoundaries(member.TablixMembers, newOffset, offsets);
				}
			}
		}

		/// <summary>
		/// Maps every member to true when it has children and each child either has grouping
		/// filters or is itself true, meaning its whole subtree could be filtered away.
		/// </summary>
		private static Dictionary<TablixMember, bool> CollectChildrenFilterInfo(TablixHierarchy hierarchy)
		{
			var filterInfo = new Dictionary<TablixMember, bool>();
			foreach (var child in hierarchy.TablixMembers)
			{
				CollectChildrenFilterInfo(child, filterInfo);
			}
			return filterInfo;
		}

		/// <summary>
		/// Children are handled before the parent so that filterInfo[child] already exists. Add
		/// throws if the same member instance occurs twice in the tree.
		/// </summary>
		private static void CollectChildrenFilterInfo(TablixMember definition, Dictionary<TablixMember, bool> filterInfo)
		{
			var childDefinitions = definition.TablixMembers;
			foreach (var childDefinition in childDefinitions)
			{
				CollectChildrenFilterInfo(childDefinition, filterInfo);
			}
			filterInfo.Add(definition, childDefinitions.Count > 0 && childDefinitions.All(child => (child.Grouping?.Filters.Any() == true) || filterInfo[child]));
		}

		/// <summary>
		/// A member is non-empty when any child is a plain member, or a collection child that is
		/// itself non-empty, checked recursively.
		/// </summary>
		private static bool NotEmpty(ITablixMember member)
		{
			return member.Children.Any(child => !child.IsCollection || NotEmpty(child));
		}

		private IEnumerable<ITablixMember> CreateMembers(
			IEnumerable<TablixMember> members,
			IEnumerable<TablixMemberScope> dataMembers,
			bool isColumn,
			int startSpan,
			int[] spanLengths,
			Dictionary<TablixMember, bool> childrenFilterInfo
		)
		{
			// Each definition is paired with its data scope by ZipEx. A member that is not a
			// collection is dropped only when its subtree could be filtered away and it ended up
			// with no content. The query is deferred, so members are built on enumeration.
			return (from memberData in members.ZipEx(dataMembers, (member, data) => new { member, data })
					let member = CreateMember(memberData.member, memberData.data, isColumn, startSpan, spanLengths, childrenFilterInfo)
					let canBeEmpty = childrenFilterInfo[memberData.member]
					where member.IsCollection || !canBeEmpty || NotEmpty(member)
					select member);
		}

		private ITablixMember CreateMember(
			TablixMember definition,
			TablixMemberScope dataMember,
			bool isColumn,
			int startSpan,
			int[] spanLengths,
			Dictionary<TablixMember, bool> childrenFilterInfo
		)
		{
			// A member without a grouping is static.
			var isStatic = definition.Grouping == null;
			var flags = new TablixMemberItem.Flags { IsColumn = isColumn, IsStatic = isStatic, IsCollection = dataMember.IsCollection };
			var childrenDefs = definition.TablixMembers;
			int spanCount = CalculateSpanCount(definition, startSpan, spanLengths);
			// A collection becomes a holder with span 0. Its children are one item per data
			// instance, each with the full span, and their own children start at the level after
			// that span.
			if (flags.IsCollection)
			{
				var childFlags = new TablixMemberItem.Flags { IsColumn = isColumn };
				return new TablixMemberItem(
					RenderingContext,
					definition,
					dataMember,
					flags,
					0,
					() => dataMember.Members
						.SelectWithNext((child, next) => new TablixMemberItem(
							RenderingContext,
							definition,
							child,
							childFlags,
							spanCount,
							() => childrenDefs.Count > 0
								? CreateMembers(childrenDefs, child.Members, isColumn, startSpan + spanCount, spanLengths, childrenFilterInfo)
								: Enumerable.Empty<ITablixMember>(),
							TablixMemberExtensions2.IsRecursiveHierarchy(definition) && (next == null || !(LevelExtensions.EvaluateLevel(next) > LevelExtensions.EvaluateLevel(child)))))
						.Where(member => member.IsCollection || !childrenFilterInfo[definition] || NotEmpty(member)),
					false
				);
			}
			return new TablixMemberItem(
				RenderingContext,
				definition,
				dataMember,
				flags,
				spanCount,
				() => childrenDefs.Count > 0
					? CreateMembers(childrenDefs, dataMember.Members, isColumn, startSpan + spanCount, spanLengths, childrenFilterInfo)
					: Enumerable.Empty<ITablixMember>(),
				false
			);
		}

		/// <summary>
		/// Returns how many consecutive levels, starting at startSpan, the member's extra total
		/// size or header size covers. Level sizes are subtracted while more than Length + 1 twips
		/// remain. Example: levels [1440, 720], start 0, size 1440 gives a threshold of 3; 1440
		/// drops to 0 after one level, so the result is 1. A size of 2160 uses both levels and
		/// returns 2. A member with neither size spans 0.
		/// </summary>
		private static int CalculateSpanCount(TablixMember definition, int startSpan, int[] spanLengths)
		{
			if(definition.ExtraTotalSize == null && definition.TablixHeader == null)
				return 0;
			float remainingSpanValue = (definition.ExtraTotalSize ?? definition.TablixHeader.Size).ToTwips();
			int length = spanLengths.Length + 1;
			int ptr = startSpan;
			for (; remainingSpanValue > length && ptr < spanLengths.Length; remainingSpanValue -= spanLengths[ptr], ptr++)
			{
			}
			return ptr - startSpan;
		}

		/// <summary>
		/// A leaf is a non-collection member with no children. Collections are descended through
		/// their Children like any other member.
		/// </summary>
		private static IEnumerable<TablixMemberItem> CollectLeafs(IEnumerable<TablixMemberItem> items, bool filterEmpty = false)
		{
			return items.CollectLeafNodes(leaf => !leaf.IsCollection && leaf.Children.Count == 0,
				item => item.Children.Cast<TablixMemberItem>(), filterEmpty);
		}

		public IBandLayoutOptions BandLayoutOptions { get; private set; }

		public TablixLayoutDirection LayoutDirection { get; private set; }

		/// <summary>
		/// Counting the leaves enumerates the lazy member trees, which creates the members.
		/// </summary>
		public int Columns => ColumnLeafs.Count;

		public int Rows => RowLeafs.Count;

		public ITablixCorner Corner { get; private set; }

		public ITablixHierarchy ColumnHierarchy { get; private set; }

		public ITablixHierarchy RowHierarchy { get; private set; }

		public ITablixBody Body { get; private set; }

		public Length BottomMargin { get; private set; }

		public Length LeftMargin { get; private set; }

		public Length RightMargin { get; private set; }

		public Length TopMargin { get; private set; }

		public bool FixedColumnHeaders { get; private set; }

		public bool FixedRowHeaders { get; private set; }

		public int GroupsBeforeRowHeaders { get; private set; }

		public bool CanScroll { get; private set; }

		public bool HideStaticsIfNoRows { get; private set; }

		public bool OmitBorderOnPageBreak { get; private set; }

		public bool RepeatColumnHeaders { get; private set; }

		public bool RepeatRowHeaders { get; private set; }

		public bool RepeatToFill { get; private set; }

		public int FrozenRows { get; private set; }

		public int FrozenColumns { get; private set; }

		/// <summary>
		/// A missing Visibility means always shown. When a toggle item is set and its toggle state
		/// changed for this scope, the evaluated hidden expression is inverted.
		/// </summary>
		public override bool Hidden
		{
			get
			{
				Visibility visibility = Definition.Visibility;
				if (visibility == null)
				{
					return false;
				}
				if (!string.IsNullOrEmpty(visibility.ToggleItem) && DataScope.IsToggleStateChanged(RenderingContext, Definition, visibility.ToggleItem))
				{
					return !Program.Hidden.Invoke(DataScope);
				}
				return Program.Hidden.Invoke(DataScope);
			}
		}
	}
}
