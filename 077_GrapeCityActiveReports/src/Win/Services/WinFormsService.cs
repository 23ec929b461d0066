using System;
using System.Drawing;
using System.IO;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows.Forms;
using GrapeCity.ActiveReports.SectionReportModel;

namespace GrapeCity.ActiveReports.Win.Services
{
	[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
	public sealed class WinFormsService : IWinFormsService
	{
		#region Parking window

		class HiddenForm : Form
		{
			// hides the NoActivate window from the Alt+Tab menu
			// see https://stackoverflow.com/questions/851248/make-a-window-not-appear-in-the-alttab-program-list
			protected override CreateParams CreateParams
			{
				get
				{
					var createParams = base.CreateParams;
					// 0x80 is the extended tool-window style.
					createParams.ExStyle |= 0x80;

					return createParams;
				}
			}

			HiddenForm()
			{
			}

			/// <summary>
			/// Create window for parking controls.
			/// </summary>
			internal static HiddenForm Create()
			{
				return new HiddenForm
				{
					FormBorderStyle = FormBorderStyle.None,
					Size = new Size(0, 0),
					Opacity = 0.0,
					ShowInTaskbar = false,
					Visible = true
				};
			}
		}
		#endregion

		/// <summary>
		/// There is one parking window per thread, since a window belongs to the thread that
		/// created it.
		/// </summary>
		[ThreadStatic]
		private static HiddenForm _parkingWindow;

		private WinFormsService()
		{
			// ensure that message loop is exists.
			_ = Application.MessageLoop;
		}

		public void DoEvents()
		{
			Application.DoEvents();
		}

		public void RenderOleObject(OleObject oleObject, Action renderAction)
		{
			var oldHandler = oleObject.OleHandler;
			try
			{
				Exception error = null;

				// if document renders in main thread then post to main thread to avoid dead lock
				if (oleObject.OleThread.ThreadState == ThreadState.Running || oleObject.OleThread.ThreadState == ThreadState.Background)
				{
					bool hasMessageLoop = false;

					try
					{
						// used a flag to detect if the SyncGeneration posted to a message loop
						ManualResetEvent doneEvent = new ManualResetEvent(false);

						oleObject.OleContext.Send(state =>
						{
							try
							{
								hasMessageLoop = Application.MessageLoop;
								if (hasMessageLoop)
									renderAction();
							}
							catch (Exception e)
							{
								error = e;
							}
							finally
							{
								doneEvent.Set();
							}
						}, null);

						// timeout 5 sec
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

				// there is not message loop
				// create new message loop
				var dataValue = oleObject.DataValue;

				// The dedicated thread runs its own message loop on its own parking window.
				// Handler creation, data restore, rendering and exit are queued in that order.
				var thread = new Thread(() =>
				{
					try
					{
						var result = ParkingWindow;
						IAsyncResult asynckResult2 = null;
						IAsyncResult asynckResult3 = null;

						// execute render function in message loop
						var asynckResult1 = result.BeginInvoke((MethodInvoker)delegate ()
						{
							// Set up COM
							oleObject.OleHandler = InteropAssembly.Instance.GreateOleHandler();

							// OLE handler creation is failed
							if (oleObject.OleHandler == null)
								return;

							// recovery data after handler creation
							oleObject.DataValue = dataValue;

							// wait until rendering is done
							asynckResult2 = result.BeginInvoke((MethodInvoker)delegate ()
							{
								renderAction();

								// order to stop message loop after done rendering
								asynckResult3 = result.BeginInvoke((MethodInvoker)delegate ()
								{
									Application.ExitThread();
								});
							});
						});

						// start message loop
						Application.Run(result);

						result.EndInvoke(asynckResult1);
						if (asynckResult2 != null)
							result.EndInvoke(asynckResult2);
						if (asynckResult3 != null)
							result.EndInvoke(asynckResult3);

						if (oleObject.OleHandler is IDisposable handler)
							handler.Dispose();

						oleObject.OleHandler = oldHandler;
					}
					catch (Exception e)
					{
						error = e;
					}
				});

				thread.SetApartmentState(ApartmentState.STA);
				thread.Start();

				// Rendering gets at most 5 seconds before the thread is aborted. An abort is not
				// reported as an error.
				thread.Join(5000);
				thread.Abort();

				if (error != null && !(error is ThreadAbortException))
					throw error;
			}
			finally
			{
				// The original handler is restored on every path.
				oleObject.OleHandler = oldHandler;
			}
		}

		private delegate void SetParentDelegate(Control parent, Control child);

		public object CreateControl(Type type, SizeF size)
		{
			//Create Instance
			object control = Activator.CreateInstance(type);

			var winControl = control as Control;

			if (winControl != null)
			{
				//set windows control parent to parking window
				ParkingWindow.Invoke(new SetParentDelegate((parent, child) => child.Parent = parent), ParkingWindow, control);

				ParkingWindow.Invoke(new MethodInvoker(() =>
				{
					winControl.Visible = true;

					winControl.Location = new Point(0, 0);

					//Get the control size,pass as parameter,convert it to pixel
					winControl.Size = new Size((int)(size.Width * 96), (int)(size.Height * 96));
				}));
			}

			return control;
		}

		public void DestroyControl(object control)
		{
			//Remove windows control from parking window
			var winControl = control as Control;

			if (winControl != null)
			{
				ParkingWindow.Controls.Remove(winControl);
				winControl.Dispose();
				return;
			}

			//Dispose
			var disposable = control as IDisposable;
			if (disposable == null)
				return;

			// Errors from disposing non-control objects are swallowed.
			try
			{
				disposable.Dispose();
			}
			catch
			{
				// Ignore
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

		// А-ля одиночка.
		public static readonly IWinFormsService Instance = new WinFormsService();
	}
}
