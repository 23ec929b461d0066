/*
 * Represents one section of a layout page, tied to its page, its report, a section type and an
 * optional report section. Its child areas are supplied later through SetChildren.
 */
namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
	using System;
	using System.Collections.Generic;
	using System.Linq;
	using GrapeCity.ActiveReports.Extensibility.Layout;
	using GrapeCity.ActiveReports.Extensibility.Layout.Areas;
	using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
	using GrapeCity.ActiveReports.Layout;

	internal sealed class LayoutSectionArea : LayoutAreaBase, ISectionArea, ILayoutSection, ILayoutArea
	{
		private readonly ILayoutPage _parent;
		private IReadOnlyList<ILayoutArea> _children;
		private readonly ReportSectionBase _layoutPageSection;
		private IReport _report;
		private LayoutPageSectionType _sectionType;

		internal LayoutSectionArea(ILayoutPage page, Rect<int> bounds, IReport report, LayoutPageSectionType sectionType, ReportSectionBase layoutPageSection)
			: base(bounds, null)
		{
			// The page and report are required. Either being null throws before the object is
			// used.
			_parent = page ?? throw new ArgumentNullException(nameof(page));
			Report = report ?? throw new ArgumentNullException(nameof(report));
			SectionType = sectionType;
			_layoutPageSection = layoutPageSection;
		}

		public ReportSectionBase ReportSection => _layoutPageSection;

		public IReport Report
		{
			get => _report;
			private set => _report = value;
		}

		public LayoutPageSectionType SectionType
		{
			get => _sectionType;
			private set => _sectionType = value;
		}
		public override ILayoutPage Page => _parent;

		/// <summary>
		/// Reads as an empty list until SetChildren runs.
		/// </summary>
		public override IReadOnlyList<ILayoutArea> Children => _children ?? Array.Empty<ILayoutArea>();

		internal void SetChildren<T>(IEnumerable<T> children) where T : ILayoutArea
		{
			// The constraint on T guarantees the cast succeeds for every element.
			_children = children.Cast<ILayoutArea>().ToItemCollection();
		}
	}
}
