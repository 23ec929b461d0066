/*
 * Base for designer panels. The static constructor registers resource types with the embedded
 * resource manager. Subclasses hand their subscriptions to AddBindings, and all of them are
 * disposed when the control is disposed.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.DataBindingWizard;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.Tools;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	internal class PanelBase : ContainerControl
	{
		static PanelBase()
		{
			// force the embedded resource manager to add the given resource types
			EmbeddedResourceManager.InjectTo(
				typeof(DataBindingWizardResources),
				typeof(CommonResources));
		}

		protected readonly ControlFactory Ui;
		protected List<IDisposable> Bindings = new List<IDisposable>();

		public PanelBase(ControlFactory ui)
		{
			Ui = ui;
			AccessibleName = GetType().Name + "_Panel";
		}

		protected void ClearBindings()
		{
			// Null entries are skipped, and clearing the list afterward means a second call
			// disposes nothing again.
			Bindings.ForEach(b => b?.Dispose());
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

		protected void AddBindings(params IDisposable[] disposable)
		{
			Bindings.AddRange(disposable);
		}
	}
}
