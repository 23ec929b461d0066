/*
 * Carries the layer component that a layer-selection change reports to subscribers; LayerPanel
 * passes null when no layer matched.
 */
using System;
using System.ComponentModel;

namespace GrapeCity.ActiveReports.Design
{
    public sealed class LayerSelectionChangedEventArgs : EventArgs
    {

        public IComponent SelectedLayer
        {
            get;
            private set;
        }

        public LayerSelectionChangedEventArgs(IComponent selectedLayer)
        {
            SelectedLayer = selectedLayer;
        }
    }
}
