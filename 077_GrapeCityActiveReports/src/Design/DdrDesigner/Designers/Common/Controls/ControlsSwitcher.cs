/*
 * Shows a set of controls chosen by key on a designer action page. Select clears the page, asks
 * the factory for the controls that belong to that key, and stacks them top-docked. Layout is
 * suspended during the swap.
 */
using System;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Common.Controls
{
	internal class ControlsSwitcher<TKey> : DesignerActionPage
	{
		private readonly Func<TKey, Control[]> _factory;

		public ControlsSwitcher(IServiceProvider serviceProvider, Func<TKey, Control[]> controlsFactory)
			: base(serviceProvider, string.Empty)
		{
			AutoSize = true;
			_factory = controlsFactory;
			AccessibleName = "switcher";
		}

		public void Select(TKey key)
		{
			using (new SuspendLayoutTransaction(this, true))
			{
				// The factory runs on every Select, so it decides whether the controls it returns
				// are new or reused.
				Controls.Clear();
				foreach (var c in _factory(key))
				{
					c.Dock = DockStyle.Top;
					Controls.Add(c);
				}
			}
		}
	}
}
