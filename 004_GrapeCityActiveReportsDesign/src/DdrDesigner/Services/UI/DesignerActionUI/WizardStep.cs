using System;
using System.ComponentModel;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI
{
	/// <summary>
	/// Represents the wizard step.
	/// </summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
	public sealed class WizardStep : IDisposable
	{
		/// <summary>
		/// A step belongs to one group and owns its page and optional child wizard, and disposing
		/// the step disposes both.
		/// </summary>
		private readonly IWizardNavigator _wizardGroup;
		private readonly DesignerActionPage _page;
		private readonly IWizardNavigator _childWizard;
		private bool _isActive;

		/// <summary>
		/// Initializes a new instance of the <see cref="WizardStep"/> class.
		/// </summary>
		/// <param name="wizardGroup">The wizard group.</param>
		/// <param name="page">The page.</param>
		/// <param name="title">The title.</param>
		public WizardStep(IWizardNavigator wizardGroup, DesignerActionPage page, string title)
			: this(wizardGroup, page, title, title, null, null)
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="WizardStep"/> class.
		/// </summary>
		/// <param name="wizardGroup">The wizard group.</param>
		/// <param name="page">The page.</param>
		/// <param name="title">The title.</param>
		/// <param name="childWizard">Child wizard.</param>
		public WizardStep(IWizardNavigator wizardGroup, DesignerActionPage page, string title, IWizardNavigator childWizard)
			: this(wizardGroup, page, title, childWizard, null)
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="WizardStep"/> class.
		/// </summary>
		/// <param name="wizardGroup">The wizard group.</param>
		/// <param name="page">The page.</param>
		/// <param name="title">The title.</param>
		/// <param name="image">The icon.</param>
		public WizardStep(IWizardNavigator wizardGroup, DesignerActionPage page, string title, System.Drawing.Image image)
			: this(wizardGroup, page, title, title, null, image)
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="WizardStep"/> class.
		/// </summary>
		/// <param name="wizardGroup">The wizard group.</param>
		/// <param name="page">The page.</param>
		/// <param name="title">The title.</param>
		/// <param name="name">The name.</param>
		/// <param name="image">The icon.</param>
		public WizardStep(IWizardNavigator wizardGroup, DesignerActionPage page, string title, string name, System.Drawing.Image image)
			: this(wizardGroup, page, title, name, null, image)
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="WizardStep"/> class.
		/// </summary>
		/// <param name="wizardGroup">The wizard group.</param>
		/// <param name="page">The page.</param>
		/// <param name="title">The title.</param>
		/// <param name="name">The name.</param>
		/// <param name="childWizard">Child wizard.</param>
		/// <param name="image">The icon.</param>
		public WizardStep(IWizardNavigator wizardGroup, DesignerActionPage page, string title, string name, IWizardNavigator childWizard, System.Drawing.Image image
			)
		{
			// Page is required because the step links itself to it straight away. The group,
			// title, child wizard and image may be null.
			if (page == null)
			{
				throw new ArgumentNullException("page");
			}

			_wizardGroup = wizardGroup;
			_page = page;
			// Gives the page a back-reference to this step, so a page should be used by only one
			// step.
			_page.Step = this;
			Title = title;
			// The overloads without a name pass the title as the name.
			Name = name;
			_isActive = false;
			_childWizard = childWizard;
			Image = image;
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="WizardStep"/> class.
		/// </summary>
		/// <param name="wizardGroup">The wizard group.</param>
		/// <param name="page">The page.</param>
		/// <param name="title">The title.</param>
		/// <param name="childWizard">Child wizard.</param>
		/// <param name="image">The icon.</param>
		public WizardStep(IWizardNavigator wizardGroup, DesignerActionPage page, string title, IWizardNavigator childWizard, System.Drawing.Image image)
			: this(wizardGroup, page, title, title, childWizard, image)
		{
		}

		/// <summary>
		/// Creates the wizard navigator.
		/// </summary>
		/// <param name="parentStep">The parent step.</param>
		/// <param name="alwaysVisiblePage">The always visible page.</param>
		/// <param name="serviceProvider">The service provider.</param>
		/// <returns>The wizard navigator.</returns>
		public static IWizardNavigator CreateWizardNavigator(WizardStep parentStep, DesignerActionPage alwaysVisiblePage, IServiceProvider serviceProvider)
		{
			return new WizardGroup(parentStep, alwaysVisiblePage, serviceProvider);
		}

		/// <summary>
		/// Gets the wizard group.
		/// </summary>
		public IWizardNavigator Group
		{
			get
			{
				return _wizardGroup;
			}
		}

		/// <summary>
		/// Gets the page.
		/// </summary>
		public DesignerActionPage Page
		{
			get
			{
				return _page;
			}
		}

		/// <summary>
		/// Gets or sets the title.
		/// </summary>
		public string Title { get; set; }

		/// <summary>
			/// Gets or sets the name.
			/// </summary>
		public string Name { get; set; }

		/// <summary>
		/// Gets or sets the image.
		/// </summary>
		public System.Drawing.Image Image { get; set; }

		private bool _visible = true;

		/// <summary>
		/// Gets or sets visible.
		/// </summary>
		public bool Visible
		{
			get
			{
				return _visible;
			}
			set
			{
				// The event is raised only when the value actually changes, so assigning the same
				// value is silent.
				if (_visible != value)
				{
					_visible = value;
					if (OnVisibleChanged != null)
					{
						OnVisibleChanged(this, EventArgs.Empty);
					}
				}
			}
		}

		public event EventHandler OnVisibleChanged;

		/// <summary>
		/// Gets the child wizard.
		/// </summary>
		public IWizardNavigator ChildWizard
		{
			get
			{
				return _childWizard;
			}
		}

		/// <summary>
		/// Gets or sets a value indicating whether this instance is active.
		/// </summary>
		/// <value>
		/// <c>true</c> if this instance is active; otherwise, <c>false</c>.
		/// </value>
		public bool IsActive
		{
			get
			{
				return _isActive;
			}
			set
			{
				// The page's IsActive is kept in step with this value, and the event fires only
				// when the value actually changes.
				if (value != _isActive)
				{
					_isActive = value;
					OnIsActiveChanged();
				}
			}
		}

		public event EventHandler IsActiveChanged;

		/// <summary>
		/// Updates the page before raising the event, so handlers see the page already showing the
		/// new state.
		/// </summary>
		internal void OnIsActiveChanged()
		{
			if (Page != null)
			{
				Page.IsActive = IsActive;
			}
			if (IsActiveChanged != null)
			{
				IsActiveChanged(this, EventArgs.Empty);
			}
		}

		#region Implementation of IDisposable

		/// <summary>
		/// Performs application-defined tasks associated with freeing, releasing, or resetting unmanaged resources.
		/// </summary>
		public void Dispose()
		{
			Dispose(true);
		}
		#endregion

		/// <summary>
		/// Releases unmanaged and - optionally - managed resources
		/// </summary>
		/// <param name="isDisposing"><c>true</c> to release both managed and unmanaged resources; <c>false</c> to release only unmanaged resources.</param>
		internal void Dispose(bool isDisposing)
		{
			if (isDisposing)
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
}
