/*
 * Builds the rendered form of a tablix data region from its report definition and its grouped
 * data. The constructor copies layout settings from the definition. InitializeInternal then walks
 * the row and column hierarchies. CreateMembers pairs each member definition with its data member,
 * and CreateMember wraps each pair as a RenderedTablixMember whose children come from a delegate,
 * reusing one TablixLayoutInfo per hierarchy with a growing start span. Members under filtered
 * definitions that end up without content are dropped, leaf members give the row and column
 * counts, and frozen counts are capped before the body and corner are made.
 */
using GrapeCity.ActiveReports.Core.Rendering.Internal;
using GrapeCity.ActiveReports.Rendering.Data;
using GrapeCity.ActiveReports.Extensibility.Rendering;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Rendering.Components;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components.Tablix;
using GrapeCity.Common;
using GrapeCity.Enterprise.Data.Expressions.Tools;
using System;
using System.Collections.Generic;
using System.Linq;
using GrapeCity.Enterprise.Data.DataEngine.DataProcessing;

namespace GrapeCity.ActiveReports.ReportsCore.Rendering.Components.Tablix
{
	internal sealed class Tablix : GrapeCity.ActiveReports.Rendering.Components.DataRegion, GrapeCity.ActiveReports.Extensibility.Rendering.Components.Tablix.ITablix, GrapeCity.ActiveReports.Extensibility.Rendering.Components.IDataRegion, GrapeCity.ActiveReports.Extensibility.Rendering.Components.IOverflowItem, GrapeCity.ActiveReports.Extensibility.Rendering.Components.IReportItem, GrapeCity.ActiveReports.Extensibility.Rendering.Components.IRenderComponent, System.IServiceProvider, GrapeCity.ActiveReports.Extensibility.Rendering.Components.IDocumentMapItem, GrapeCity.ActiveReports.Extensibility.Rendering.Components.ISectionRegion, GrapeCity.ActiveReports.Extensibility.Rendering.Components.IPageRegion, GrapeCity.ActiveReports.Extensibility.Rendering.Components.IFixedSizeItem, GrapeCity.ActiveReports.Extensibility.Rendering.Components.IFrozen
	{
		internal GrapeCity.ActiveReports.Extensibility.Rendering.Components.IItemCollection<GrapeCity.ActiveReports.Core.Rendering.Internal.RenderedTablixMember> RowLeafs
		{
			get;
			private set;
		}


		internal GrapeCity.ActiveReports.Extensibility.Rendering.Components.IItemCollection<GrapeCity.ActiveReports.Core.Rendering.Internal.RenderedTablixMember> ColumnLeafs
		{
			get;
			private set;
		}


		public GrapeCity.ActiveReports.PageReportModel.Tablix Definition
		{
			get
			{
				return (GrapeCity.ActiveReports.PageReportModel.Tablix)ReportItemDefinition;
			}
		}


		public GrapeCity.ActiveReports.Rendering.Data.TablixData Data
		{
			get
			{
				return (GrapeCity.ActiveReports.Rendering.Data.TablixData)DataScope;
			}
		}


