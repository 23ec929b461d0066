/*
 * Lets a view model collect subscriptions that end together. Dispose disposes each one in list
 * order and then empties the list, so a repeat call does nothing.
 */
using GrapeCity.Viewer.Common.Model;
using System;
using System.Collections.Generic;

namespace GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels
{
	internal class DisposableActiveModel : ActiveModel, IDisposable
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
