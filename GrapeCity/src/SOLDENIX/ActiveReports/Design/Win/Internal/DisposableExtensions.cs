/*
 * Provides a fluent helper that registers a disposable with a DisposableList and returns the same
 * instance.
 */
namespace GrapeCity.ActiveReports.Design.Win.Internal
{
  using System;

	internal static class DisposableExtensions
	{
		public static T DisposeWith<T>(this T input, DisposableList container) where T : IDisposable
		{
			container.Add(input);

			return input;
		}
	}
}
