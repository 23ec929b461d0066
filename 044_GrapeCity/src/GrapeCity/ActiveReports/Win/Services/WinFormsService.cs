/*
 * Supplies Windows Forms operations to the reporting core: pumping messages, rendering OLE objects
 * on a thread with a message loop, and creating or destroying controls hosted on a hidden
 * per-thread form. RenderOleObject first tries the OLE object's own thread and otherwise runs a
 * temporary STA thread with its own loop. CreateControl and DestroyControl both go through
 * ParkingWindow.
 */
using System;
using System.ComponentModel;
using System.Threading;
using System.Windows.Forms;
using GrapeCity.ActiveReports; 
using GrapeCity.ActiveReports.SectionReportModel;
using GrapeCity.ActiveReports.Win.Interop;

namespace GrapeCity.ActiveReports.Win.Services
{
	/// <summary>
	/// Views.WinForms services implementation.
	/// </summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
	public sealed class WinFormsService : IWinFormsService
	{
		public static readonly IWinFormsService Instance = new WinFormsService();

		/// <summary>
		/// Each thread that touches ParkingWindow gets its own hidden form, created lazily.
		/// </summary>
		[ThreadStatic]
		private static HiddenForm _parkingWindow;

		private WinFormsService()
		{
			_ = Application.MessageLoop;
		}

		public void DoEvents()
		{
			Application.DoEvents();
		}

		public void RenderOleObject(OleObject oleObject, Action renderAction)
		{
			// The original handler is restored in the finally block whichever path runs.
			var oldHandler = oleObject.OleHandler;
			try
			{
				Exception error = null;
				// For an unstarted or background OLE thread, the action is sent to the object's
				// context and runs only if that thread has a message loop; the wait lasts at most
				// 5 seconds. An exception from the action is rethrown, and a failure of Send
				// itself counts as having no loop.
				if (oleObject.OleThread.ThreadState == System.Threading.ThreadState.Unstarted || oleObject.OleThread.ThreadState == System.Threading.ThreadState.Background)
				{
					var hasMessageLoop = false;
					try
					{
						var doneEvent = new ManualResetEvent(false);
						oleObject.OleContext.Send(a =>
						{
							try
							{
								hasMessageLoop = Application.MessageLoop;
								if (hasMessageLoop)
									renderAction();
							}
							catch (Exception ex)
							{
								error = ex;
							}
							finally
							{
								doneEvent.Set();
							}
						}, null);
						doneEvent.WaitOne(5000, false);
					}
					catch (Exception)
					{
						hasMessageLoop = false;
					}
					if (error != null)
						throw error;
					if (hasMessageLoop)
						return;
				}

				// Fallback: a new STA thread runs a hidden form's message loop. Queued calls
				// create a fresh OLE handler, reapply the captured data value, run the action and
				// exit the loop; without a handler, nothing is rendered.
				var dataValue = oleObject.DataValue;
				var renderThread = new Thread(() =>
				{
					try
					{
						// Because the field is thread-static, this is a new form owned by the
						// render thread.
						Form result = ParkingWindow;
						IAsyncResult asynckResult = null;
						IAsyncResult asynckResult2 = null;
						IAsyncResult asynckResult3 = null;
						asynckResult = result.BeginInvoke((MethodInvoker)delegate
						{
							oleObject.OleHandler = InteropAssembly.Instance.GreateOleHandler();
							if (oleObject.OleHandler == null)
								return;
							oleObject.DataValue = dataValue;
							asynckResult2 = result.BeginInvoke((MethodInvoker)(() =>
							{
								renderAction();
								asynckResult3 = result.BeginInvoke((MethodInvoker)Application.ExitThread);
							}));
						});
						Application.Run(result);
						result.EndInvoke(asynckResult);
						if (asynckResult2 != null) result.EndInvoke(asynckResult2);
						if (asynckResult3 != null) result.EndInvoke(asynckResult3);
						if (oleObject.OleHandler is IDisposable oleHandlerDisposable)
							oleHandlerDisposable.Dispose();
						oleObject.OleHandler = oldHandler;
					}
					catch (Exception ex)
					{
						error = ex;
					}
				});
				renderThread.SetApartmentState(ApartmentState.STA);
				renderThread.Start();
				// The caller waits up to 5 seconds and then ends the thread; a
				// ThreadAbortException from that is not rethrown.
				renderThread.Join(5000);
				renderThread.Abort();
				if (error != null && !(error is System.Threading.ThreadAbortException)) throw error;
			}
			finally
			{
				oleObject.OleHandler = oldHandler;
			}
		}

		public object CreateControl(Type type, System.Drawing.SizeF size)
		{
			// Requires a public parameterless constructor. Only Control instances are parented to
			// the hidden form and sized; other objects are returned as created.
			var result = Activator.CreateInstance(type);
			var winControl = result as Control;
			if (winControl != null)
			{
				SetParentDelegate setParent = delegate (Control parent, Control child)
				{
					// ReSharper disable once PossibleNullReferenceException
					((Control)child).Parent = (Control)parent;
				};
				ParkingWindow.Invoke(setParent, ParkingWindow, result);
				ParkingWindow.Invoke((MethodInvoker)(() =>
				{
					winControl.Visible = true;
					winControl.Location = new System.Drawing.Point(0, 0);
					// Size is scaled by 96 per unit and truncated, e.g. 2.5 × 1 becomes 240 × 96
					// pixels.
					winControl.Size = new System.Drawing.Size((int)(size.Width * 96), (int)(size.Height * 96));
				}));
			}
			return result;
		}

		public void DestroyControl(object control)
		{
			// Controls are detached and disposed, other disposables are disposed with exceptions
			// ignored, and anything else is left alone.
			if (control is Control control1)
			{
				ParkingWindow.Controls.Remove(control1);
				control1.Dispose();
				return;
			}
			if (control is IDisposable disposable)
				try
				{
					disposable.Dispose();
				}
#pragma warning disable CA1031 // Do not catch general exception types
				catch (Exception)
#pragma warning restore CA1031 // Do not catch general exception types
				{
					// ignore exceptions while destroying control.
				}
		}

		private Form ParkingWindow
		{
			get
			{
				if (_parkingWindow == null)
					_parkingWindow = HiddenForm.Create();
				return _parkingWindow;
			}
		}

		private delegate void SetParentDelegate(Control parent, Control child);

		private class HiddenForm : Form
		{
			private HiddenForm() { }

			internal static HiddenForm Create()
			{
				// Borderless, zero-sized and fully transparent, yet Visible, so a window handle
				// exists for Invoke and BeginInvoke.
				var result = new HiddenForm
				{
					FormBorderStyle = FormBorderStyle.None,
					Size = new System.Drawing.Size(0, 0),
					Opacity = 0.0,
					ShowInTaskbar = false,
					Visible = true
				};
				return result;
			}

			protected override CreateParams CreateParams
			{
				get
				{
					var createParams = base.CreateParams;
					createParams.ExStyle |= 0x00000080;
					return createParams;
				}
			}
		}
	}
}
