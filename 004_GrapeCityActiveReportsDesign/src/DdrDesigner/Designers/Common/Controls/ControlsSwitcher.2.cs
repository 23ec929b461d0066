/*
 * Shows one group of editors at a time. The caller supplies a factory that maps a key to an array
 * of controls, and each Select call replaces the panel's content with that group's controls docked
 * to the top.
 */
using System;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Common.Controls
{
    /// <summary>
    /// ControlSwitcher hodls and displays the editors divided by groups.
    /// </summary>
    internal partial class ControlsSwitcher<TKey> : DesignerActionPage
    {
        public ControlsSwitcher(global::System.IServiceProvider serviceProvider, Func<TKey, Control[]> factory) : base(serviceProvider, "") {
            this.AutoSize = true;
            this._factory = factory;
            this.AccessibleName = "switcher";
        }

        public void Select(TKey group)
        {
            using (new SuspendLayoutTransaction(this, true))
            {
                // The old group is dropped before the factory runs, so only the group named in the
                // last Select call stays on the panel.
                this.Controls.Clear();

                foreach (Control control in this._factory(group)) {
                  control.Dock = DockStyle.Top;
                  this.Controls.Add(control);
                }
            }
        }
    }
}
