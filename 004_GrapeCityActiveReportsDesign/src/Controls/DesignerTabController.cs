using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace GrapeCity.ActiveReports.Design.Controls
{
    /// <summary>
    /// Represents a class that is used for controlling two or more panels as if they were tabs. Panels are located one above other so only one panel can be visible.
    /// </summary>
    class DesignerTabController
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="DesignerTabController"/> class.
        /// </summary>
        public DesignerTabController()
        {
            Panels = new List<Panel>();
        }

        /// <summary>
        /// Occurs when the value of the <see cref="SelectedIndex"/> property or the <see cref="SelectedDesignerTab"/> property is changed.
        /// </summary>
        public event EventHandler SelectionChanged;

        /// <summary>
        /// Called when the <see cref="SelectedIndex"/> property or the <see cref="SelectedDesignerTab"/> property is changed.
        /// </summary>
        private void FireSelectionChanged()
        {
            // Calling the SelectionChanged event
            this.SelectionChanged?.Invoke(this, EventArgs.Empty);

            // Changing visibility of panels
            if (this.SelectedPanel != null)
            {
                // Visibility changes only after SelectionChanged handlers run, and only when a
                // panel is selected; clearing the selection leaves the last shown panel visible.
                foreach (Panel p in this.Panels)
                {
                    Control control = p;
                    control.Visible = control == SelectedPanel;
                }
            }
        }

        /// <summary>
        /// Gets the list of controlled panels.
        /// </summary>
        /// <value>The list of controlled panels.</value>
        internal List<Panel> Panels { get; private set; }

        /// <summary>
        /// Gets the currently selected panel.
        /// </summary>
        /// <value>The currently selected panel.</value>
        internal Panel SelectedPanel { get; private set; }

        /// <summary>
        /// Gets or sets the index of the currently selected panel.
        /// </summary>
        /// <value>The index of the currently selected panel.</value>
        internal int SelectedIndex
        {
            get
            {
                // Returns -1 when nothing is selected or the selected panel is no longer in
                // Panels.
                if (Panels != null && Panels.Contains(SelectedPanel))
                {
                    return Panels.IndexOf(SelectedPanel);
                }

                return -1;
            }

            set
            {
                // An out-of-range index clears the selection and raises the event every time, even
                // when it was already clear.
                if (value >= 0 && value < Panels.Count)
                {
                    // Reselecting the current panel raises nothing.
                    if (SelectedPanel != Panels[value])
                    {
                        SelectedPanel = Panels[value];
                        FireSelectionChanged();
                    }
                }
                else
                {
                    SelectedPanel = null;
                    FireSelectionChanged();
                }
            }
        }

        /// <summary>
        /// Gets or sets the selected designer tab.
        /// </summary>
        /// <value>The selected designer tab.</value>
        internal DesignerTab SelectedDesignerTab
        {
            get
            {
                // (DesignerTab)(-1) means no selection or an untagged panel.
                return (this.SelectedPanel != null && this.SelectedPanel.Tag != null) ? (DesignerTab)this.SelectedPanel.Tag : (DesignerTab)(-1);
            }

            set
            {
                foreach (Panel p in Panels)
                {
                    // Every panel's Tag must hold a DesignerTab; a null or other-typed Tag makes
                    // this cast throw.
                    if ((DesignerTab)p.Tag == value)
                    {
                        if (SelectedPanel != p)
                        {
                            SelectedPanel = p;
                            FireSelectionChanged();
                        }
                        return;
                    }
                }

                // No panel has this tab, so the selection is cleared and the event raised even if
                // it was already clear.
                SelectedPanel = null;
                FireSelectionChanged();
            }
        }
    }
}