		/// <summary>
		/// The settings must be copied before InitializeInternal runs, because it caps the
		/// FrozenRows and FrozenColumns values set here. HideStaticsIfNoRows and CanScroll are
		/// always false, whatever the definition holds.
		/// </summary>
		public Tablix(GrapeCity.ActiveReports.Rendering.Components.IReportItemProgram<GrapeCity.ActiveReports.PageReportModel.ReportItem> program, GrapeCity.ActiveReports.Rendering.Data.TablixData dataScope) : base(program, dataScope)
		{
			GrapeCity.ActiveReports.PageReportModel.Tablix tablix = (GrapeCity.ActiveReports.PageReportModel.Tablix)program.Definition;
			FixedColumnHeaders = tablix.FixedColumnHeaders;
			FixedRowHeaders = tablix.FixedRowHeaders;
			RepeatColumnHeaders = tablix.RepeatColumnHeaders;
			RepeatRowHeaders = tablix.RepeatRowHeaders;
			GroupsBeforeRowHeaders = tablix.GroupsBeforeRowHeaders;
			LayoutDirection = tablix.LayoutDirection;
			OmitBorderOnPageBreak = tablix.OmitBorderOnPageBreak;
			FrozenRows = tablix.FrozenRows;
			FrozenColumns = tablix.FrozenColumns;
			RepeatToFill = tablix.RepeatToFill;
			TopMargin = tablix.TopMargin;
			LeftMargin = tablix.LeftMargin;
			RightMargin = tablix.RightMargin;
			BottomMargin = tablix.BottomMargin;
			HideStaticsIfNoRows = false;
			CanScroll = false;
			InitializeInternal(dataScope);
		}


		private void InitializeInternal(GrapeCity.ActiveReports.Rendering.Data.TablixData data)
		{
			// Each hierarchy gets its own layout info, which is passed to every member built for
			// that hierarchy and later to the corner factory.
			TablixLayoutInfo iapn = TablixHierarchyBuilder.Create(Definition.TablixRowHierarchy, data);
			IEnumerable<ITablixMember> rowMembers = CreateMembers(Definition.TablixRowHierarchy.TablixMembers, data.RowMembers, false, 0, iapn);
			TablixLayoutInfo iapn2 = TablixHierarchyBuilder.Create(Definition.TablixColumnHierarchy, data);
			IEnumerable<ITablixMember> columnMembers = CreateMembers(Definition.TablixColumnHierarchy.TablixMembers, data.ColumnMembers, true, 0, iapn2);
			int[] visibleLevelSizes = iapn.GetVisibleLevelSizes();
			int[] visibleLevelSizes2 = iapn2.GetVisibleLevelSizes();
			RowHierarchy = new TablixHierarchy2(rowMembers, visibleLevelSizes);
			ColumnHierarchy = new TablixHierarchy2(columnMembers, visibleLevelSizes2);
			// Row leaves are collected with leavesFirst true and column leaves with false; Rows
			// and Columns are the counts of these collections.
			RowLeafs = CollectLeafs(RowHierarchy.MemberCollection.Cast<RenderedTablixMember>(), true).ToLazyItemCollection<RenderedTablixMember>();
			ColumnLeafs = CollectLeafs(ColumnHierarchy.MemberCollection.Cast<RenderedTablixMember>(), false).ToLazyItemCollection<RenderedTablixMember>();
			// FrozenRows is capped by the number of visible column levels and FrozenColumns by the
			// number of visible row levels; for example, FrozenRows 5 with 2 visible column levels
			// becomes 2.
			if (FrozenRows > visibleLevelSizes2.Count<int>())
			{
				FrozenRows = visibleLevelSizes2.Count<int>();
			}
			if (FrozenColumns > visibleLevelSizes.Count<int>())
			{
				FrozenColumns = visibleLevelSizes.Count<int>();
			}
			// Body and corner are built last, after the hierarchies, leaves and capped frozen
			// counts are in place; the corner receives the level visibilities of both hierarchies.
			Body = new TablixBodyImpl(this);
			Corner = TablixCornerFactory.Create(RenderingContext, Definition.TablixCorner, data.Corner, iapn.LevelVisibilities, iapn2.LevelVisibilities);
		}


		/// <summary>
		/// A member is non-empty if any child is a plain member, or a collection that is itself
		/// non-empty; a collection with at least one instance counts as non-empty. A member with no
		/// children is empty.
		/// </summary>
		private static bool NotEmpty(ITablixMember tablixMember)
		{
			return tablixMember.Children.Any((ITablixMember x) => !x.IsCollection || NotEmpty(x));
		}


