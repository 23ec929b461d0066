/*
 * Carries the layer component reported as selected by a layer list; null when none matched.
 */
using System;
using System.ComponentModel;

namespace GrapeCity.ActiveReports.Design
{

	public sealed class LayerSelectionChangedEventArgs : EventArgs
	{
		public IComponent SelectedLayer { get; private set; }

		public LayerSelectionChangedEventArgs(IComponent selectedLayer)
		{
			SelectedLayer = selectedLayer;
		}
	}
}
