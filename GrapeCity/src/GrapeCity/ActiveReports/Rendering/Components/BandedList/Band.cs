/*
 * Base for the header, footer and detail bands of a banded list: each band pairs a band definition
 * with a data scope, takes its program from the owner's rendering context, and exposes layout
 * flags, child items, style and visibility. Page-break flags come from the definition, except that
 * a header or footer repeating on each new page reports no break at end and a PageBreak of None.
 * Visibility can be flipped by a toggle whose state is looked up for an ancestor data scope.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
using GrapeCity.ActiveReports.Layout;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Rendering.Components.Interfaces;
using GrapeCity.ActiveReports.Rendering.RenderingTree.Tools;
using GrapeCity.ActiveReports.Core.Rendering.Internal;

namespace GrapeCity.ActiveReports.Rendering.Components.BandedList
{
	internal abstract class Band : ReportItemProgramBase, IBand, IReportItem, IRenderComponent, IServiceProvider, IDocumentMapItem, IReportItemContainer
	{
		private readonly Components.BandedList.BandedList _owner;

		private readonly IDataScopeInternal _data;

		protected Band(Components.BandedList.BandedList owner, PageReportModel.Band definition, IDataScopeInternal data)
			: base(owner.RenderingContext.GetProgram(definition, data), data)
		{
			_owner = owner;
			Definition = definition;
			_data = data;
		}

		internal PageReportModel.Band Definition { get; private set; }

		public bool CanGrow => Definition.CanGrow;

		public bool CanShrink => Definition.CanShrink;

		public bool KeepTogether => Definition.KeepTogether;

		/// <summary>
		/// True for Start or StartAndEnd, false otherwise; repeating bands are not exempt here,
		/// unlike in PageBreakAtEnd.
		/// </summary>
		public bool PageBreakAtStart
		{
			get
			{
				if (Definition.PageBreak.BreakLocation != BreakLocation.Start)
				{
					return Definition.PageBreak.BreakLocation == BreakLocation.StartAndEnd;
				}

				return true;
			}
		}

		public bool PageBreakAtEnd
		{
			get
			{
				if ((this is HeaderBand header && header.RepeatOnNewPage) || (this is FooterBand footer && footer.RepeatOnNewPage))
				{
					return false;
				}

				if (Definition.PageBreak.BreakLocation != BreakLocation.End)
				{
					return Definition.PageBreak.BreakLocation == BreakLocation.StartAndEnd;
				}

				return true;
			}
		}

		public PageBreakLocation PageBreak
		{
			get
			{
				if ((this is HeaderBand header && header.RepeatOnNewPage) || (this is FooterBand footer && footer.RepeatOnNewPage))
				{
					return PageBreakLocation.None;
				}

				return (PageBreakLocation)Definition.PageBreak.BreakLocation;
			}
		}

		public EndSection EndSection => Definition.PageBreak.NewPage.ToEndSection();

		/// <summary>
		/// Each access asks the rendering context for the items or style, built from the definition
		/// and this band's data scope.
		/// </summary>
		public IEnumerable<IReportItem> ReportItems => _owner.RenderingContext.CreateReportItems(Definition.ReportItems, _data);

		public IStyle Style => _owner.RenderingContext.CreateStyle(Definition.Style, _data);

		public override bool Hidden
		{
			get
			{
				Visibility visibility = ReportItemDefinition.Visibility;
				if (visibility == null)
				{
					return false;
				}

				// With a toggle item set, the evaluated Hidden result is inverted when the toggle
				// state has changed, so an expression giving hidden plus a changed toggle shows
				// the band.
				if (!string.IsNullOrEmpty(visibility.ToggleItem))
				{
					if (!IsToggleStateChanged(DataScope, ReportItemDefinition, visibility.ToggleItem))
					{
						return Program.Hidden.Invoke(DataScope);
					}

					return !Program.Hidden.Invoke(DataScope);
				}

				return Program.Hidden.Invoke(DataScope);
			}
		}

		public override IAction Action => Program.Action?.Create(DataScope, null) ?? EmptyAction.Instance;

		/// <summary>
		/// The toggle map gives how many scope levels to climb from this band's scope; each step
		/// goes to the first parent and skips one more level when that parent is a collection
		/// member. For a count of 2 the loop climbs twice, then stops when the count reaches 0.
		/// With no map entry, or if the parents run out first, the result is false; otherwise the
		/// state is read by the reached scope's id, the toggle item name and the report name.
		/// </summary>
		private bool IsToggleStateChanged(IDataScopeInternal dataScope, object definition, string toggler)
		{
			IReportRenderingContext context = _owner.RenderingContext;
			if (!context.ReportStore.ToggleMap.TryGetValue(definition, out var value))
			{
				return false;
			}

			while (dataScope != null)
			{
				if (value-- <= 0)
				{
					break;
				}

				dataScope = dataScope.Parents.FirstOrDefault() as IDataScopeInternal;
				if (dataScope is TablixMemberScope member && member.IsCollection)
				{
					dataScope = dataScope.Parents.FirstOrDefault() as IDataScopeInternal;
				}
			}

			if (dataScope != null)
			{
				return context.Interactivity.ToggleStates.IsToggleStateChanged(new ReportItemKey(dataScope.Id, toggler, context.ReportInternalName));
			}

			return false;
		}
	}
}
