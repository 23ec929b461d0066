/*
 * Runs an action with LockResources set to true, and in a finally block restores its earlier value
 * even when the action throws.
 */
using System;
using GrapeCity.ActiveReports.Design.DdrDesigner;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers
{
	internal static class LocalizationResourcesExtensions
	{
		public static void RunActionWithLockResource(this ILocalizationResources localizationResources, Action action)
		{
			var lockResources = localizationResources.LockResources;
			try
			{
				localizationResources.LockResources = true;
				action();
			}
			finally
			{
				localizationResources.LockResources = lockResources;
			}
		}
	}
}
