using System;
using System.Collections.Generic;
using System.ComponentModel;
using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI
{
	/// <summary>
	/// Designer action service class.
	/// </summary>
	public sealed class DesignerActionUIService
	{
		/// <summary>
		/// Each event keeps its own delegate; wizard listeners never receive the plain Show, Hide
		/// or Refresh notifications, and the reverse.
		/// </summary>
		private DesignerActionUIStateChangeEventHandler designerActionUIStateChange;
		private DesignerActionUIStateChangeEventHandler wizardActionUIStateChange;

		internal DesignerActionUIService() {
		}

		/// <summary>
		/// Supressed design panel.
		/// </summary>
		/// <param name="component">Some component.</param>
		public void HideUI(IComponent component) {
			OnUIStateChange(component, DesignerActionUIStateChangeType.Hide);
		}

		/// <summary>
		/// Showed design panel.
		/// </summary>
		/// <param name="component">Some component</param>
		public void ShowUI(IComponent component) {
			OnUIStateChange(component, DesignerActionUIStateChangeType.Show);
		}

		/// <summary>
		/// Updates the displayed UI based on a change in the parameters for a designer action.
		/// </summary>
		/// <param name="component">The component associated with the designer action.</param>
		[Obsolete]
		public void ShowWizardUI(IComponent component) {
			OnWizardUIStateChange(component, DesignerActionUIStateChangeType.Show);
		}

		/// <summary>
		/// Refreshes the UI based on a change in the properties for a component.
		/// </summary>
		/// <param name="component">The component associated with the designer action.</param>
		public void RefreshUI(IComponent component)  {
			// Components without a site are ignored, so Refresh is only raised for sited
			// components, unlike Show and Hide, which pass any component through.
			if (component == null || component.Site == null)
				return;

			OnUIStateChange(component, DesignerActionUIStateChangeType.Refresh);
		}

		/// <summary>
		/// Checks whether the flyout panel for the component selection action list should be automatically shown after creating the list of smart components.
		/// </summary>
		/// <param name="component">The selected control on a form or page.</param>
		/// <returns></returns>
		public bool ShouldAutoShow(IComponent component) {
			// Always false, so the panel is never opened automatically.
			return false;
		}

		/// <summary>
		/// Occuring when designer action UI state was changed.
		/// </summary>
		public event DesignerActionUIStateChangeEventHandler DesignerActionUIStateChange 
		{
			// Lock-free subscribe: the combined delegate is stored only if the field still holds
			// the value it was built from, otherwise the loop retries with the newer value so a
			// concurrent add or remove is not lost.
			add { 
				DesignerActionUIStateChangeEventHandler oldEventHandler;
				DesignerActionUIStateChangeEventHandler eventHandler2 = designerActionUIStateChange;
				do
				{
					oldEventHandler = eventHandler2;
					DesignerActionUIStateChangeEventHandler newEventHandler = (DesignerActionUIStateChangeEventHandler)Delegate.Combine(oldEventHandler, value);
					eventHandler2 = System.Threading.Interlocked.CompareExchange<DesignerActionUIStateChangeEventHandler>(ref designerActionUIStateChange, newEventHandler, oldEventHandler);
				}
				while (eventHandler2 != oldEventHandler);
			}
			// Same compare-and-swap loop as add; removing a handler that was never added leaves
			// the list unchanged.
			remove {
				DesignerActionUIStateChangeEventHandler oldEventHandler;
				DesignerActionUIStateChangeEventHandler eventHandler2 = designerActionUIStateChange;
				do
				{
					oldEventHandler = eventHandler2;
					DesignerActionUIStateChangeEventHandler newEventHandler = (DesignerActionUIStateChangeEventHandler)Delegate.Remove(oldEventHandler, value);
					eventHandler2 = System.Threading.Interlocked.CompareExchange<DesignerActionUIStateChangeEventHandler>(ref designerActionUIStateChange, newEventHandler, oldEventHandler);
				}
				while (eventHandler2 != oldEventHandler);
			}
		}

		/// <summary>
		/// Occuring when designer UI WizardAction state was changed.
		/// </summary>
		[Obsolete]
		public event DesignerActionUIStateChangeEventHandler WizardActionUIStateChange 
		{
			add { 
				DesignerActionUIStateChangeEventHandler oldEventHandler;
				DesignerActionUIStateChangeEventHandler eventHandler2 = wizardActionUIStateChange;
				do
				{
					oldEventHandler = eventHandler2;
					DesignerActionUIStateChangeEventHandler newEventHandler = (DesignerActionUIStateChangeEventHandler)Delegate.Combine(oldEventHandler, value);
					eventHandler2 = System.Threading.Interlocked.CompareExchange<DesignerActionUIStateChangeEventHandler>(ref wizardActionUIStateChange, newEventHandler, oldEventHandler);
				}
				while (eventHandler2 != oldEventHandler);
			}
			remove {
				DesignerActionUIStateChangeEventHandler oldEventHandler;
				DesignerActionUIStateChangeEventHandler eventHandler2 = wizardActionUIStateChange;
				do
				{
					oldEventHandler = eventHandler2;
					DesignerActionUIStateChangeEventHandler newEventHandler = (DesignerActionUIStateChangeEventHandler)Delegate.Remove(oldEventHandler, value);
					eventHandler2 = System.Threading.Interlocked.CompareExchange<DesignerActionUIStateChangeEventHandler>(ref wizardActionUIStateChange, newEventHandler, oldEventHandler);
				}
				while (eventHandler2 != oldEventHandler);
			}
		}

		private void OnUIStateChange(IComponent component, DesignerActionUIStateChangeType changeType) 
		{
			// The field is read twice, so a handler removed on another thread between the test and
			// the call can leave it null at the call.
			if (designerActionUIStateChange != null)
				designerActionUIStateChange(this, new DesignerActionUIStateChangeEventArgs(component, changeType));
		}

		private void OnWizardUIStateChange(IComponent component, DesignerActionUIStateChangeType changeType) 
		{
			// Wizard listeners always receive the chart wizard mode as the single parameter.
			if (wizardActionUIStateChange != null)
				wizardActionUIStateChange(this, new DesignerActionUIStateChangeEventArgs(component, changeType, new object[] { DvChartDesigner.ChartWizardMode.Wizard }));
		}

		/// <summary>
		/// Raises a Show on the ordinary event with caller-supplied parameters and any object, not
		/// only a component, and without the site check RefreshUI applies.
		/// </summary>
		internal void ShowUi(object relatedObject, object[] Parameters)
		{
			if (designerActionUIStateChange != null)
				designerActionUIStateChange(this, new DesignerActionUIStateChangeEventArgs(relatedObject, DesignerActionUIStateChangeType.Show, Parameters));
		}
	}

	/// <summary>
	/// Designer action ui state change event args.
	/// </summary>
	public class DesignerActionUIStateChangeEventArgs : EventArgs 
	{
		private readonly DesignerActionUIStateChangeType changeType;
		private readonly object relatedObject;

		/// <summary>
		/// Designer action ui state change event args.
		/// </summary>
		/// <param name="relatedObject">Related component.</param>
		/// <param name="changeType">Type of change.</param>
		public DesignerActionUIStateChangeEventArgs(object relatedObject, DesignerActionUIStateChangeType changeType) {
			this.changeType = changeType;
			this.relatedObject = relatedObject;
		}

		/// <summary>
		/// Parameters stays null when the public two-argument constructor is used, so listeners
		/// must allow for that.
		/// </summary>
		internal DesignerActionUIStateChangeEventArgs(object relatedObject, DesignerActionUIStateChangeType changeType, object[] Parameters) : this(relatedObject, changeType)
		{
			this.Parameters = Parameters;
		}
		internal object[] Parameters
		{
			get;
			set;
		}

		/// <summary>
		/// Type of change.
		/// </summary>
		public DesignerActionUIStateChangeType ChangeType 
		{
			get { return changeType; }
		}

		/// <summary>
		/// Component related to UI change event.
		/// </summary>
		public object RelatedObject 
		{
			get { return relatedObject; }
		}
	}
}
