using GrapeCity.Viewer.Common.Model;
using System;
using System.Collections.Generic;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	// Just as ViewModel.
	/// <summary>
	/// Basic class of the ViewModels.
	/// </summary>
	internal class DisposableModel : ActiveModel, IDisposable
	{
		/// <summary>
		/// Disposes please dispose in inherited.
		/// </summary>
		public void Dispose()
		{
			// Each subscription is disposed exactly once, and the list is then emptied, so a
			// second Dispose does nothing.
			foreach (var disposable in Disposables)
			{
				disposable.Dispose();
			}
			Disposables.Clear();
		}

		/// <summary>
		/// disposables.
		/// </summary>
		protected List<IDisposable> Disposables = new List<IDisposable>();
	}
}
