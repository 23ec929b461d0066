/*
 * Abstract scope node with a display name, its nested child scopes and the filters attached
 * directly to it.
 */
using System.Collections.Generic;

namespace GrapeCity.ActiveReports.Internal
{
	internal abstract class InteractivityScopeBase
	{
		public abstract string DisplayName { get; }
		public abstract IReadOnlyList<InteractivityScopeBase> Children { get; }
		public abstract IReadOnlyList<InteractivityFilterBase> Filters { get; }
	}
}
