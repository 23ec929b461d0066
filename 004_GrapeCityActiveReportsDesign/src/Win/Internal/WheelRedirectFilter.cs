using System.Windows.Forms;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	internal partial class WheelRedirectFilter : IMessageFilter
	{
		/// <summary>
		/// Installs one shared filter for the whole application, which redirects mouse-wheel
		/// messages to the tracked control under the pointer when that control is not focused.
		/// </summary>
		public static bool Active
		{
			get
			{
				return _active;
			}
			set
			{
				// Only a real change adds or removes the filter, so it is never registered twice;
				// the instance is kept for reuse.
				if (_active != value)
				{
					_active = value;
					if (_active)
					{
						if (instance == null)
						{
							instance = new WheelRedirectFilter();
						}
						Application.AddMessageFilter(instance);
					}
					else
					{
						if (instance != null)
						{
							Application.RemoveMessageFilter(instance);
						}
					}
				}
			}
		}

		/// <summary>
		/// Unhooks the control's handlers and forgets it if it is being tracked.
		/// </summary>
		public static void Detach(Control ctl)
		{
			if (instance == null)
			{
				return;
			}
			ctl.MouseEnter -= new System.EventHandler(instance.ControlMouseEnter);
			ctl.MouseLeave -= new System.EventHandler(instance.ControlMouseLeaveOrDisposed);
			ctl.Disposed -= new System.EventHandler(instance.ControlMouseLeaveOrDisposed);
			if (instance.currentControl == ctl)
			{
				instance.currentControl = null;
			}
		}

		private WheelRedirectFilter()
		{
		}

		private void ControlMouseEnter(object sender, System.EventArgs e)
		{
			Control ctl = (Control)sender;
			// A focused control already gets the wheel, so none is redirected.
			if (!ctl.Focused)
			{
				currentControl = ctl;
			}
			else
			{
				currentControl = null;
			}
		}

		private void ControlMouseLeaveOrDisposed(object sender, System.EventArgs e)
		{
			if (currentControl == sender)
			{
				currentControl = null;
			}
		}

		public bool PreFilterMessage(ref Message m)
		{
			if (currentControl != null)
			{
				if (m.Msg == 522) // WM_MOUSEWHEEL
				{
					SendMessage(
						currentControl.Handle,
						m.Msg,
						m.WParam,
						m.LParam);
					// Returning true swallows the original message, so only the forwarded copy is
					// handled.
					return true;
				}
			}
			return false;
		}
	}
}
