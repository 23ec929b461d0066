/*
 * Container control that holds disposable binding handles registered by subclasses and disposes
 * them together, on demand or when the control is disposed.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	internal partial class BindingPanelBase : ContainerControl
	{
		public BindingPanelBase(BindingContext ui)
		{
			this.Bindings = new List<IDisposable>();
			this.Ui = ui;
			this.AccessibleName = $"{this.GetType().Name}_Panel";
		}

		protected void ClearBindings()
		{
			// Null entries are skipped; clearing afterwards keeps a second call from disposing the
			// same handles again.
			this.Bindings.ForEach(disposable => disposable?.Dispose());
			this.Bindings.Clear();
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				this.ClearBindings();
			}
			base.Dispose(disposing);
		}

		protected void AddBindings(params IDisposable[] bindings)
		{
			this.Bindings.AddRange(bindings);
		}
	}
}
