/*
 * Base panel for the wizard views: it holds the UI factory and a list of disposable bindings that
 * subclasses register, and disposes them all when the panel is disposed. The static constructor
 * injects the resource types once, before any panel is built.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.Tools;

namespace GrapeCity.ActiveReports.Design.DataBindingWizard.Views
{
	internal class DataWizardPanel : ContainerControl
	{
		static DataWizardPanel()
		{
			EmbeddedResourceManager.InjectTo(
				typeof(DataBindingWizardResources),
				typeof(CommonResources)
			);
		}
		protected List<IDisposable> Bindings = new List<IDisposable>();
		protected readonly DataWizardUiFactory Ui;

		public DataWizardPanel(DataWizardUiFactory ui)
		{
			Ui = ui;
			AccessibleName = GetType().Name + "_Panel";
		}

		protected void ClearBindings()
		{
			// Null entries are skipped, and clearing the list lets it be reused.
			Bindings.ForEach(binding => binding?.Dispose());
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
