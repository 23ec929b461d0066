/*
 * Builds the collection editor page for interactive filters by passing the service provider and
 * filters collection designer straight to CollectionEditorPage.
 */
using System;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Common.SmartPanel;
using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers
{
	internal static class InteractiveFiltersPage
	{
		public static CollectionEditorPage<InteractiveFilter, InteractiveFilterDesigner> Create(
			IServiceProvider serviceProvider, InteractiveFiltersCollectionDesigner filters)
		{
			return new CollectionEditorPage<InteractiveFilter, InteractiveFilterDesigner>(serviceProvider, filters);
		}
	}
}
