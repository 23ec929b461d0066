using System;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers
{
	/// <summary>
	/// Provides extension methods to <see cref="ILocalizationResources"/>
	/// </summary>
	internal static class LocalizationResourcesExtensions
	{
		/// <summary>
		/// Executes <paramref name="action"/> with locking <paramref name="resources"/>.
		/// </summary>
		/// <param name="resources"><see cref="ILocalizationResources"/> to lock.</param>
		/// <param name="action">Action to execute.</param>
		public static void RunActionWithLockResource(this ILocalizationResources resources, Action action)
		{
			//save state
			bool state = resources.LockResources;

			// The previous value is restored rather than set to false, so nested calls keep an
			// outer lock in place.
			try
			{
				resources.LockResources = true;

				action();
			}
			finally
			{
				// Runs even if the action throws, so resources never stay locked after a failure.
				resources.LockResources = state;
			}
		}
	}
}
