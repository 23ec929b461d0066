using System;
using System.Collections;
using System.ComponentModel; 
using System.ComponentModel.Design;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using GrapeCity.ActiveReports.Chart.Win.Designer;
using GrapeCity.ActiveReports.Chart.Win.Wizard;
using Form=System.Windows.Forms.Form;

namespace GrapeCity.ActiveReports.Chart.Win.Internal2
{ 
	internal sealed class DesignerLauncher
	{
		private SharpGraph control;
		private IMouseEnabled item;
		/// <summary>
		/// The element may be null or any IMouseEnabled; only Item instances are later made active
		/// in the forms.
		/// </summary>
		public DesignerLauncher(SharpGraph control,IMouseEnabled item)
		{
			this.control = control;
			this.item = item;
		}

		public IMouseEnabled Item
		{
			set { item = value;}
			get { return item; }
		}

		private DesignerLauncher(){}

		public EventHandler GetHandler()
		{
			// Each call returns a new delegate bound to this launcher, ready to attach to a menu
			// item's Click event.
			return new EventHandler(OnInvoke);
		}

		private void OnInvoke(object sender, EventArgs e)
		{
			DisplayCustomizeForm();
		}

		public void DisplayCustomizeForm(params object[] parameters)
		{
			try
			{
				using(ChartDesignerForm cdf = new ChartDesignerForm())
				{
					cdf.Init(this.control, this.control.GetDesignerHost(), parameters);
					Item t = item as Item; 
					if(t != null)
					{
						cdf.ActiveItem = t;
					}
					// The dialog is modal, so the form is disposed at the end of the using block
					// only after the user closes it.
					this.UIService.ShowDialog(cdf);					
					GC.Collect();
				}
			}
			catch (Exception ex) 
			{
			    // The exception is written to trace listeners and shown to the user, not rethrown,
			    // so callers get no sign of failure.
			    System.Diagnostics.Trace.TraceError(ex.ToString());
				this.UIService.ShowError(ex);
			}
		}

		private IUIService UIService
		{
			get
			{
				// Resolved on every access: with no host, or a host without IUIService, a new
				// fallback parented on the chart is created each time.
				IDesignerHost host = this.control.GetDesignerHost();
				IUIService service = host != null ? host.GetService(typeof(IUIService)) as IUIService : null;
				return service ?? new FallbackUIService(this.control);
			}
		}

		/// <summary>
		/// Covers only dialogs and message boxes; component editors and tool windows are reported
		/// as unavailable by returning false.
		/// </summary>
		private class FallbackUIService : IUIService
		{
			public FallbackUIService(IWin32Window ctrl)
			{
				this.parentWindow = ctrl;
			}
			DialogResult IUIService.ShowDialog(Form form)
			{
				return form.ShowDialog(this.parentWindow);
			}

			void IUIService.ShowError(string message)
			{
				MessageBox.Show(message, "ActiveReports.Chart designer error");
			}

			void IUIService.ShowError(Exception ex)
			{
				((IUIService)this).ShowError("Unhandled exception occured in Designer form:\n" + ex.Message);
			}

			bool IUIService.CanShowComponentEditor(object component)
			{
				return false;
			}

			IWin32Window IUIService.GetDialogOwnerWindow()
			{
				return this.parentWindow;
			}

			void IUIService.SetUIDirty()
			{
			}

			bool IUIService.ShowComponentEditor(object component, IWin32Window parent)
			{
				return false;
			}

			/// <summary>
			/// The exception itself is dropped; only the caller's message is shown.
			/// </summary>
			void IUIService.ShowError(Exception ex, string message)
			{
				((IUIService)this).ShowError(message);
			}

			void IUIService.ShowMessage(string message)
			{
				MessageBox.Show(message);
			}

			void IUIService.ShowMessage(string message, string caption)
			{
				MessageBox.Show(message, caption);
			}

			DialogResult IUIService.ShowMessage(string message, string caption, MessageBoxButtons buttons)
			{
				return MessageBox.Show(message, caption, buttons);
			}

			bool IUIService.ShowToolWindow(Guid toolWindow)
			{
				return false;
			}

			IDictionary IUIService.Styles
			{
				get
				{
					return this.styles;
				}
			}

			IWin32Window parentWindow;
			private readonly IDictionary styles;
		}

		public DialogResult DisplayWizardForm(params object[] parameters)
		{
			try
			{
				// Stays None whenever a host exists but supplies no IUIService.
				DialogResult result = DialogResult.None;
				using(GrapeCity.ActiveReports.Chart.Win.Wizard.WizardForm cdf
						  = new GrapeCity.ActiveReports.Chart.Win.Wizard.WizardForm())
				{
					IDesignerHost host = control.GetDesignerHost();
					// The chart's canvas factory is handed over before Init, so it is already in
					// place while the wizard initialises.
					cdf.SetCanvasFactory(control.CanvasFactory);
					cdf.Init(this.control, host, parameters);
					if(item is Item)
						cdf.ActiveItem = (Item)this.item;
					if (host != null)
					{
						IUIService uiService = host.GetService(typeof(IUIService)) as IUIService;
						if (uiService != null)
						{
							result = uiService.ShowDialog(cdf); 
						}
					}
					else
					{
						// With no designer host the wizard is shown modally, owned by the chart
						// control itself.
						result = cdf.ShowDialog(control);
					}
				}
				GC.Collect();
				return result;
			}
			catch(Exception ex)
			{
				// Any failure, including building the form, shows the stack trace and returns
				// Abort instead of throwing.
				MessageBox.Show("Cannot load design-time assembly or wrong version: " 
					+ ex.StackTrace, "ActiveReports.Chart designer error");
				return DialogResult.Abort;
			}
		}
	}
}
