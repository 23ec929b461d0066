/*
 * Hosts a replaceable set of controls. Each Select call asks the factory for the controls that
 * belong to a key and swaps them in, docked to the top, with layout suspended until the swap is
 * done.
 */
using System;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI;
using DockStyle = System.Windows.Forms.DockStyle;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DataSource.SmartPanel.XmlDataProvider
{
	internal partial class ControlsSwitcher<TKey> : DesignerActionPage
	{
		public ControlsSwitcher(IServiceProvider serviceProvider, Func<TKey, Control[]> factory)
			: base(serviceProvider, "")
		{
			base.AutoSize = true;
			_factory = factory;
			AccessibleName = "switcher";
		}

		public void Select(TKey key)
		{
			using (var trx = new SuspendLayoutTransaction(this, true))
			{
				// Clear only removes the previous controls and does not dispose them.
				Controls.Clear();
				foreach (var control in _factory(key))
				{
					control.Dock = DockStyle.Top;
					Controls.Add(control);
				}
			}
		}
	}
}
