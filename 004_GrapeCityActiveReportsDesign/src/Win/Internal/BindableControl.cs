/*
 * Gathers disposable binding handles and disposes them together, either on demand through
 * ClearBindings or when the control is disposed. A static constructor calls
 * EmbeddedResourceManager.InjectTo with two resource types once, before the first instance is
 * created.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.DataBindingWizard;
using GrapeCity.ActiveReports.Tools;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	internal class BindableControl : ContainerControl
	{
		static BindableControl()
		{
			EmbeddedResourceManager.InjectTo(typeof(DataBindingWizardResources), typeof(Resources.CommonResources));
		}

		protected readonly DesignControlFactory Ui;
		protected List<IDisposable> Bindings = new List<IDisposable>();

		public BindableControl(DesignControlFactory ui)
		{
			Ui = ui;
			AccessibleName = GetType().Name + "_Panel";
		}

		protected void ClearBindings()
		{
			// Null entries are skipped. The list is then emptied, so a later ClearBindings or
			// Dispose call does not dispose the same handles again.
			Bindings.ForEach((binding) => binding?.Dispose());
			Bindings.Clear();
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				ClearBindings();
			}

			base.Dispose(disposing);
		}

		protected void AddBindings(params IDisposable[] bindings)
		{
			Bindings.AddRange(bindings);
		}
	}
}
