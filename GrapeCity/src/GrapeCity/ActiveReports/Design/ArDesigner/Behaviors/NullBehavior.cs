/*
 * Lazily creates a single shared behavior that adds nothing to the BehaviorBase defaults.
 */
using GrapeCity.ActiveReports.Design.ArDesigner.SurfaceItems;
using GrapeCity.ActiveReports.Design.Win.Internal;

namespace GrapeCity.ActiveReports.Design.ArDesigner.Behaviors
{
	/// <summary>
	/// Provides non-actual behavior
	/// </summary>
	internal sealed class NullBehavior : BehaviorBase
	{
		private static IBehavior __instance;
		private NullBehavior(BehaviorsGroup behaviorsGroup)
			: base(behaviorsGroup)
		{
		}

		public static IBehavior Instance
		{
			get
			{
				if(__instance == null)
				{
					// Built on its own group created with null, so it is not attached to any real
					// surface's group.
					__instance = new NullBehavior(new BehaviorsGroup(null));
				}
				return __instance;
			}
		}
	}
}
