/*
 * Wraps a document scope for the viewer. Its child scope models and filter models are each built
 * once on first read and then cached. Repeated reads therefore return the same filter model
 * instances, whose value collections stay linked to the document filters.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using GrapeCity.Viewer.Common.Model;
using GrapeCity.ActiveReports.Document;

namespace GrapeCity.ActiveReports.Viewer.Common.Model.Interactivity
{
	[EditorBrowsable(EditorBrowsableState.Never)]
	public class InteractivityScopeModel
	{
		private InteractivityScope domainScope;
		private IReadOnlyList<InteractivityScopeModel>? _children;
		private IReadOnlyList<Viewer.Common.Internal.InteractivityFilterModel>? _filters;

		public InteractivityScopeModel(InteractivityScope scope)
		{
			domainScope = scope;
		}

		public string DisplayName => domainScope.DisplayName;
		public string? BookmarkId => domainScope.BookmarkId;
		public InteractivityScopeType ScopeType => domainScope.ScopeType;

		public IReadOnlyList<InteractivityScopeModel> Children
			=> _children ??= domainScope.Children.Select(c => new InteractivityScopeModel(c)).ToList();

		/// <summary>
		/// The list holds InteractivityFilterModel instances, which keep their document filter in
		/// step with their Values.
		/// </summary>
		public IReadOnlyList<InteractivityFilterModelBase> Filters
			=> _filters ??= domainScope.Filters.Select(f => new Viewer.Common.Internal.InteractivityFilterModel(f)).ToList();
	}
}
