/*
 * Shows a replaceable set of controls chosen by key. Each Select call asks the factory for a fresh
 * array of controls for that key, drops the current children and docks the new ones to the top.
 * AutoSize lets the page grow or shrink to fit whichever set is shown.
 */
using System;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI;
using GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Common.Controls
{
    internal class ControlsSwitcher<TKey> : DesignerActionPage
    {
        private readonly Func<TKey, Control[]> _factory;

        public ControlsSwitcher(IServiceProvider serviceProvider, Func<TKey, Control[]> factory) 
            : base(serviceProvider, "")
        {
            AutoSize = true;
            _factory = factory;
            AccessibleName = "switcher";
        }

        public void Select(TKey key)
        {
            using var transaction = new SuspendLayoutTransaction(this, true);
            {
                // Clear detaches the previous children without disposing them.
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
