using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI
{
	/// <summary>
	/// Controls the wizard navigation and order of pages
	/// </summary>
	internal class WizardGroup : IWizardNavigator, IDisposable
	{
		private readonly WizardStepCollection _steps;
		private readonly DesignerActionPage _alwaysVisiblePage = null;
		private readonly IServiceProvider _serviceProvider;
		private int _currentStepIndex;

		public WizardStepCollection.WizardStepCollectionHandler OnCollectionChanged = null;

		public WizardGroup(WizardStep step = null, DesignerActionPage alwaysVisiblePage = null, IServiceProvider serviceProvider = null)
		{
			if (serviceProvider is null)
				throw new ArgumentNullException("serviceProvider");
			_serviceProvider = serviceProvider;
			_steps = new WizardStepCollection();
			_alwaysVisiblePage = alwaysVisiblePage;
			_currentStepIndex = 0;
			_steps.OnCollectionChanged += OnCollectionChangedMethod;
		}

		/// <summary>
		/// Forwards the change notification of the step collection.
		/// </summary>
		/// <param name="sender">The WizardStepCollection containing the step, which has been changed.</param>
		/// <param name="e">The collection change arguments containing the step.</param>
		private void OnCollectionChangedMethod(WizardStepCollection sender, WizardStepCollection.WizardStepCollectionArgs e)
		{
			OnCollectionChanged?.Invoke(sender, e);
		}

		public void Dispose()
		{
			Dispose(true);
		}

		protected virtual void Dispose(bool disposing)
		{
			if (disposing)
			{
				// Only detaches when something is subscribed; removing from a null delegate would
				// leave it null anyway.
				if (null != OnCollectionChanged)
				{
					OnCollectionChanged -= OnCollectionChangedMethod;
				}

				if (null != AlwaysVisiblePage)
				{
					AlwaysVisiblePage.Dispose();
				}

				// Disposes every step, which in turn disposes its page and any child wizard, so
				// the group owns all pages passed to it.
				foreach (WizardStep s in Steps)
				{
					s.Dispose();
				}
			}
		}

		/// <summary>
		/// Gets the collection of WizardSteps:= Pages
		/// </summary>
		public WizardStepCollection Steps
		{
			get { return _steps; }
		}

		IList IWizardNavigator.Steps => Steps;

		/// <summary>
		/// Notifies the current step, that it has been the active step.
		/// </summary>
		private void ActivateCurrentStep()
		{
			if (null != CurrentStep)
			{
				if (!CurrentStep.IsActive)
				{
					CurrentStep.IsActive = true;
				}
			}
		}

		/// <summary>
		/// Notifies the current step, that it isn't the active step anymore.
		/// </summary>
		private void DeactivateCurrentStep()
		{
			if (null != CurrentStep)
			{
				if (CurrentStep.IsActive)
				{
					CurrentStep.IsActive = false;
				}
			}
		}

		/// <summary>
		/// Gets the Panel, that will always be visible. For example: the headline of the wizard.
		/// </summary>
		public DesignerActionPage AlwaysVisiblePage
		{
			get { return _alwaysVisiblePage; }
		}

		/// <summary>
		/// When the step changed, happens after the old step is deactivated and the new one is activated
		/// </summary>
		public event StepChangedEventHandler StepChanged;

		/// <summary>
		/// Accepts the changes, by the wizard completion (not implemented)
		/// </summary>
		public virtual void Accept()
		{
		}

		public virtual void OnChanged(StepChangedEventArgs e)
		{
			if (null != StepChanged)
				StepChanged(this, e);
		}

		/// <summary>
		/// Gets or sets step index, the current active step is shown in the gui.
		/// </summary>
		public int CurrentStepIndex
		{
			get { return _currentStepIndex; }
			set
			{
				// Setting the same index again is a no-op, so no deactivate/activate pair and no
				// StepChanged event fire.
				if (value == _currentStepIndex)
					return;
				// Out-of-range values are ignored silently rather than throwing, so the current
				// step stays unchanged.
				if (value < 0)
					return;
				if (value >= Steps.Count)
					return;
				// Captured before the index moves, because CurrentStep is derived from the index
				// and would already return the new step afterwards.
				var oldStep = CurrentStep;
				// Order matters: the old step is deactivated before the index changes, then the
				// new one is activated, and only then is StepChanged raised, as the event's
				// contract states.
				DeactivateCurrentStep();
				_currentStepIndex = value;
				ActivateCurrentStep();
				OnChanged(new StepChangedEventArgs(oldStep, CurrentStep));
			}
		}

		/// <summary>
		/// Gets or sets current step, the current active step is shown in the gui.
		/// </summary>
		public virtual WizardStep CurrentStep
		{
			get
			{
				// Returns null for an empty collection, since index 0 is then out of range.
				if (CurrentStepIndex >= 0 && CurrentStepIndex < Steps.Count)
					return Steps[CurrentStepIndex];
				else
					return null;
			}
			set
			{
				// A step not in the collection gives -1, which the CurrentStepIndex setter
				// rejects, so the current step stays where it was.
				var index = Steps.IndexOf(value);

				// The setter below already deactivates and activates; these calls are kept in step
				// by the IsActive guards, which make repeated calls no-ops.
				DeactivateCurrentStep();
				CurrentStepIndex = index;
				ActivateCurrentStep();
			}
		}

		public IServiceProvider ServiceProvider => _serviceProvider;

		public void AddStep(DesignerActionPage page, string title, string subTitle = null, Image image = null)
		{
			// Example: title "Data" with subTitle "Series" gives "Data - Series"; a null or empty
			// subTitle leaves the title alone.
			var fullTitle = string.IsNullOrEmpty(subTitle) ? title : title + @" - " + subTitle;
			// The subtitle is passed as the step's Name, while the combined text becomes its
			// Title.
			Steps.Add(new WizardStep(this, page, fullTitle, subTitle, image));
		}
	}

	/// <summary>
	/// Controls, what is shown in the wizard. The current active step
	/// </summary>
	public sealed class WizardStep : IDisposable
	{
		private readonly IWizardNavigator _wizardGroup;
		private readonly DesignerActionPage _page;
		private readonly IWizardNavigator _childWizard;

		private bool _isActive;
		private bool _visible = true;

		public WizardStep(IWizardNavigator wizardGroup, DesignerActionPage page, string title)
			: this(wizardGroup, page, title, title, null, null)
		{
		}

		public WizardStep(IWizardNavigator wizardGroup, DesignerActionPage page, string title, IWizardNavigator childWizard)
			: this(wizardGroup, page, title, title, childWizard, null)
		{
		}

		public WizardStep(IWizardNavigator wizardGroup, DesignerActionPage page, string title, Image image)
			: this(wizardGroup, page, title, title, null, image)
		{
		}

		public WizardStep(IWizardNavigator wizardGroup, DesignerActionPage page, string title, string name, Image image)
			: this(wizardGroup, page, title, name, null, image)
		{
		}

		public WizardStep(IWizardNavigator wizardGroup, DesignerActionPage page, string title, string name, IWizardNavigator childWizard, Image image)
		{
			if (wizardGroup == null)
			{
				throw new ArgumentNullException("wizardGroup");
			}
			if (page == null)
			{
				throw new ArgumentNullException("page");
			}
			_wizardGroup = wizardGroup;
			_page = page;
			// Links the page back to its step; a page used in two steps keeps only the last one.
			_page.Step = this;
			Title = title;
			Name = name;
			_isActive = false;
			_childWizard = childWizard;
			Image = image;
		}

		public WizardStep(IWizardNavigator wizardGroup, DesignerActionPage page, string title, IWizardNavigator childWizard, Image image)
			: this(wizardGroup, page, title, title, childWizard, image)
		{
		}

		/// <summary>
		/// Static methods for creating wizard navigators
		/// </summary>
		/// <returns>wizard navigator</returns>
		public static IWizardNavigator CreateaWizardNavigator( WizardStep parentStep,
			DesignerActionPage alwaysVisiblePage, IServiceProvider serviceProvider)
		{
			return new WizardGroup(parentStep, alwaysVisiblePage, serviceProvider);
		}

		/// <summary>
		/// Gets the Wizardcontroller. The controller is the owner of this step.
		/// </summary>
		public IWizardNavigator Group
		{
			get { return _wizardGroup; }
		}

		/// <summary>
		/// Gets the content of this step.
		/// </summary>
		public DesignerActionPage Page
		{
			get { return _page; }
		}

		public string Title { get; set; }

		public string Name { get; set; }

		public Image Image { get; set; }

		public bool Visible
		{
			get { return _visible; }
			set
			{
				// Equal values return early so OnVisibleChanged fires only on a real change.
				if (_visible == value)
					return;

				_visible = value;

				OnVisibleChanged?.Invoke(this, EventArgs.Empty);
			}
		}

		public event EventHandler OnVisibleChanged;

		/// <summary>
		/// If a child wizard exists, its a subwizard
		/// </summary>
		public IWizardNavigator ChildWizard
		{
			get
			{
				return _childWizard;
			}
		}

		/// <summary>
		/// Gets or sets, if the content of this step is the active content of the panel.
		/// </summary>
		public bool IsActive
		{
			get { return _isActive; }
			set
			{
				// Equal values return early so the page and IsActiveChanged handlers only see real
				// transitions.
				if (value == _isActive)
					return;
				_isActive = value;
				OnIsActiveChanged();
			}
		}

		public event EventHandler IsActiveChanged;

		internal void OnIsActiveChanged()
		{
			if (Page != null)
			{
				// The page state is updated before listeners run, so handlers already see the page
				// in its new state.
				Page.IsActive = IsActive;
			}
			if (null != IsActiveChanged)
			{
				IsActiveChanged(this, EventArgs.Empty);
			}
		}

		public void Dispose()
		{
			Dispose(true);
		}

		internal void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (Page != null)
				{
					Page.Dispose();
				}

				if (ChildWizard != null)
				{
					ChildWizard.Dispose();
				}
			}
		}
	}

	/// <summary>
	/// Collection of steps. It notifies wizards, when the collection has changed
	/// </summary>
	internal sealed class WizardStepCollection : CollectionBase
	{
		/// <summary>
		/// A collection changed
		/// </summary>
		public event WizardStepCollectionHandler OnCollectionChanged;

		/// <summary>
		/// Adds a new step
		/// </summary>
		public int Add(WizardStep value)
		{
			return List.Add(value);
		}

		/// <summary>
		/// A step changed
		/// </summary>
		/// <param name="index">index</param>
		/// <param name="oldValue">oldValue</param>
		/// <param name="newValue">newValue</param>
		/// <remarks>Performs the OnSetComplete operation on the specified index.</remarks>
		protected override void OnSetComplete(int index, object oldValue, object newValue)
		{
			base.OnSetComplete(index, oldValue, newValue);
			var original = (WizardStep)oldValue;
			var current = (WizardStep)newValue;
			// A replacement is reported as a Delete of the old step followed by an Add of the new
			// one; there is no separate change kind.
			OnCollectionChanged?.Invoke(this, new WizardStepCollectionArgs(original, WizardStepCollectionChangeType.Delete));
			OnCollectionChanged?.Invoke(this, new WizardStepCollectionArgs(current, WizardStepCollectionChangeType.Add));
		}

		/// <summary>
		/// A step was removed
		/// </summary>
		/// <param name="index">index</param>
		/// <param name="value">value</param>
		/// <remarks>Performs the OnRemoveComplete operation on the specified index and value.</remarks>
		protected override void OnRemoveComplete(int index, object value)
		{
			base.OnRemoveComplete(index, value);
			OnCollectionChanged?.Invoke(this, new WizardStepCollectionArgs((WizardStep)value, WizardStepCollectionChangeType.Delete));
		}

		/// <summary>
		/// A step was inserted
		/// </summary>
		/// <param name="index">index</param>
		/// <param name="value">value</param>
		protected override void OnInsertComplete(int index, object value)
		{
			base.OnInsertComplete(index, value);
			OnCollectionChanged?.Invoke(this, new WizardStepCollectionArgs((WizardStep)value, WizardStepCollectionChangeType.Add));
		}

		/// <summary>
		/// Provides access to the steps.
		/// </summary>
		public WizardStep this[int index]
		{
			get { return (WizardStep)List[index]; }
		}

		/// <summary>
		/// Gets the index of the step.
		/// </summary>
		/// <param name="value">The step</param>
		/// <returns>The index of the step</returns>
		public int IndexOf(WizardStep value)
		{
			return List.IndexOf(value);
		}

		/// <summary>
		/// Finds a step of a specific type.
		/// </summary>
		/// <typeparam name="TPage">The type, that will be tested.</typeparam>
		/// <param name="result">the output parameter, that will contain the found step.</param>
		/// <returns>true, if a panel was found</returns>
		public bool TryFindByPageType<TPage>(out WizardStep result)
			where TPage : DesignerActionPage
		{
			var enu = List.GetEnumerator();
			while (enu.MoveNext())
			{
				result = (WizardStep)enu.Current;
				// Matches the exact page type only; pages of a subclass of TPage are not found.
				if (result.Page.GetType() == typeof(TPage))
				{
					return true;
				}
			}
			// On failure the out parameter is set to null, and the first match in list order wins.
			result = null;
			return false;
		}

		/// <summary>
		/// Makes sure, that only steps are in the collection.
		/// </summary>
		/// <param name="value"></param>
		protected override void OnValidate(Object value)
		{
			// Runs before every insert or set, so the casts in the change handlers and the indexer
			// cannot fail.
			if (!(value is WizardStep))
				throw new InvalidOperationException("Expected type '" + typeof(WizardStep) + "'.");
		}

		/// <summary>
		/// Class argument of the collection changed event
		/// </summary>
		public class WizardStepCollectionArgs
		{
			public readonly WizardStep Step;
			public readonly WizardStepCollectionChangeType ChangeType;

			/// <summary>
			/// Collection event arguments constructor
			/// </summary>
			/// <param name="Step">WizardStep</param>
			/// <param name="C">change type</param>
			public WizardStepCollectionArgs(WizardStep Step, WizardStepCollectionChangeType C)
			{
				this.Step = Step;
				ChangeType = C;
			}
		}
		/// <summary>
		/// Change type of the collection
		/// </summary>
		public enum WizardStepCollectionChangeType
		{
			Add,
			Delete
		}

		/// <summary>
		/// Handler of the collection changed event
		/// </summary>
		/// <param name="sender">sender</param>
		/// <param name="e">event arguments</param>
		public delegate void WizardStepCollectionHandler(WizardStepCollection sender, WizardStepCollectionArgs e);
	}

}