		/// <summary>
		/// Pairs definitions and data members by position. The query is deferred, so CreateMember
		/// runs only when the result is enumerated. A created member is kept if it is a collection,
		/// if its definition has no filters, or if NotEmpty finds content.
		/// </summary>
		private IEnumerable<ITablixMember> CreateMembers(IEnumerable<TablixMember> memberDefs, IEnumerable<TablixDataMember> dataMembers, bool isColumn, int startSpan, TablixLayoutInfo context)
		{
			return from m in GrapeCity.Enterprise.Data.Expressions.Tools.EnumerableExtensions.ZipEx(memberDefs, dataMembers, (TablixMember t, TablixDataMember d) => new
			{
				def = t,
				data = d
			})
			select new
			{
				m = m,
				x = this.CreateMember(m.def, m.data, isColumn, startSpan, context)
			} into a
			select new
			{
				t = a,
				canBeEmpty = context.MembersInfo[a.m.def].HasFilters
			} into a
			where a.t.x.IsCollection || !a.canBeEmpty || NotEmpty(a.t.x)
			select a.t.x;
		}


		/// <summary>
		/// Span and size come from the layout info at startSpan. Collections become a member with
		/// span 0 whose children are one member per data instance. Other members take visibleSpan,
		/// and their children start at startSpan + spanCount.
		/// </summary>
		private ITablixMember CreateMember(TablixMember definition, TablixDataMember dataMember, bool isColumn, int startSpan, TablixLayoutInfo context)
		{
			RenderedTablixMember.Flags flags = new RenderedTablixMember.Flags
			{
				IsColumn = isColumn,
				IsStatic = (definition.Grouping == null),
				IsCollection = dataMember.IsCollection
			};
			TablixItems<TablixMember> childrenDefs = definition.TablixMembers;
			int visibleSpan;
			int hiddenSpan;
			// spanCount is the number of levels this definition occupies from startSpan;
			// visibleSpan and hiddenSpan are the visible and hidden parts reported by the layout
			// info.
			int spanCount = context.GetSpan(definition, startSpan, out visibleSpan, out hiddenSpan);
			Length size = context.GetSize(startSpan, spanCount);
			if (flags.IsCollection)
			{
				// Instance members get only IsColumn, so they are neither static nor collections
				// and can be leaves.
				RenderedTablixMember.Flags childFlags = new RenderedTablixMember.Flags
				{
					IsColumn = isColumn
				};
				return new RenderedTablixMember(base.RenderingContext, definition, dataMember, flags, 0, size, delegate()
				{
					IEnumerable<ITablixMember> children = GrapeCity.Enterprise.Data.Expressions.Tools.EnumerableExtensions.SelectWithNext<TablixDataMember, ITablixMember>(dataMember.Members, delegate(TablixDataMember child, TablixDataMember nextChild)
					{
						// The final flag is true only for recursive hierarchy definitions whose
						// next instance is missing or not at a deeper evaluated level; for levels
						// 0, 1, 1 it is false, true, true.
						return new RenderedTablixMember(RenderingContext, definition, child, childFlags, visibleSpan, size, delegate()
						{
							if (childrenDefs.Count > 0)
							{
								return this.CreateMembers(childrenDefs, child.Members, isColumn, startSpan + spanCount, context);
							}
							return Enumerable.Empty<ITablixMember>();
						}, TablixMemberExtensions2.IsRecursiveHierarchy(definition) && (nextChild == null || !(TablixLevelExtensions.EvaluateLevel(nextChild) > TablixLevelExtensions.EvaluateLevel(child))));
					});
					// Instances under a filtered definition are dropped when NotEmpty finds no
					// content in them.
					return children.Where((ITablixMember tablixMember) => tablixMember.IsCollection || !context.MembersInfo[definition].HasFilters || NotEmpty(tablixMember));
				}, false);
			}
			return new RenderedTablixMember(base.RenderingContext, definition, dataMember, flags, visibleSpan, size, delegate()
			{
				// When the definition occupies no levels here but has visible span, the same
				// definition and data are built again at startSpan + hiddenSpan; for example, with
				// startSpan 0, spanCount 0, visibleSpan 1 and hiddenSpan 2, the child starts at 2.
				if (spanCount == 0 && visibleSpan > 0)
				{
					return new SingleItemList<ITablixMember>(this.CreateMember(definition, dataMember, isColumn, startSpan + hiddenSpan, context));
				}
				if (childrenDefs.Count > 0)
				{
					return this.CreateMembers(childrenDefs, dataMember.Members, isColumn, startSpan + spanCount, context);
				}
				return Enumerable.Empty<ITablixMember>();
			}, false);
		}


