/*
 * Makes disposables from actions. Empty holds no action, so disposing it does nothing.
 */
using System;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
  internal static class Disposables2
	{ 
		public static IDisposable Create(Action value)
		{
			return new ActionDisposable<bool>(_ => value(), true);
		}

		public static IDisposable Empty = new ActionDisposable<bool>();
	}
}
