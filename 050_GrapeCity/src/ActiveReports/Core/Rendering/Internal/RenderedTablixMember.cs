/*
 * Represents one rendered row or column member of a tablix. The constructor fixes naming, paging,
 * keep and header settings from the member definition, a Flags value and the data scope, while
 * child members are built lazily on the first read of Children. Visibility is computed on demand:
 * a member is hidden when its definition hides it after interactive toggle states are applied, or
 * when it has children and every one is hidden. Toggle checks climb the data scope parents to find
 * the scope whose toggle state applies.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GrapeCity.ActiveReports.Layout;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Rendering;
using GrapeCity.ActiveReports.Rendering.Components;
using GrapeCity.ActiveReports.Rendering.Components.Interfaces;
using GrapeCity.ActiveReports.Rendering.Data;
using GrapeCity.ActiveReports.Rendering.RenderingTree.Tools;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components.Tablix;
using GrapeCity.ActiveReports.Core.Rendering.Expressions;
using DataElementOutput = GrapeCity.ActiveReports.Extensibility.Rendering.Components.DataElementOutput;
using KeepWithGroup = GrapeCity.ActiveReports.Extensibility.Rendering.Components.KeepWithGroup;
using PageBreakLocation = GrapeCity.ActiveReports.Extensibility.Rendering.Components.PageBreakLocation;
using EndSection = GrapeCity.ActiveReports.Layout.EndSection;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
	internal sealed partial class RenderedTablixMember : ITablixMember, IToggleReceiver, ISectionRegion, IDocumentMapItem
	{
		/// <summary>
		/// Holds the cached child members produced by the constructor's createMembers delegate; see
		/// CreateLazy.
		/// </summary>
		private readonly Func<IItemCollection<ITablixMember>> childrenFactory;
		public IReportRenderingContext Context { get; private set; }
		public TablixDataMember DataMember { get; private set; }
		public TablixMember Definition { get; private set; }
		public string DataElementName { get; private set; }
		public DataElementOutput DataElementOutput { get; private set; }
		public bool FixedData { get; private set; }
		public bool HideIfNoRows { get; private set; }
		public bool IsColumn { get; private set; }
		public bool RenderMembers { get; private set; }
		public bool IsCollection { get; private set; }
		public bool IsStatic { get; private set; }
		public bool IsTotal { get; private set; }
		public bool KeepTogether { get; private set; }
		public bool RepeatOnNewPage { get; private set; }
		public KeepWithGroup KeepWithGroup { get; private set; }
		public ITablixHeader TablixHeader { get; private set; }
		public int MemberCellIndex => DataMember.Index;
		public PageBreakLocation PageBreak { get; private set; }
		public EndSection EndSection => endSection;
		public bool PrintFooterAtBottom { get; private set; }

		public IItemCollection<ITablixMember> Children => childrenFactory();
		public bool NewSection => Definition.Grouping != null && Definition.Grouping.NewSection;
		public bool IsExtraTotal => Definition.IsExtraTotal;
		public bool IsZeroSpan => Definition.IsZeroSpan;
		/// <summary>
		/// Collections and members without a grouping label yield an empty string; otherwise the
		/// label expression is evaluated in this member's data scope, defaulting to empty.
		/// </summary>
		public string Label
		{
			get
			{
				if (IsCollection || Definition.Grouping == null || Definition.Grouping.Label == null)
					return string.Empty;
				return DataMember.Evaluate(Definition.Grouping.Label, string.Empty);
			}
		}

		public bool IsAlwaysVisible => false;
		private readonly EndSection endSection;
		/// <summary>
		/// Returns a delegate that runs fn once, on its first call, and then returns the same
		/// collection on every call; fn is set to null afterward so the closure no longer holds the
		/// source delegate or what it captures.
		/// </summary>
		private static Func<IItemCollection<T>> CreateLazy<T>(Func<IEnumerable<T>> fn)
		{
			IItemCollection<T> result = null;
			return () =>
			{
				if (result == null)
				{
					result = fn().ToLazyItemCollection();
					fn = null;
				}

				return result;
			};
		}
		/// <summary>
		/// Uses the grouping name first, then the DataElementName of the header's report item, and
		/// returns null when neither exists.
		/// </summary>
		internal static string GetDefaultName(TablixMember def)
		{
			if (def.Grouping != null)
				return def.Grouping.Name;
			if (def.TablixHeader != null && def.TablixHeader.CellContents != null && def.TablixHeader.CellContents.ReportItem != null)
				return def.TablixHeader.CellContents.ReportItem.DataElementName;
			return null;
		}

		public RenderedTablixMember(IReportRenderingContext renderingContext, TablixMember memberDef, TablixDataMember dataMember, Flags flags, int spanCount, Length headerSize,
			Func<IEnumerable<ITablixMember>> createMembers, bool noRecChild = false)
		{
			Context = renderingContext;
			Definition = memberDef;
			var grouping = memberDef.Grouping;

			var def = memberDef.DataElementName;
			var named = !string.IsNullOrEmpty(def);
			// Name precedence: an explicit member DataElementName, else GetDefaultName. Unnamed
			// collection members get a "_Collection" suffix. For non-collection grouped members,
			// the grouping's Name and then its DataElementName override the chosen name, so a
			// member named "A" whose grouping has Name "G" and an empty DataElementName ends up
			// "G".
			var name = named ? def : GetDefaultName(memberDef);
			if (!named && flags.IsCollection)
			{
				name += "_Collection";
				// Only unnamed collection members set PrintFooterAtBottom, reading it from the
				// grouping; every other member keeps false.
				PrintFooterAtBottom = grouping.PrintFooterAtBottom;
			}
			else if (!flags.IsCollection && grouping != null)
			{
				if (!string.IsNullOrEmpty(grouping.Name))
					name = grouping.Name;
				if (!string.IsNullOrEmpty(grouping.DataElementName))
					name = grouping.DataElementName;
			}

			DataElementName = name;
			DataElementOutput = GetDataElementOutput(Definition);
			FixedData = memberDef.FixedData;
			// Repeating on new pages and keeping with a group apply only to static members;
			// dynamic members get false and KeepWithGroup.None.
			RepeatOnNewPage = flags.IsStatic && memberDef.RepeatOnNewPage;
			KeepTogether = memberDef.KeepTogether;
			KeepWithGroup = flags.IsStatic ? (KeepWithGroup)memberDef.KeepWithGroup : KeepWithGroup.None;
			HideIfNoRows = memberDef.HideIfNoRows;

			IsColumn = flags.IsColumn;
			IsCollection = flags.IsCollection;

			// A disabled page break, evaluated in this data scope, clears the break location and
			// sets the end section to EndSection.PageBreak; without a grouping both keep their
			// default values.
			if (grouping != null)
			{
				var pageBreak = grouping.PageBreak;
				var disabled = dataMember.Evaluate(pageBreak.Disabled, false);

				PageBreak = disabled ? PageBreakLocation.None : (PageBreakLocation)pageBreak.BreakLocation;
				endSection = disabled ? EndSection.PageBreak : pageBreak.NewPage.ToEndSection();
			}

			IsStatic = flags.IsStatic;
			IsTotal = flags.IsTotal;
			RenderMembers = true;
			// Member rendering is on by default and is turned off only when the grouping's
			// DataElementOutput is something other than Output.
			if (grouping != null)
				RenderMembers = grouping.DataElementOutput == PageReportModel.DataElementOutput.Output;

			// A header object is built only for non-collection members whose header has a non-zero
			// size and that span at least one slot.
			if (!flags.IsCollection && memberDef.TablixHeader != null && memberDef.TablixHeader.Size != Length.Zero)
			{
				if (spanCount > 0)
					TablixHeader = new TablixHeader2(renderingContext, memberDef.TablixHeader, dataMember.Header, spanCount, headerSize);
			}

			// Children are not created here; the first read of Children runs createMembers.
			childrenFactory = CreateLazy(createMembers);

			DataMember = dataMember;

			var toggle = Definition.Visibility?.ToggleItem;
			// With noRecChild set and a toggle item defined, the resolved toggle key is registered
			// through SetEmptyToggle unless it is ReportItemKey.Null.
			if (noRecChild && toggle != null)
			{
				var toggleKey = DataScopeExtensions.GetToggleItemKey(DataMember, Context, Definition, toggle);
				if (!toggleKey.Equals(ReportItemKey.Null))
					Context.Interactivity.ToggleStates.SetEmptyToggle(toggleKey);
			}
		}

		/// <summary>
		/// Auto resolves to Output when the member has a header or a grouping and to ContentsOnly
		/// otherwise; any other setting is converted by RenderTools using the member's report item.
		/// </summary>
		private static DataElementOutput GetDataElementOutput(TablixMember a)
		{
			if (a.DataElementOutput == PageReportModel.DataElementOutput.Auto)
			{
				if (a.TablixHeader != null || a.Grouping != null)
					return DataElementOutput.Output;
				return DataElementOutput.ContentsOnly;
			}

			return RenderTools.ConvertRdlDataElementOutput(a.DataElementOutput, TablixMemberExtensions2.GetReportItem(a));
		}

		public string ToggleItem => string.Empty;
		/// <summary>
		/// A member is hidden if its definition hides it, or if it has at least one child and every
		/// child is hidden; a member with no children is otherwise visible. The loop stops at the
		/// first visible child.
		/// </summary>
		public bool Hidden
		{
			get
			{
				if (IsHiddenByDefinition())
					return true;
				bool hasMember = false;
				var allChildrenHidden = true;
				foreach (var child in Children)
				{
					hasMember = true;
					if (!child.Hidden)
					{
						allChildrenHidden = false;
						break;
					}
				}

				return hasMember & allChildrenHidden;
			}
		}

		private bool IsHiddenByDefinition()
		{
			var visibility = Definition.Visibility;

			// Members without visibility settings, and collection data scopes, are never hidden by
			// definition.
			if (visibility == null || DataMember.IsCollection)
				return false;

			var defHidden = DataMember.Evaluate<bool>(visibility.Hidden);
			// In a recursive hierarchy that toggles itself, level 0 stays visible even when the
			// Hidden expression is true.
			var isRecursive = TablixMemberExtensions2.IsRecursiveHierarchy(Definition) && TablixMemberExtensions2.IsSelfToggled(Definition);
			if (defHidden && isRecursive && TablixLevelExtensions.EvaluateLevel(DataMember) == 0)
				return false;

			var toggle = visibility.ToggleItem;
			if (!string.IsNullOrEmpty(toggle))
			{
				// Without recursion, a changed toggle state inverts the Hidden value, so Hidden
				// true plus a toggled item gives visible. With recursion, the member is visible
				// only when the ancestor toggle states agree with the Hidden value.
				if (!isRecursive)
					return IsToggled(DataMember, Definition, toggle) ? !defHidden : defHidden;
				return !AreAncestorTogglesConsistent(DataMember, toggle, defHidden);
			}

			return defHidden;
		}

		/// <summary>
		/// Checks whether the toggle state of item c has been changed in the scope that
		/// GetToggleScopeId finds for definition b; an unresolved scope (-1) counts as not toggled.
		/// </summary>
		private bool IsToggled(IDataScopeInternal a, object b, string c)
		{
			var toggleItemScope = GetToggleScopeId(Context, a, b);
			return toggleItemScope >= 0 && Context.Interactivity.ToggleStates.IsToggleStateChanged(new ReportItemKey(toggleItemScope, c, Context.ReportInternalName));
		}

		/// <summary>
		/// ToggleMap gives how many levels above b the toggle's scope lies. Each level moves to the
		/// first parent, taking one extra step when that parent is a collection TablixDataMember,
		/// so collection scopes are not counted. With a count of 2 and parents S, collection,
		/// group, collection, outer, the result is the outer scope's Id. Returns -1 when c is not
		/// in the map or the parents run out.
		/// </summary>
		private static int GetToggleScopeId(IReportRenderingContext a, IDataScopeInternal b, object c)
		{
			if (!a.ToggleMap.TryGetValue(c, out var num))
				return -1;
			while (!(b is null) && num-- > 0)
			{
				b = b.Parents.FirstOrDefault() as IDataScopeInternal;
				if (b is TablixDataMember {IsCollection: true})
					b = b.Parents.FirstOrDefault() as IDataScopeInternal;
			}

			return b?.Id ?? -1;
		}

		/// <summary>
		/// Walks up the parent map from a's parent scope, following ids while they are positive,
		/// and returns false as soon as an ancestor's toggle state for item b differs from c.
		/// Without a parent map it returns !c, so IsHiddenByDefinition falls back to the Hidden
		/// value. Example: with c true, the member stays visible only if every ancestor's toggle
		/// has been changed.
		/// </summary>
		private bool AreAncestorTogglesConsistent(IDataScopeInternal a, string b, bool c)
		{
			var dictionary = GetToggleParentMap(Context, a, b);
			if (dictionary is null)
				return !c;
			for (int num = dictionary.ContainsKey(a.Id) ? dictionary[a.Id] : -1; num > 0; num = dictionary.ContainsKey(num) ? dictionary[num] : -1)
			{
				var key = new ReportItemKey(num, b, Context.ReportInternalName);
				if (Context.Interactivity.ToggleStates.IsToggleStateChanged(key) != c)
					return false;
			}

			return true;
		}
		/// <summary>
		/// Groups the member kind switches passed to the constructor; IsStatic and IsCollection
		/// change which definition settings are applied.
		/// </summary>
		public struct Flags
		{
			public bool IsColumn;
			public bool IsStatic;
			public bool IsTotal;
			public bool IsCollection;
		}
	}
}
