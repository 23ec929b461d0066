using System;
using System.Drawing;
using System.Windows.Forms;
using GrapeCity.ActiveReports.SectionReportModel;

namespace GrapeCity.ActiveReports.Win.Services
{
	/// <summary>
	/// This class is only for internal use.
	/// </summary>
	/// <exclude/>
	[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
	public sealed class WinFormsService : IWinFormsService
	{
		/// <summary>
		/// Touching MessageLoop initialises Windows Forms state when the singleton is first
		/// created.
		/// </summary>
		private WinFormsService()
		{
			//Assure that Application.MessageLoop was called.
			var _ = Application.MessageLoop;
		}

		/// <summary>
		/// This field is only for internal use.
		/// </summary>
		/// <exclude/>
		[ThreadStatic]
		private static ParkingForm _parkingWindow;

		/// <summary>
		/// This method is only for internal use.
		/// </summary>
		/// <exclude/>
		public void DoEvents()
		{
			Application.DoEvents();
		}

		/// <summary>
		/// This method is only for internal use.
		/// </summary>
		/// <exclude/>
		public void RenderOleObject(OleObject oleObject, Action renderAction)
		{
			var oldHandler = oleObject.OleHandler;
			try
			{
				//run render from dispatcher thread
				Exception error = null;
				// Rendering is first tried on the object's own thread, and only if that thread is
				// alive.
				if ((oleObject.OleThread.ThreadState == System.Threading.ThreadState.Running) ||
					(oleObject.OleThread.ThreadState == System.Threading.ThreadState.Background))
				{
					bool hasMessageLoop = false;
					try
					{
						var doneEvent = new System.Threading.ManualResetEvent(false);
						oleObject.OleContext.Send(x =>
						{
							try
							{
								hasMessageLoop = Application.MessageLoop;
								if (hasMessageLoop)
								{
									renderAction();
								}
							}
							catch(Exception ex)
							{
								error = ex;
							}
							finally
							{
								doneEvent.Set();
							}
						}, null);

						// The wait is capped at 5 seconds; if it times out, rendering falls
						// through to a new thread.
						doneEvent.WaitOne(5000, false);
					}
					catch (Exception)
					{
						hasMessageLoop = false;
					}
					//If an error occurred, rethrow it
					if (error != null)
					{
						throw error;
					}
					//If everything was rendered and there is a message loop, quit
					else if (hasMessageLoop)
					{
						return;
					}
					//Otherwise, proceed.
				}

				//run render from new thread only
				var dataValue = oleObject.DataValue;

				// The fallback creates a parking window and a new OLE handler, renders, and then
				// exits the loop, all in order on a private message loop.
				var thread = new System.Threading.Thread(() =>
				{
					try
					{
						var result = ParkingWindow;
						IAsyncResult asyncResult2 = null;
						IAsyncResult asyncResult3 = null;
						var ar1 = result.BeginInvoke(new MethodInvoker(delegate
						{
							oleObject.OleHandler = InteropAssembly.Instance.GreateOleHandler();
							if (oleObject.OleHandler == null)
							{
								return;
							}

							oleObject.DataValue = dataValue;
							asyncResult2 = result.BeginInvoke(new MethodInvoker(delegate
							{
								renderAction();
								asyncResult3 = result.BeginInvoke(new MethodInvoker(delegate
								{
									Application.ExitThread();
								}));
							}));
						}));
						// Application.Run keeps pumping until the last queued call runs
						// ExitThread.
						Application.Run(result);
						result.EndInvoke(ar1);
						if (asyncResult2 != null)
						{
							result.EndInvoke(asyncResult2);
						}
						if (asyncResult3 != null)
						{
							result.EndInvoke(asyncResult3);
						}
						if (oleObject.OleHandler is IDisposable d)
						{
							d.Dispose();
						}
						oleObject.OleHandler = oldHandler;
					}
					catch (Exception ex)
					{
						error = ex;
					}
				});

				thread.SetApartmentState(System.Threading.ApartmentState.STA);
				thread.Start();
				// The thread gets 5 seconds and is then aborted, and an abort error is not treated
				// as a failure.
				thread.Join(5000);
				thread.Abort();

				if (error != null && !(error is System.Threading.ThreadAbortException))
				{
					throw error;
				}
			}
			finally
			{
				// The original handler is restored whichever path ran.
				oleObject.OleHandler = oldHandler;
			}
		}

		/// <summary>
		/// This class is only for internal use.
		/// </summary>
		/// <exclude/>
		private class ParkingForm : Form
		{
			private ParkingForm() { }

			protected override CreateParams CreateParams
			{
				get
				{
					var result = base.CreateParams;
					// WS_EX_TOOLWINDOW keeps the window out of the Alt+Tab list.
					result.ExStyle |= 0x80; //WS_EX_TOOLWINDOW
					return result;
				}
			}

			internal static ParkingForm Create()
			{
				// The form is shown but has zero size and full transparency, so it gets a window
				// handle while staying invisible.
				return new ParkingForm {
					FormBorderStyle = FormBorderStyle.None,
					Size = new Size(0, 0),
					Opacity = 0,
					ShowInTaskbar = false,
					Visible = true
				};
			}
		}

		/// <summary>
		/// This delegate is only for internal use.
		/// </summary>
		/// <exclude/>
		private delegate void ControlParentSetter(Control parent, Control child);

		/// <summary>
		/// This method is only for internal use.
		/// </summary>
		/// <exclude/>
		public object CreateControl(Type type, SizeF size)
		{
			var control = Activator.CreateInstance(type);
			var winControl = control as Control;
			if (winControl != null)
			{
				//In Vista\2K8 OS assign virtual parent to simulate container parent
				ParkingWindow.Invoke(new ControlParentSetter((Control parent, Control child) => { child.Parent = parent; }), ParkingWindow, control);
				ParkingWindow.Invoke(new MethodInvoker(() =>
				{
					winControl.Visible = true;
					winControl.Location = new Point(0, 0);
					//set size to simulate the user drawn size
					winControl.Size = new Size((int)(size.Width*96), (int)(size.Height*96));
				}));
			}
			return control;
		}

		/// <summary>
		/// This method is only for internal use.
		/// </summary>
		/// <exclude/>
		public void DestroyControl(object control)
		{
			var winControl = control as Control;
			if (winControl != null)
			{
				// A control is detached from the parking window before it is disposed.
				ParkingWindow.Controls.Remove(winControl);
				winControl.Dispose();
			}
			else
			{
				var disposable = control as IDisposable;
				if (disposable != null)
				{
					try
					{
						disposable.Dispose();
					}
					catch
					{
					}
				}
			}
		}

		/// <summary>
		/// This property is only for internal use.
		/// </summary>
		/// <exclude/>
		private Form ParkingWindow
		{
			get
			{
				if (_parkingWindow == null)
					_parkingWindow = ParkingForm.Create();
				return _parkingWindow;
			}
		}

		/// <summary>
		/// This field is only for internal use.
		/// </summary>
		/// <exclude/>
		public static readonly IWinFormsService Instance = new WinFormsService();
	}
}
