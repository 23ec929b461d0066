/*
 * Keeps one panel from the Panels list selected and shown while the others are hidden, and raises
 * SelectionChanged whenever the selection moves to a different panel or is cleared. The selection
 * can be set by index or by a DesignerTab value matched against each panel's Tag. Both setters
 * store SelectedPanel and call FireSelectionChanged, which notifies subscribers and then updates
 * Visible on every panel.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

#nullable enable
namespace GrapeCity.ActiveReports.Design.Controls
{
	/// <summary>
	/// Controls a set of panels in such a way that only one will be shown at any one time
	/// </summary>
	internal class DesignerTabController
	{
		private EventHandler? _selectionChanged;

		public DesignerTabController()
		{
			Panels = new List<Panel>();
		}

		public event EventHandler SelectionChanged
		{
			add
			{
				EventHandler? handler;
				// Lock-free subscribe: it builds the combined delegate from a snapshot and swaps
				// it in only if the field still holds that snapshot; otherwise another thread
				// changed it, and the loop retries.
				do
				{
					handler = _selectionChanged;
					var newHandler = (EventHandler?)Delegate.Combine(handler, value);
					if (System.Threading.Interlocked.CompareExchange(ref _selectionChanged, newHandler, handler) == handler)
					{
						break;
					}
				} while (true);
			}
			remove
			{
				EventHandler? handler;
				do
				{
					handler = _selectionChanged;
					var newHandler = (EventHandler?)Delegate.Remove(handler, value);
					if (System.Threading.Interlocked.CompareExchange(ref _selectionChanged, newHandler, handler) == handler)
					{
						break;
					}
				} while (true);
			}
		}

		/// <summary>
		/// Fires the selection changed event
		/// </summary>
		/// <remarks>Also manages visibility of panels</remarks>
		private void FireSelectionChanged()
		{
			// Handlers run before visibility is updated, so the old panel is still visible during
			// the event. With no selection, each panel keeps its current visibility.
			_selectionChanged?.Invoke(this, EventArgs.Empty);

			if (SelectedPanel != null)
			{
				foreach (var panel in Panels)
				{
					panel.Visible = (panel == SelectedPanel);
				}
			}
		}

		internal List<Panel> Panels { get; private set; }

		internal Panel? SelectedPanel { get; private set; }

		internal int SelectedIndex
		{
			get
			{
				if ((Panels != null) && Panels.Contains(SelectedPanel!))
				{
					return Panels.IndexOf(SelectedPanel!);
				}
				else
				{
					return -1;
				}
			}
			set
			{
				// Reselecting the same panel raises no event, but an out-of-range value such as -1
				// clears the selection and raises the event every time.
				if ((value >= 0) && (value < Panels.Count))
				{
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

		internal DesignerTab SelectedDesignerTab
		{
			get
			{
				if (SelectedPanel != null)
				{
					if (SelectedPanel.Tag != null)
					{
						return (DesignerTab)SelectedPanel.Tag;
					}
				}
				// Cast -1 is the result when no panel is selected or the selected panel has no
				// Tag.
				return (DesignerTab)(-1);
			}
			set
			{
				foreach (var panel in Panels)
				{
					if ((DesignerTab)panel.Tag == value)
					{
						if (SelectedPanel != panel)
						{
							SelectedPanel = panel;
							FireSelectionChanged();
						}
						return;
					}
				}
				SelectedPanel = null;
				FireSelectionChanged();
			}
		}
	}
}