		/// <summary>
		/// A leaf is a non-collection member with no children, so collection members are never
		/// counted themselves, only reached through their instances.
		/// </summary>
		private static IEnumerable<RenderedTablixMember> CollectLeafs(IEnumerable<RenderedTablixMember> members, bool leavesFirst = false)
		{
			return members.CollectLeafNodes(delegate(RenderedTablixMember x)
			{
				return !x.IsCollection && x.Children.Count == 0;
			}, (RenderedTablixMember x) => x.Children.Cast<RenderedTablixMember>(), leavesFirst);
		}


		public IBandLayoutOptions BandLayoutOptions
		{
			get;
			private set;
		}


		public TablixLayoutDirection LayoutDirection
		{
			get;
			private set;
		}


		/// <summary>
		/// Counts column leaves, so a collection adds one column per instance that is a leaf, not
		/// one per definition.
		/// </summary>
		public int Columns
		{
			get
			{
				return ColumnLeafs.Count;
			}
		}


		public int Rows
		{
			get
			{
				return RowLeafs.Count;
			}
		}


		public ITablixCorner Corner
		{
			get;
			private set;
		}


		public ITablixHierarchy ColumnHierarchy
		{
			get;
			private set;
		}


		public ITablixHierarchy RowHierarchy
		{
			get;
			private set;
		}


		public ITablixBody Body
		{
			get;
			private set;
		}


		public Length BottomMargin
		{
			get;
			private set;
		}


		public Length LeftMargin
		{
			get;
			private set;
		}


		public Length RightMargin
		{
			get;
			private set;
		}


		public Length TopMargin
		{
			get;
			private set;
		}


		public bool FixedColumnHeaders
		{
			get;
			private set;
		}
		public bool FixedRowHeaders
		{
			get;
			private set;
		}
		public int GroupsBeforeRowHeaders
		{
			get;
			private set;
		}
		public bool CanScroll
		{
			get;
			private set;
		}
		public bool HideStaticsIfNoRows
		{
			get;
			private set;
		}
		public bool OmitBorderOnPageBreak
		{
			get;
			private set;
		}
		public bool RepeatColumnHeaders
		{
			get;
			private set;
		}
		public bool RepeatRowHeaders
		{
			get;
			private set;
		}
		public bool RepeatToFill
		{
			get;
			private set;
		}
		public int FrozenRows
		{
			get;
			private set;
		}
		public int FrozenColumns
		{
			get;
			private set;
		}


		public override bool Hidden
		{
			get
			{
				// With no visibility settings the tablix is never hidden.
				Visibility visibility = ((ReportItem)Definition).Visibility;
				if (visibility == null)
				{
					return false;
				}
				if (!string.IsNullOrEmpty(visibility.ToggleItem))
				{
					// When a toggle item is set and its toggle state has changed, the program's
					// hidden result is inverted. For example, an item hidden by its expression is
					// shown after its toggle changes; otherwise the expression result is used as
					// is.
					return (!DataScopeExtensions.IsToggleStateChanged(DataScope, RenderingContext, Definition, visibility.ToggleItem)) ? this.Program.Hidden(DataScope) : (!this.Program.Hidden(DataScope));
				}
				return this.Program.Hidden(DataScope);
			}
		}
	}
}
