using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart;
using System;
using System.ComponentModel;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI
{
	/// <summary>
	/// Notifies the UI to show, hide, refresh, or show the wizard part of the UI for an actions list.
	/// </summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
	public sealed class DesignerActionUIService
	{
		/// <summary>
		/// Both handler fields are changed only by the lock-free add and remove loops below.
		/// </summary>
		private DesignerActionUIStateChangeEventHandler designerActionUIStateChangeEventHandler;
		private DesignerActionUIStateChangeEventHandler wizardActionUIStateChangeEventHandler;

		internal DesignerActionUIService()
		{
		}

		/// <summary>
		/// Hides the designer action user interface (UI) for the given component.
		/// </summary>
		/// <param name="component">
		/// The component that has associated designer actions.
		/// </param>
		public void HideUI(IComponent component)
		{
			OnUIStateChange(component, DesignerActionUIStateChangeType.Hide);
		}

		/// <summary>
		/// Shows the designer actions user interface (UI) for the given component.
		/// </summary>
		/// <param name="component">
		/// The component that has associated designer actions.
		/// </param>
		public void ShowUI(IComponent component)
		{
			OnUIStateChange(component, DesignerActionUIStateChangeType.Show);
		}

		/// <summary>
		/// <b>IMPORTANT:</b> This method is obsolete.
		/// Shows the designer actions wizard user interface (UI) for the given component.
		/// </summary>
		/// <param name="component">
		/// The component that has associated designer actions.
		/// </param>
		[Obsolete]
		public void ShowWizardUI(IComponent component)
		{
			OnWizardUIStateChange(component, DesignerActionUIStateChangeType.Show);
		}

		/// <summary>
		/// Refreshes the designer actions user interface (UI) for the given component.
		/// </summary>
		/// <param name="component">
		/// The component that has associated designer actions.
		/// </param>
		public void RefreshUI(IComponent component)
		{
			// Refresh is skipped for a null or unsited component, while Show and Hide forward it
			// unchecked.
			if (component == null || component.Site == null)
				return;
			OnUIStateChange(component, DesignerActionUIStateChangeType.Refresh);
		}

		/// <summary>
		/// Determines whether the component's designer user interface (UI) should be automatically shown.
		/// </summary>
		/// <param name="component">
		/// The component that has associated designer actions.
		/// </param>
		public bool ShouldAutoShow(IComponent component)
		{
			// Always false, so the action panel never opens on its own.
			return false;
		}

		/// <summary>
		/// Occurs when the designer action user interface (UI) state is changed.
		/// </summary>
		public event DesignerActionUIStateChangeEventHandler DesignerActionUIStateChange
		{
			add
			{
				// Compare-and-swap loop: if another thread replaced the handler between the read
				// and the exchange, the combine is retried against the newer value so no
				// subscription is lost.
				DesignerActionUIStateChangeEventHandler currentHandler = designerActionUIStateChangeEventHandler;
				DesignerActionUIStateChangeEventHandler effectiveHandler;
				do
				{
					effectiveHandler = currentHandler;
					DesignerActionUIStateChangeEventHandler newHandler = (DesignerActionUIStateChangeEventHandler)Delegate.Combine(effectiveHandler, value);
					currentHandler = System.Threading.Interlocked.CompareExchange(ref this.designerActionUIStateChangeEventHandler, newHandler, effectiveHandler);
				}while((object)currentHandler != (object)effectiveHandler);
			}
			remove
			{
				// Same retry loop as add, so a concurrent add is not undone by this removal.
				DesignerActionUIStateChangeEventHandler currentHandler = designerActionUIStateChangeEventHandler;
				DesignerActionUIStateChangeEventHandler effectiveHandler;
				do
				{
					effectiveHandler = currentHandler;
					DesignerActionUIStateChangeEventHandler newHandler = (DesignerActionUIStateChangeEventHandler)Delegate.Remove(effectiveHandler, value);
					currentHandler = System.Threading.Interlocked.CompareExchange(ref this.designerActionUIStateChangeEventHandler, newHandler, effectiveHandler);
				}while((object)currentHandler != (object)effectiveHandler);
			}
		}

		/// <summary>
		/// <b>IMPORTANT:</b> This event is obsolete.
		/// </summary>
		[Obsolete]
		public event DesignerActionUIStateChangeEventHandler WizardActionUIStateChange
		{
			add
			{
				DesignerActionUIStateChangeEventHandler currentHandler = wizardActionUIStateChangeEventHandler;
				DesignerActionUIStateChangeEventHandler effectiveHandler;
				do
				{
					effectiveHandler = currentHandler;
					DesignerActionUIStateChangeEventHandler newHandler = (DesignerActionUIStateChangeEventHandler)Delegate.Combine(effectiveHandler, value);
					currentHandler = System.Threading.Interlocked.CompareExchange(ref this.wizardActionUIStateChangeEventHandler, newHandler, effectiveHandler);
				}while((object)currentHandler != (object)effectiveHandler);
			}
			remove
			{
				DesignerActionUIStateChangeEventHandler currentHandler = wizardActionUIStateChangeEventHandler;
				DesignerActionUIStateChangeEventHandler effectiveHandler;
				do
				{
					effectiveHandler = currentHandler;
					DesignerActionUIStateChangeEventHandler newHandler = (DesignerActionUIStateChangeEventHandler)Delegate.Remove(effectiveHandler, value);
					currentHandler = System.Threading.Interlocked.CompareExchange(ref this.wizardActionUIStateChangeEventHandler, newHandler, effectiveHandler);
				}while((object)currentHandler != (object)effectiveHandler);
			}
		}

		void OnUIStateChange(IComponent component, DesignerActionUIStateChangeType changeType)
		{
			// Raising with no subscribers is a no-op rather than a null call.
			if (this.designerActionUIStateChangeEventHandler == null)
				return;
			this.designerActionUIStateChangeEventHandler(this, new DesignerActionUIStateChangeEventArgs(component, changeType));
		}

		void OnWizardUIStateChange(IComponent component, DesignerActionUIStateChangeType changeType)
		{
			if (this.wizardActionUIStateChangeEventHandler == null)
				return;
			// Wizard requests always carry ChartWizardMode.Wizard as their only parameter.
			this.wizardActionUIStateChangeEventHandler(this, new DesignerActionUIStateChangeEventArgs(component, changeType, new object[] { ChartWizardMode.Wizard }));
		}

		/// <summary>
		/// Raises a Show on the main event with caller-supplied parameters, bypassing the wizard
		/// event.
		/// </summary>
		internal void ShowUi(object comp, object[] parameters)
		{
			if (this.designerActionUIStateChangeEventHandler == null)
				return;
			this.designerActionUIStateChangeEventHandler(this, new DesignerActionUIStateChangeEventArgs(comp, DesignerActionUIStateChangeType.Show, parameters));
		}
	}

	/// <summary>
	/// Provides data for the designer action user interface (UI) state-changed event.
	/// </summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
	public class DesignerActionUIStateChangeEventArgs : EventArgs
	{
		private readonly DesignerActionUIStateChangeType changeType;
		private readonly object relatedObject;

		/// <summary>
		/// Creates a new instance of the <see cref="DesignerActionUIStateChangeEventArgs"/> class.
		/// </summary>
		public DesignerActionUIStateChangeEventArgs(object relatedObject, DesignerActionUIStateChangeType changeType)
		{
			this.changeType = changeType;
			this.relatedObject = relatedObject;
		}

		internal DesignerActionUIStateChangeEventArgs(object relatedObject, DesignerActionUIStateChangeType changeType, object[] parameters)
			: this(relatedObject, changeType)
		{
			// Parameters stays null when the public constructor is used.
			Parameters = parameters;
		}

		internal object[] Parameters { get; set; }

		/// <summary>
		/// Gets the kind of change for the designer action user interface (UI).
		/// </summary>
		public DesignerActionUIStateChangeType ChangeType
		{ get { return changeType; } }

		/// <summary>
		/// Gets the component that has associated designer actions.
		/// </summary>
		public object RelatedObject
		{ get { return relatedObject; } }
	}
}
