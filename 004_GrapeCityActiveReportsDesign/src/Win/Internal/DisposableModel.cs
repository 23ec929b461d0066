/*
 * Base model that disposes every registered subscription on Dispose, then clears the list so a
 * second call does nothing.
 */
using System;
using System.Collections.Generic;
using GrapeCity.Viewer.Common.Model;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	internal class DisposableModel : ActiveModel, IDisposable
	{
		protected List<IDisposable> Disposables = new List<IDisposable>();
		public void Dispose()
		{
			foreach (IDisposable disposable in Disposables)
			{
				disposable.Dispose();
			}
			Disposables.Clear();
		}
	}
}
