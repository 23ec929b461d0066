using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Rdl.Tools;
using GrapeCity.ActiveReports.Rendering;
using GrapeCity.ActiveReports.Rendering.Components;
using GrapeCity.ActiveReports.Rendering.Components.Interfaces;
using Block = GrapeCity.ActiveReports.Extensibility.Rendering.Components.IBody;
using Page = GrapeCity.ActiveReports.Extensibility.Rendering.Components.PageBase;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
	using FixedPage = GrapeCity.ActiveReports.Rendering.Components.FixedPage;
	/// <summary>
	/// Report section for a fixed page layout. A layout with several pages is split so that each
	/// page becomes its own renderer page with its own size, margins and visibility.
	/// </summary>
	internal sealed class FixedPageSection2 : Extensibility.Rendering.Components.ReportSectionBase
	{
		private readonly FixedPage _fixedPage;
		private readonly Report _report;
		private BodyComponent _body;
		private readonly IReportRenderingContext _context;
		private readonly IDataScopeInternal _dataScope;
		private readonly Page _page;
		private readonly IList<Page> _pages;
		private readonly string _name;

		public FixedPageSection2(FixedPage fixedPage, Report report, IReportRenderingContext context, IDataScopeInternal dataScope, string name = null)
		{
			_name = name;
			this._fixedPage = fixedPage;
			this._report = report;
			this._context = context;
			this._dataScope = dataScope;

			// Page settings come from the report definition, with no header or footer, because
			// fixed layouts carry their own content.
			this._page = new ReportPage(this, report, null, null);

			// With exactly one page the layout is used as it stands, without cloning, and that
			// view is not flagged as the last layout page. Zero or several pages are split by
			// CreatePageSection, so zero pages yields an empty list.
			var pages = fixedPage.Pages.Count != 1
				? fixedPage.Pages.Select((def, i) => this.CreatePageSection(def, i)).ToList().AsReadOnly()
				: (IList<Page>)new Page[] { new FixedPageView(this._fixedPage, this._fixedPage.Pages[0], this._report, this._context, this._dataScope, false) };
			this._pages = pages;
		}

		/// <summary>
		/// Builds a copy of this section whose data scope is derived from the given context. The
		/// current section name is passed on as the new data element name.
		/// </summary>
		internal FixedPageSection2 CreateWithDataScope(RenderingContext context)
		{
			var scope = DataScopeFactory.mkm(_dataScope, context);
			return new FixedPageSection2(_fixedPage, _report, _context, scope, DataElementName);
		}

		/// <summary>
		/// Clones the layout and strips every page except the one at pageNumber, so each view
		/// renders only its own page.
		/// </summary>
		private Page CreatePageSection(PageReportModel.Page def, int pageNumber)
		{
			var fixedPage = this._fixedPage.Clone();
			// Identity, parent and size are copied back explicitly after the clone, so the copy
			// sits in the same place in the report tree.
			fixedPage.Name = this._fixedPage.Name;
			fixedPage.Parent = this._fixedPage.Parent;
			fixedPage.Width = this._fixedPage.Width;
			fixedPage.Height = this._fixedPage.Height;

			var page = fixedPage.Pages[pageNumber];
			// Clear and Add act on the clone's page list; the indexed page is taken before
			// clearing, so the source layout's count stays intact for the last-page check.
			fixedPage.Pages.Clear();
			fixedPage.Pages.Add(page);
			// Re-parent the page to the clone so lookups from the page reach the single-page
			// layout, not the original.
			page.Parent = fixedPage;

			// Only the final page of the source layout is flagged; the flag is handed on to that
			// page's body component.
			bool lastFplPage = pageNumber == this._fixedPage.Pages.Count - 1;

			return new FixedPageView(fixedPage, page, this._report, this._context, this._dataScope, lastFplPage);
		}

		/// <summary>
		/// Gets the body part of this page section.
		/// </summary>
		/// <value>
		/// The body part.
		/// </value>
		public override Block Body => _body ?? (_body = new BodyComponent(
			new ReportItemCollection(new FixedPage[] { this._fixedPage }),
			this._report.Body.Style, this._report.Body.Height, this._context, this._dataScope, 1, Length.Zero, false));

		/// <summary>
		/// Gets the page of this report section.
		/// </summary>
		/// <value>
		/// The page.
		/// </value>
		[Obsolete]
		public override Page Page => this._page;

		/// <summary>
		/// Pages are built once in the constructor and are read-only when the layout was split.
		/// </summary>
		public override IList<Page> Pages => this._pages;

		/// <summary>
		/// Gets the name of this report section.
		/// </summary>
		public override string Name => "MainSection";

		/// <summary>
		/// Gets the width of this report section.
		/// </summary>
		public override Length Width
		{
			get
			{
				// A page width of zero twips counts as unset, so the report width is used instead.
				// Only the first page is checked.
				return this._fixedPage.Pages[0].Width.ToTwips() != 0 ? this._fixedPage.Pages[0].Width : this._report.Width;
			}
		}

		/// <summary>
		/// Gets the name of the data element. The element is used to generate accessible output for this report section.
		/// </summary>
		/// <value>The element's name.</value>
		public override string DataElementName => this._name;

		/// <summary>
		/// Gets a value that indicates the way the data element should be output when accessible output is generated.
		/// </summary>
		/// <value>
		/// A <see cref="Extensibility.Rendering.Components.DataElementOutput"/> value.
		/// </value>
		public override Extensibility.Rendering.Components.DataElementOutput DataElementOutput =>
			Extensibility.Rendering.Components.DataElementOutput.ContentsOnly;

		/// <summary>
		/// Gets the name of the report section.
		/// </summary>
		public override string DisplayName => Name;

		/// <summary>
		/// Gets the accessibility name of the data element.
		/// </summary>
		/// <value>The name.</value>
		public override string Label => null;

		/// <summary>
		/// Gets a value that indicates whether this report item is hidden.
		/// </summary>
		/// <value><see langword="true"/> if report item is hidden; otherwise, <see langword="false"/>.</value>
		public override bool Hidden => false;
	}
}
