/*
 * Abstract root of an interactivity tree, giving top-level scopes, filter lookup by string id, and
 * a reset.
 */
using System.Collections.Generic;

namespace GrapeCity.ActiveReports.Internal
{
	internal abstract class InteractivityRootBase
	{
		public abstract IReadOnlyList<InteractivityScopeBase> Children { get; }
		public abstract InteractivityFilterBase FindFilterById(string id);
		public abstract void Reset();
	}
}
