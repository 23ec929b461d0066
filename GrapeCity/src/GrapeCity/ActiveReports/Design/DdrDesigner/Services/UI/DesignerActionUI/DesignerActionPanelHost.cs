/*
 * Hosts a smart-tag wizard in a modal dialog. When the designer action UI service raises Show for
 * a component, the handler picks a transaction strategy and gets a wizard navigator from the
 * designer or the component. It then places the form next to the component and shows it through
 * the UI service. When OK or Cancel goes through, the embedded panel raises Completed, and Dismiss
 * sets the dialog result and accepts or disposes the wizard group. The ShowDialog result then
 * decides whether the transaction is committed or cancelled. The constructor registers the panel
 * and the form as services in the container, and Dispose removes them again.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Diagnostics;
using System.Drawing;
using GrapeCity.ActiveReports.Design.ArDesigner;
using GrapeCity.ActiveReports.Design.DdrDesigner.Behavior;
using GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI;
using GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.Utils;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools.ComponentUpdate;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI
{
	using Container = System.ComponentModel.Container;
	/// <summary>
	/// Provides a UI surface for smart tag panels in the Designer.
	/// </summary>
	internal class DesignerActionPanelHost : Form, IDesignerActionStateControl
	{
		#region Fields

		/// <summary>
		/// Makes Dispose do its teardown once, so repeated calls do not remove services or dispose
		/// children twice.
		/// </summary>
		private bool _disposed;

		private readonly Container _components;
		private readonly IServiceProvider _serviceProvider;
		private ButtonEx _acceptButton;
		private ButtonEx _cancelButton;
		private DesignerActionUIService _designerActionUiService;
		private FlowLayoutPanel _buttonsPanel;
		private SmartPanelControl _smartPanelControl;
		private ControlRendering _controlRendering;

		#endregion Fields

		#region Constructors

		/// <summary>
		/// Initializes a new instance of <see cref="DesignerActionPanelHost"/>.
		/// </summary>
		/// <param name="serviceProvider">The service provider.</param>
		public DesignerActionPanelHost(IServiceProvider serviceProvider)
		{
			// The form receives key events before its focused child control does.
			KeyPreview = true;
			if(serviceProvider == null)
			{
				throw new ArgumentNullException("serviceProvider");
			}
			_serviceProvider = serviceProvider;
			// Must run before service registration and AttachEvents, because both use the panel
			// and buttons it creates.
			InitializeComponent();

			//Local hosting
			var serviceContainer = serviceProvider.GetService(typeof(IServiceContainer)) as IServiceContainer;
			if(serviceContainer != null)
			{
				// The panel is published as the message provider, so code resolved through the
				// same container can report user messages to it.
				serviceContainer.AddService(typeof(IUserMessageProvider), _smartPanelControl);
			}
			//ui state service
			if(serviceContainer != null)
			{
				// Registering the form lets wizard pages enable or disable the OK button through
				// SetAcceptButtonState.
				serviceContainer.AddService(typeof(IDesignerActionStateControl), this);
			}
			// DetachEvents in Dispose undoes each of these subscriptions.
			AttachEvents();
		}

		#endregion Constructors

		#region Methods

		protected override void Dispose(bool disposing)
		{
			if(disposing)
			{
				if(!_disposed)
				{
					// Unsubscribes first, so a state change raised by the UI service during
					// teardown no longer reaches this form.
					DetachEvents();
					//Local hosting
                    var serviceContainer = _serviceProvider.GetService(typeof(IServiceContainer)) as IServiceContainer;
					if(serviceContainer != null)
					{
                        // Removes both services added in the constructor, so the container stops
                        // handing out this form or its panel.
                        serviceContainer.RemoveService(typeof(IUserMessageProvider));
                        //ui state service
                        serviceContainer.RemoveService(typeof(IDesignerActionStateControl));
					}
					_smartPanelControl.Dispose();
			        _smartPanelControl = null;
			        _acceptButton.Dispose();
			        _acceptButton = null;
			        _cancelButton.Dispose();
			        _cancelButton = null;
			        _buttonsPanel.Dispose();
			        _buttonsPanel = null;
			        if(_components != null)
					{
						_components.Dispose();
					}
					_disposed = true;
				}
			}
			base.Dispose(disposing);
		}

		protected override void OnFormClosed(FormClosedEventArgs e)
		{
			base.OnFormClosed(e);
			// Only a close started by the user (title bar or Escape) reports Canceled from here.
			// The OK and Cancel buttons report through their own click handlers (Mono raises the close
			// events as UserClosing when Dismiss sets the DialogResult: an accepted close is no cancel).
			if(e.CloseReason == CloseReason.UserClosing && DialogResult != DialogResult.OK)
			{
				_smartPanelControl.OnCompleted(SmartPanelResult.Canceled);
			}
		}

		protected override bool ProcessDialogKey(Keys keyData)
		{
			// Escape closes with CloseReason.UserClosing and no OK result, so OnFormClosed reports
			// Canceled; returning true marks the key as handled.
			if(keyData == Keys.Escape)
			{
				Close();
				return true;
			}
			return base.ProcessDialogKey(keyData);
		}

		/// <summary>
		/// The panel fills the form and the button strip docks at the bottom. The strip flows right
		/// to left, so Cancel, added first, sits at the right edge with OK to its left; the flow
		/// panel, not the Location values, places them. Buttons are 80 by 24 scaled to the current
		/// DPI. The client size starts at 5 by 5 inches, bounded by 5 and 7 inches.
		/// </summary>
		private void InitializeComponent()
		{
			_smartPanelControl = new SmartPanelControl(_serviceProvider) {Parent = this};
			SuspendLayout();
			_smartPanelControl.Dock = DockStyle.Fill;
			Controls.Add(_smartPanelControl);
			var buttonSize = new Size(ControlRendering.ScaleToCurrentDpiX(80), ControlRendering.ScaleToCurrentDpiY(24));
			_buttonsPanel = new FlowLayoutPanel()
							{ 
								AutoSize = true,
								Dock = DockStyle.Bottom, 
								FlowDirection = FlowDirection.RightToLeft,
								Padding = new Padding(8),
								AccessibleName = "buttonsPanel"
							};
			_cancelButton = new ButtonEx(ServiceProvider, null)
							 	{
									Text = CommonSmartPanel.CancelButtonCaption,
                                    Width = buttonSize.Width,
                                    Height = buttonSize.Height,
							 		Location = new Point(ClientSize.Width - buttonSize.Width - 8, 8), 
						 		 	DialogResult = DialogResult.Cancel,
							 		TabIndex = 1,
									Font = GrapeCity.ActiveReports.Viewer.Win.DefaultFontFactory.ApplicationDefaultFont
								};
			_acceptButton = new ButtonEx(ServiceProvider, null)
							 	{
									Text = CommonSmartPanel.OKButtonCaption,
                                    Width = buttonSize.Width,
                                    Height = buttonSize.Height,
									Location = new Point(_cancelButton.Left - 8 - buttonSize.Width, 8), 
									TabIndex = 0,
									Font = GrapeCity.ActiveReports.Viewer.Win.DefaultFontFactory.ApplicationDefaultFont
								};
			_buttonsPanel.Controls.Add(_cancelButton);
			_buttonsPanel.Controls.Add(_acceptButton);
			Controls.Add(_buttonsPanel);
			ClientSize = InchesToPixels(5, 5);
			DockPadding.All = 1;
			MinimizeBox = false;
			MinimumSize = InchesToPixels(5f, 5f);
			MaximizeBox = false;
			MaximumSize = InchesToPixels(7f, 7f);
			Font = ControlRendering.Fonts.Dialog;
			StartPosition = FormStartPosition.Manual;
			ShowInTaskbar = false;
			ResumeLayout(false);
		}

		/// <summary>
		/// Both UI state events share one handler, so wizard action requests are handled exactly
		/// like designer action requests.
		/// </summary>
		private void AttachEvents()
		{
			DesignerActionUiService.DesignerActionUIStateChange += OnDesignerActionUiStateChange;
			DesignerActionUiService.WizardActionUIStateChange += OnDesignerActionUiStateChange;
			_smartPanelControl.Completed += OnSmartPanelCompleted;
			_smartPanelControl.ErrorStateChanged += SmartPanelControlErrorStateChanged;
			_acceptButton.Click += AcceptButtonClick;
			_cancelButton.Click += CancelButtonClick;
		}

		/// <summary>
		/// OK completes only when the panel's validation leaves Cancel false; otherwise the dialog
		/// stays open with its current values.
		/// </summary>
		private void AcceptButtonClick(object sender, EventArgs e)
		{
			var cancelEventArgs = new CancelEventArgs();
			_smartPanelControl.Validate(cancelEventArgs);
			if(!cancelEventArgs.Cancel)
			{
				_smartPanelControl.OnCompleted(SmartPanelResult.Accepted); 
			}
		}

		/// <summary>
		/// The Cancel button also carries DialogResult.Cancel, so the form closes by itself; this
		/// handler reports the cancellation to the panel, whose Completed event leads to Dismiss.
		/// </summary>
		private void CancelButtonClick(object sender, EventArgs e)
		{
			_smartPanelControl.OnCompleted(SmartPanelResult.Canceled);
		}

		private void DetachEvents()
		{
			DesignerActionUiService.DesignerActionUIStateChange -= OnDesignerActionUiStateChange;
			DesignerActionUiService.WizardActionUIStateChange -= OnDesignerActionUiStateChange;
			_smartPanelControl.Completed -= OnSmartPanelCompleted;
			_smartPanelControl.ErrorStateChanged -= SmartPanelControlErrorStateChanged;
			_acceptButton.Click -= AcceptButtonClick;
			_cancelButton.Click -= CancelButtonClick;
		}

	    /// <summary>
	    /// Lets wizard pages toggle OK through the registered service; this and the error-state
	    /// handler both write Enabled, and the later call wins.
	    /// </summary>
	    void IDesignerActionStateControl.SetAcceptButtonState(bool acceptButtonState)
		{
			_acceptButton.Enabled = acceptButtonState;
		}

		private void SmartPanelControlErrorStateChanged(object sender, SmartPanelControl.ErrorStateEventArgs e)
		{
			// OK is disabled while the panel reports an error: ErrorState true gives Enabled
			// false.
			_acceptButton.Enabled = !e.ErrorState;
		}

		private void OnSmartPanelCompleted(object sender, SmartPanelCompletedEventArgs e)
		{
			// Only Accepted maps to OK; any other panel result maps to Cancel.
			Dismiss(SmartPanelResult.Accepted == e.Result ? DialogResult.OK : DialogResult.Cancel);
		}

		protected override void OnHelpRequested(HelpEventArgs e)
		{
			// F1 goes to the environment help instead of the base HelpRequested handling.
			ShowF1Help();
		}

		/// <summary>
		/// Show runs the whole modal session synchronously inside this handler, from choosing the
		/// transaction to committing or cancelling it after the dialog closes.
		/// </summary>
		private void OnDesignerActionUiStateChange(object sender, DesignerActionUIStateChangeEventArgs e)
		{
			var changeType = e.ChangeType;
			var relatedObject = e.RelatedObject;
			switch(changeType)
			{
				// Related objects that are not components are ignored.
				case DesignerActionUIStateChangeType.Show:
					var relatedComponent = relatedObject as IComponent;
					if(relatedComponent == null)
					{
						break;
					}
					var designer = DesignHost.GetDesigner(relatedComponent);
                    
                    var reportComponentDesigner = designer as ReportComponentDesigner;
                    var componentUpdateProvider = reportComponentDesigner as IComponentUpdateProvider;
                    bool faUpdatesAvailable = (componentUpdateProvider?.ComponentUpdate) != null;

                    ITransactionManager transaction;
					// IComponentInternal components always get a plain designer host transaction.
					// Other components use the designer's component update when one exists, or
					// else a TransactionManager that finds its own update or transaction.
					if (!(relatedComponent is IComponentInternal)) 
						transaction = faUpdatesAvailable
                        ? new TransactionManager(componentUpdateProvider.ComponentUpdate)
                        : new TransactionManager(ServiceProvider);
					else
						transaction = new SimpleTransactionManager(ServiceProvider);
					// The using block ends the transaction even if the wizard throws: disposing a
					// still-open SimpleTransactionManager commits it, while TransactionManager
					// cancels an open designer transaction.
					using(transaction)
					{
						var wizardNavigator = CreateWizardNavigator(relatedComponent, designer, e.Parameters);
						// No provider produced a wizard, so nothing is shown and the transaction
						// is committed at once.
						if(wizardNavigator == null)
						{
							transaction.CommitTransaction();
							return;
						}
						// A wizard group left from an earlier Show is detached from the panel
						// before it is disposed.
						if (_smartPanelControl.WizardGroup != null)
						{
							var old = _smartPanelControl.WizardGroup;
							_smartPanelControl.WizardGroup = null;
							old.Dispose();
						}
						// Every navigator must be a WizardGroup; any other type makes this cast
						// throw InvalidCastException.
						_smartPanelControl.WizardGroup = (WizardGroup)wizardNavigator;

                        var bs = ServiceProvider.GetService(typeof(BehaviorService)) as BehaviorService;

						// For report components, the form's top-left goes to the top-right corner
						// of the component's glyph outline, converted from adorner window to
						// screen coordinates.
						if (reportComponentDesigner != null)
						{
							if(bs != null)
							{
								var r = bs.GetAllGlyphsOutline(reportComponentDesigner);
								var adjPoint = bs.AdornerWindowPointToScreen(new Point(r.Right, r.Top));
								Location = adjPoint;
							}
						}
						else // root designer
						{
							// On a page layout root, X follows the right edge of the control's
							// bounds when the designer is a ReportControlDesigner, otherwise 0,
							// and Y is 0; both are converted from designer to screen coordinates.
							// Without that root, the adorner window origin is used.
							var pageLayoutComponent = DesignHost.GetDesigner(DesignHost.RootComponent) as GrapeCity.ActiveReports.Design.ArDesigner.ReportDesigner.ReportDesigner;
							var controlDesigner = designer as GrapeCity.ActiveReports.Design.ArDesigner.Designers.ReportControlDesigner;
							if(pageLayoutComponent != null)
							{
								var view = pageLayoutComponent.DesignerSurfaceView;
								var designerPoint = controlDesigner != null ? new PointF((float)view.ReportToDesignerX(controlDesigner.Control.Bounds.Right), 0) : PointF.Empty;
								var point = new Point((int)view.DesignerToScreen(designerPoint).X, 0);
								Location = view.DesignerView.PointToScreen(point);
							}
							else if(bs != null)
							{
								Location = bs.AdornerWindowPointToScreen(Point.Empty);
							}
						}

                        // CoreUIService is preferred, with the standard IUIService as fallback.
                        var coreUiService = ServiceProvider.GetService(typeof(CoreUIService)) as CoreUIService;
                        var uiService = coreUiService ?? ServiceProvider.GetService(typeof(IUIService)) as IUIService;

                        // The screen is chosen from the dialog owner's handle when there is one,
                        // otherwise from this form's own handle, which reading Handle creates if
                        // needed.
                        var hWnd = Handle;
                        if (uiService != null)
                        {
                            var dialogOwnerWindow = uiService.GetDialogOwnerWindow();
                            if (dialogOwnerWindow != null)
                            {
                                hWnd = dialogOwnerWindow.Handle;
                            }
                        }

                        // keep the form inside the working area of the screen
                        var workingArea = Screen.FromHandle(hWnd);
                        // Example: working area right edge 1920 and form Right 2000 give an offset
                        // of 80, so Left moves 80 pixels left, but never past the working area's
                        // left edge.
                        int offset = Right - workingArea.WorkingArea.Right;
                        if (offset > 0)
                        {
                            Left = Math.Max(workingArea.WorkingArea.Left, Left - offset);
                        }

                        // The same clamp applies vertically: a form overflowing the bottom moves
                        // up by the overflow, stopping at the working area's top.
                        offset = Bottom - workingArea.WorkingArea.Bottom;
                        if (offset > 0)
                        {
                            Top = Math.Max(workingArea.WorkingArea.Top, Top - offset);
                        }

                        // Any part still above the working area is pulled down to its top edge.
                        if (workingArea.WorkingArea.Top - Top > 0)
                        {
                            Top = workingArea.WorkingArea.Top;
                        }

                        // The size comes from the primary screen's working area, even when the
                        // form sits on another screen.
                        ClientSize = GetDefaultPanelSize(0, _buttonsPanel.Height);

                        // Without a UI service the form is never shown, and the using block ends
                        // the transaction.
                        if (uiService != null)
                        {
                            // ShowDialog blocks until the form closes; the result is the one
                            // Dismiss set from the panel's Completed event or from a Hide request.
                            var dialogResult = uiService.ShowDialog(this);
                            // A None result is treated as a cancel, so Dismiss still disposes the
                            // wizard group.
                            if (dialogResult == System.Windows.Forms.DialogResult.None)
                            {
                                Dismiss(System.Windows.Forms.DialogResult.Cancel);
                            }

                            // Only OK commits; Cancel, None and any other result roll the changes
                            // back.
                            if (dialogResult == System.Windows.Forms.DialogResult.OK)
                            {
                                transaction.CommitTransaction();
                            }
                            else
                            {
                                transaction.CancelTransaction();
                            }
                        }
					}
					break;
				case DesignerActionUIStateChangeType.Hide:
			        // Setting DialogResult on a modal form closes it, and Dismiss also disposes
			        // the wizard group without accepting it.
			        Dismiss(System.Windows.Forms.DialogResult.Cancel);
			        break;
				// Refresh needs no work here.
				case DesignerActionUIStateChangeType.Refresh:
					break;
			}
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			base.OnPaint(e);
			// The border is drawn around the whole form after the base painting.
			ControlRendering.DrawBorder(this, e, EdgeStyle.Default, Edges.All);
		}

		#endregion Methods

		#region Properties
		private IServiceProvider ServiceProvider
		{
			[DebuggerStepThrough]
			get
			{
				return _serviceProvider;
			}
		}

		/// <summary>
		/// Cached after the first successful lookup; while the service is missing, every access
		/// queries the provider again.
		/// </summary>
		private DesignerActionUIService DesignerActionUiService
		{
			get
			{
				if(_designerActionUiService == null)
				{
					var s = ServiceProvider.GetService(typeof(DesignerActionUIService)) as DesignerActionUIService;
					_designerActionUiService = s;
				}
				return _designerActionUiService;
			}
		}

		/// <summary>
		/// Not cached, so each access queries the provider afresh.
		/// </summary>
		private IDesignerHost DesignHost
		{
			get
			{
				return _serviceProvider.GetService(typeof(IDesignerHost)) as IDesignerHost;
			}
		}

		private ControlRendering ControlRendering
		{
			get
			{
				// Created on first use and then reused for painting, scaling and fonts.
				return _controlRendering ?? (_controlRendering = new ControlRendering(ServiceProvider, null));
			}
		}
        /// <summary>
        /// Written by Dismiss together with the form's own DialogResult; because it is static, it
        /// holds the last result from any host instance.
        /// </summary>
        public static DialogResult GlobalSingletonHackingDialogResult { get; set; }
        /// <summary>
        /// Setting DialogResult closes the modal form. An OK result accepts the wizard group before
        /// it is disposed.
        /// </summary>
        private void Dismiss(DialogResult result)
		{
			GlobalSingletonHackingDialogResult = DialogResult = result;
			if(_smartPanelControl.WizardGroup != null)
			{
				if(result == DialogResult.OK)
				{
					_smartPanelControl.WizardGroup.Accept();
				}
				_smartPanelControl.WizardGroup.Dispose();
			}
		}

		/// <summary>
		/// Stops silently if the help service, the context provider or the context attributes are
		/// missing. Otherwise it takes the keyword from the current step page's user context, using
		/// the attribute named by help.HelpEntity.
		/// </summary>
		private void ShowF1Help()
		{
			var help = ServiceProvider.GetService(typeof(IEnvironmentHelp)) as IEnvironmentHelp;
			if(help == null)
			{
				return;
			}
            var coreContexProvider = ServiceProvider.GetService(typeof(ICoreUserContexProvider)) as ICoreUserContexProvider;
			if(coreContexProvider == null)
			{
				return;
			}
			var page = _smartPanelControl.WizardGroup.CurrentStep.Page;
            var coreContext = coreContexProvider.GetContext(page.UserContext);
            if (coreContext == null || coreContext.Attributes.Count == 0)
            {
                return;
            }
            help.DisplayTopicFromF1Keyword(coreContext.Attributes[help.HelpEntity].Value);
		}

		/// <summary>
		/// Converts inches through ControlRendering, so the dialog's bounds follow its DPI
		/// conversion.
		/// </summary>
		private Size InchesToPixels(float width, float height)
		{
			return new Size(ControlRendering.InchesToPixelsX(width), ControlRendering.InchesToPixelsY(height));
		}

		/// <summary>
		/// Lookup order: IWizardProviderEx on the designer and then on the component, which
		/// receives the Show parameters. Next comes IWizardProvider on the designer and then on the
		/// component; null if none is found.
		/// </summary>
		private IWizardNavigator CreateWizardNavigator(IComponent relatedComponent, IDesigner designer, object[] parameters)
		{
            //try WizardProviderEx first
		    var advancedWizardProvider = designer as IWizardProviderEx ?? relatedComponent as IWizardProviderEx;
		    if (advancedWizardProvider != null)
		    {
				return CreateWizardNavigator(() => advancedWizardProvider.CreateWizard(parameters));
		    }
		    var wizardProvider = designer as IWizardProvider;
            if (wizardProvider == null)
            {
                wizardProvider = relatedComponent as IWizardProvider;
                if (wizardProvider == null)
                {
                    return null;
                }
            }

			return CreateWizardNavigator(wizardProvider.CreateWizard);
		}

		/// <summary>
		/// The creator runs once, inside RunInSystemAwareDpiScope when a package service is found
		/// under either service key, and directly otherwise. The lambda assigns the captured local
		/// navigator.
		/// </summary>
		private IWizardNavigator CreateWizardNavigator(Func<IWizardNavigator> creator)
		{
			Func<IWizardNavigator> innerCreator = creator;
			IWizardNavigator navigator = null;
			var packageService = _serviceProvider.GetService(typeof(IPackageService)) as ICodeDomPackageService;
			if(packageService != null)
			{
				packageService.RunInSystemAwareDpiScope(() =>
				{
					navigator = innerCreator();
				});
			}
			else
			{
				var service = _serviceProvider.GetService(typeof(ICodeDomPackageService)) as ICodeDomPackageService;
				if (service != null)
				{
                    service.RunInSystemAwareDpiScope(() =>
					{
						navigator = innerCreator();
					});
				}
                else
                {
					navigator = innerCreator();
				}
			}
			return navigator;
		}

		/// <summary>
		/// Example: minimum 480 by 480, maximum 672 by 672, working area 1920 by 1040, buttons 40
		/// high. Width 1920 exceeds 480 and is capped at 672; height 1000 is capped at 672. The
		/// result never drops below the minimum size.
		/// </summary>
		private Size GetDefaultPanelSize(int rightOffset, int buttonsPanelHeight)
		{
			Rectangle workArea = Screen.PrimaryScreen.WorkingArea;
			var size = new Size(MinimumSize.Width, MinimumSize.Height);
			var width = workArea.Width - rightOffset;
			if (width > size.Width)
			{
				size.Width = Math.Min(width, MaximumSize.Width);
			}
			var height = workArea.Height - buttonsPanelHeight;
			if (height > size.Height)
			{
				size.Height = Math.Min(height, MaximumSize.Height);
			}
			return size;
		}
	    internal SmartPanelControl SmartPanelControl
	    {
	        get { return _smartPanelControl; }
	    }
        #endregion Properties

        /// <summary>
        /// Common commit, cancel and dispose surface for the two transaction strategies chosen in
        /// the Show handler.
        /// </summary>
        private interface ITransactionManager : IDisposable
        {
            #region Methods

            void CommitTransaction();

            void CancelTransaction();

            #endregion Methods

        }

        /// <summary>
        /// Wraps a single designer host transaction; with no designer host every call does nothing.
        /// Disposing while the transaction is still open commits it.
        /// </summary>
        private sealed class SimpleTransactionManager : ITransactionManager
        {
            #region Fields

            private DesignerTransaction _transaction;

            #endregion Fields

            #region Constructors

            public SimpleTransactionManager(IServiceProvider serviceProvider)
            {
                var designerHost = serviceProvider.GetService(typeof(IDesignerHost)) as IDesignerHost;
                _transaction = designerHost != null ? designerHost.CreateTransaction() : null;                
            }

            #endregion Constructors

            #region Methods

            /// <summary>
            /// Performs application-defined tasks associated with freeing,
            /// releasing, or resetting unmanaged resources.
            /// </summary>
            public void Dispose()
            {
                if(_transaction != null)
                {
                    CommitTransaction();
                    _transaction = null;
                }
            }

            /// <summary>
            /// Commits the Transaction.
            /// </summary>
            public void CommitTransaction()
            {
                // The guards make commit and cancel one-shot: once either has run, the other does
                // nothing.
                if (_transaction != null && !_transaction.Committed && !_transaction.Canceled)
                    _transaction.Commit();
            }

            /// <summary>
            /// Cancels the Transaction.
            /// </summary>
            public void CancelTransaction()
            {
                if (_transaction != null && !_transaction.Committed && !_transaction.Canceled)
                    _transaction.Cancel();
            }

            #endregion Methods
        }

        /// <summary>
        /// Holds either a ComponentUpdate or a DesignerTransaction. The service-provider
        /// constructor tries, in order, a component update for the selection, the designer
        /// transaction service, then the designer host. The other constructor uses only the given
        /// update.
        /// </summary>
        private sealed class TransactionManager : ITransactionManager
	    {
		    #region Fields

		    private readonly IServiceProvider _serviceProvider;
		    private ComponentUpdate _componentUpdate;
	        private DesignerTransaction _designerTransaction; 
		    #endregion Fields

		    #region Constructors

		    public TransactionManager(IServiceProvider serviceProvider)
		    {
			    _serviceProvider = serviceProvider;
			    EnsureTransaction();
		    }

		    public TransactionManager(ComponentUpdate cu)
		    {
			    _componentUpdate = cu;
		    }

		    #endregion Constructors

		    #region Methods

		    public void Dispose()
		    {
			    Dispose(true);
		    }

		    /// <summary>
		    /// Returns the primary selection as a ReportItem, or the parent of a selected
		    /// IReportItemChild; null if there is neither or no selection service.
		    /// </summary>
		    private ReportItem GetSelectedComponent()
		    {
                if (!(_serviceProvider.GetService(typeof(ISelectionService)) is ISelectionService selectionService))
                    return null;
                var component = selectionService.PrimarySelection as ReportItem;

                if (component == null && selectionService.PrimarySelection is IReportItemChild child)
                {
                    component = child.Parent;
                }
                return component;
		    }

		    private ComponentUpdate GetComponentUpdate()
		    {
				var component = GetSelectedComponent();
			    return component == null ? null : new ComponentUpdate(component);
		    }

		    private void EnsureTransaction()
		    {
			    if(_componentUpdate == null && _designerTransaction == null)
			    {
				    _componentUpdate = GetComponentUpdate();
				    if(_componentUpdate == null)
				    {
					    var transactionManager = _serviceProvider.GetService(typeof(GrapeCity.ActiveReports.Design.Win.Internal.DesignerTransactionService)) as GrapeCity.ActiveReports.Design.Win.Internal.DesignerTransactionService;
					    if(transactionManager == null)
					    {
                            var designerHost = _serviceProvider.GetService(typeof(IDesignerHost)) as IDesignerHost;
						    if(designerHost != null)
						    {
							    _designerTransaction = designerHost.CreateTransaction();
						    }
						    return;
					    }
					    // Each transaction gets a fresh GUID string as its description.
					    _designerTransaction = transactionManager.CreateTransaction(Guid.NewGuid().ToString());
				    }
			    }
		    }

		    private void EnsureTransactionEnded()
		    {
                if (_designerTransaction != null && !_designerTransaction.Canceled && !_designerTransaction.Committed)
                    _designerTransaction.Cancel();
            }

		    /// <summary>
		    /// Commits the Transaction.
		    /// </summary>
		    public void CommitTransaction()
		    {
			    // A designer transaction takes priority; the component update is used only when no
			    // designer transaction exists.
			    if(_designerTransaction != null)
			    {
				    _designerTransaction.Commit();
				    return;
			    }
			    if(_componentUpdate != null)
			    {
				    _componentUpdate.Commit();
			    }
		    }

		    /// <summary>
		    /// Cancels the Transaction.
		    /// </summary>
		    public void CancelTransaction()
		    {
			    if(_designerTransaction != null)
			    {
				    _designerTransaction.Cancel();
				    return;
			    }
                if (_componentUpdate != null)
                {
                    _componentUpdate.Rollback();
                }
		    }

		    private void Dispose(bool disposing)
		    {
			    if(disposing)
			    {
				    // An unfinished designer transaction is cancelled, which rolls back its edits;
				    // the component update is disposed here without a commit or rollback.
				    EnsureTransactionEnded();
                    _designerTransaction = null;
				    if(_componentUpdate != null)
				    {
					    _componentUpdate.Dispose();
				    }
			    }
		    }

		    #endregion Methods
	    }
    }
}
