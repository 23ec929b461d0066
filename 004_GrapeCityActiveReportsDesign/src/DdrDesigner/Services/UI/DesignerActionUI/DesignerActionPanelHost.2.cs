/*
 * Hosts a designer smart panel (a wizard) in a borderless-style dialog with OK and Cancel buttons,
 * and wraps each showing in an undo transaction. A Show state change picks a transaction manager
 * and builds a wizard from the designer or component. It then positions the form next to the
 * component and shows it modally through the UI service. It commits the transaction on OK and
 * cancels it otherwise. The nested transaction managers hide whether changes go through a designer
 * transaction or a component update, and both tolerate repeated commit or cancel calls.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using System.ComponentModel;
using System.ComponentModel.Design;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Behavior;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools.ComponentUpdate;
using GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI;
using GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI.Controls;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.Design.ArDesigner;
using GrapeCity.ActiveReports.Design.ArDesigner.ReportDesigner;
using GrapeCity.ActiveReports.Design.ArDesigner.Designers;
using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.ActiveReports.Viewer.Win;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI
{
	/// <summary>
	/// Provides a form that hosts a <see cref="SmartPanelControl"/> and controls
	/// to dismiss the control and interact with the user.
	/// </summary>
	internal partial class DesignerActionPanelHost:Form,IDesignerActionStateControl
	{
	    /// <summary>
		/// Initializes a new instance of the DesignerActionPanelHost class.
		/// </summary>
		/// <param name="serviceProvider">Provides access to services.</param>
		public DesignerActionPanelHost(IServiceProvider serviceProvider)
		{
            // Lets the form see keystrokes before its child controls, so Escape and F1 reach the
            // form while a panel field has focus.
            KeyPreview = true;
			
			if(serviceProvider == null)
				throw new ArgumentNullException("serviceProvider");

			_serviceProvider = serviceProvider;
            // Must run before the service registrations below, because the smart panel control
            // registered as IUserMessageProvider is created here.
            InitializeComponent();
            var serviceContainer =
                serviceProvider.GetService(typeof(IServiceContainer)) as
                    IServiceContainer;
            // Both registrations are skipped if no container is available; Dispose removes the
            // same two service types again.
            if (serviceContainer != null)
            {
                serviceContainer.AddService(typeof(IUserMessageProvider), _smartPanelControl);
            }
            if (serviceContainer != null)
            {
                serviceContainer.AddService(typeof(IDesignerActionStateControl), this);
            }
            AttachEvents();
		}

		/// <summary>
		/// Releases the managed and unmanaged resources associated with this instance.
		/// </summary>
		/// <param name="disposing">Pass true to release managed resources, otherwise pass false.</param>
		protected override void Dispose(bool disposing)
		{
			if(disposing)
			{
				// The guard makes a second Dispose call skip the child disposal and service
				// removal, since the child fields are null after the first pass.
				if(!_disposed)
				{
					DetachEvents();
					var serviceContainer =
						_serviceProvider.GetService(typeof(IServiceContainer)) as
							IServiceContainer;
					if (serviceContainer != null)
					{
						serviceContainer.RemoveService(typeof (IUserMessageProvider));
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
					if (_components != null)
						_components.Dispose();
					_disposed = true;
				}
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// Creates the hosted smart panel control, the dialog buttons and sets up the form.
		/// </summary>
		private void InitializeComponent()
		{
			_smartPanelControl = new SmartPanelControl(_serviceProvider) { Parent = this };
			SuspendLayout();
			_smartPanelControl.Dock = DockStyle.Fill;
			Controls.Add(_smartPanelControl);

			var buttonSize = new Size(ControlRendering.ScaleToCurrentDpiX(80), ControlRendering.ScaleToCurrentDpiY(24));

			_buttonsPanel = new FlowLayoutPanel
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
				Font = DefaultFontFactory.ApplicationDefaultFont
			};

			_acceptButton = new ButtonEx(ServiceProvider, null)
			{
				Text = CommonSmartPanel.OKButtonCaption,
				Width = buttonSize.Width,
				Height = buttonSize.Height,
				Location = new Point(_cancelButton.Left - 8 - buttonSize.Width, 8),
				TabIndex = 0,
				Font = DefaultFontFactory.ApplicationDefaultFont
			};

			_buttonsPanel.Controls.Add(_cancelButton);
			_buttonsPanel.Controls.Add(_acceptButton);
			Controls.Add(_buttonsPanel);

			ClientSize = InchesToPixels(5f, 5f);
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
		/// Handles the click event of the accept button.
		/// </summary>
		/// <param name="sender">The source of the event.</param>
		/// <param name="e">A System.EventArgs that contains no event data.</param>
		private void AcceptButtonClick(object sender, EventArgs e)
		{
            CancelEventArgs args = new CancelEventArgs();
			// Validation reports failure by setting Cancel on the shared args; in that case the
			// panel stays open and no completion is raised.
			_smartPanelControl.Validate(args);
			if (!args.Cancel)
			{
				_smartPanelControl.OnCompleted(SmartPanelResult.Accepted);
			}
		}

		/// <summary>
		/// Handles the click event of the cancel button.
		/// </summary>
		/// <param name="sender">The source of the event.</param>
		/// <param name="e">A System.EventArgs that contains no event data.</param>
		private void CancelButtonClick(object sender, EventArgs e)
		{
			// Completion is routed through the panel control, whose Completed event ends in
			// OnSmartPanelCompleted and Dismiss, so cancel takes the same path as accept.
			_smartPanelControl.OnCompleted(SmartPanelResult.Canceled);
		}

        void IDesignerActionStateControl.SetAcceptButtonState(bool enabled)
        {
            // Exposed through IDesignerActionStateControl, which the constructor registers as a
            // service, so hosted pages can enable or disable OK themselves.
            _acceptButton.Enabled = enabled;
        }

        /// <summary>
		/// Raises the FormClosed event.
		/// </summary>
		/// <param name="e">An EventArgs that contains the event data.</param>
		protected override void OnFormClosed(FormClosedEventArgs e)
		{
			// Only a user-initiated close is treated as a cancel; closes caused by setting
			// DialogResult in Dismiss carry their own result.
			base.OnFormClosed(e);

			// If the form is closed by the user then cancel.
			if(e.CloseReason == CloseReason.UserClosing)
				_smartPanelControl.OnCompleted(SmartPanelResult.Canceled);
		}

		/// <summary>
		/// Processes dialog box keys.
		/// </summary>
		/// <param name="keyData">The key value to process.</param>
		/// <returns>True if keyData is a recognized dialog box key; otherwise false.</returns>
		protected override bool ProcessDialogKey(Keys keyData)
		{
			// Cancel the dialog if the Escape key is pressed.
			if(keyData == Keys.Escape)
			{
				// Escape closes the form like the title-bar close button, so it ends in the same
				// cancel handling as a user close; returning true stops further key processing.
				this.Close();
				return true;
			}
			return base.ProcessDialogKey(keyData);
		}

		/// <summary>
		/// Handles the error state changed event of the smart panel control.
		/// </summary>
		/// <param name="sender">The source of the event.</param>
		/// <param name="e">A SmartPanelControl.ErrorStateEventArgs that contains the event data.</param>
		private void SmartPanelControlErrorStateChanged(object sender, SmartPanelControl.ErrorStateEventArgs e)
		{
			// OK stays disabled while the panel reports an error, so an invalid state cannot be
			// accepted.
			_acceptButton.Enabled = !e.ErrorState;
		}

		/// <summary>
		/// Handles the completed event of the smart panel control.
		/// </summary>
		/// <param name="sender">The source of the event.</param>
		/// <param name="e">A SmartPanelCompletedEventArgs that contains the event data.</param>
		private void OnSmartPanelCompleted(object sender, SmartPanelCompletedEventArgs e)
		{
            // Any result other than Accepted, including Canceled, is mapped to
            // DialogResult.Cancel.
            Dismiss(SmartPanelResult.Accepted == e.Result ? DialogResult.OK : DialogResult.Cancel);
		}

        protected override void OnHelpRequested(HelpEventArgs hevent)
        {
            // F1 is redirected to the wizard's current page help instead of the default help
            // request handling.
            ShowF1Help();
        }

        internal void OnDesignerActionUiStateChange(object sender, DesignerActionUIStateChangeEventArgs e)
	    {
	        var changeType = e.ChangeType;
	        var relatedObject = e.RelatedObject;

	        switch (changeType)
	        {
	            // Show builds the wizard, positions and shows the dialog, and returns without
	            // reaching the Dismiss at the end; a related object that is not a component
	            // ignores the request.
	            case DesignerActionUIStateChangeType.Show:
	                var component = relatedObject as IComponent;
	                if (component == null)
	                {
	                    return;
	                }

	                var designer = DesignHost.GetDesigner(component);
	                var reportComponentDesigner = designer as ReportComponentDesigner;
	                // True only when the designer is a ReportComponentDesigner implementing
	                // IComponentUpdateProvider with a non-null ComponentUpdate.
	                bool hasComponentUpdate = reportComponentDesigner is IComponentUpdateProvider provider &&
	                                          provider.ComponentUpdate != null;

	                // Internal components get a plain host transaction. Designers with a
	                // ComponentUpdate record changes into it. All others let TransactionManager
	                // choose from the current selection. Disposal at the end of the using block
	                // finishes whatever is still open: the simple manager commits, the other
	                // manager cancels a pending designer transaction.
	                using (ITransactionManager transaction = component is IComponentInternal ?
                           new SimpleTransactionManager(ServiceProvider) :
                           hasComponentUpdate
                               ? (ITransactionManager) new TransactionManager(
                                         ((IComponentUpdateProvider) reportComponentDesigner).ComponentUpdate)
                               : new TransactionManager(ServiceProvider))
	                {
                        var wizardNavigator = CreateWizardNavigator(component, designer, e.Parameters);
                        if (wizardNavigator == null)
                        {
                            // Nothing to show, so the empty transaction is committed rather than
                            // left open for disposal.
                            transaction.CommitTransaction();
                            return;
                        }
                        if (_smartPanelControl.WizardGroup != null)
                        {
                            var group = _smartPanelControl.WizardGroup;
                            // The field is cleared before disposing the old group so the panel
                            // never holds a disposed wizard.
                            _smartPanelControl.WizardGroup = null;
                            group.Dispose();
                        }
                        _smartPanelControl.WizardGroup = (WizardGroup)wizardNavigator;

	                    var behaviorService =
                            ServiceProvider.GetService(typeof(BehaviorService)) as BehaviorService;
	                    if (reportComponentDesigner != null)
	                    {
	                        if (behaviorService != null)
	                        {
	                            // For report components the dialog's top-left is placed at the
	                            // top-right corner of the component's glyph outline, converted
	                            // from adorner to screen coordinates.
	                            var ol = behaviorService.GetAllGlyphsOutline(reportComponentDesigner);
	                            var loc = behaviorService.AdornerWindowPointToScreen(new Point(ol.Right, ol.Top));
	                            Location = loc;
	                        }
	                    }
	                    else
	                    {
	                        // Otherwise, with a report root designer, the dialog is placed at the
	                        // right edge of the control in designer units, at the top of the
	                        // designer view; without a control x is 0.
	                        if (DesignHost.GetDesigner(DesignHost.RootComponent) is ReportDesigner reportDesigner)
	                        {
	                            var reportControlDesigner = designer as ReportControlDesigner;
	                            var view = reportDesigner.DesignerSurfaceView;

	                            var pt = reportControlDesigner != null
	                                ? new PointF((float) view.ReportToDesignerX(reportControlDesigner.Control.Bounds.Right), 0)
	                                : PointF.Empty;
	                            var loc = view.DesignerToScreen(pt);
	                            Location =
	                                view.DesignerView.PointToScreen(new Point((int) loc.X, 0));
	                        }
	                        else if (behaviorService != null)
	                        {
	                            // Last fallback is the adorner window's top-left corner.
	                            Location = behaviorService.AdornerWindowPointToScreen(Point.Empty);
	                        }
	                    }

	                    // CoreUIService is preferred over a plain IUIService when both are
	                    // registered.
	                    IUIService uiService =
	                        ServiceProvider.GetService(typeof(CoreUIService)) as CoreUIService ??
	                        ServiceProvider.GetService(typeof(IUIService)) as IUIService;
	                    // Defaults to the form's own handle, which forces its creation; the owner
	                    // window's handle, when available, decides which screen is used for
	                    // clamping.
	                    IntPtr hWnd = Handle;

	                    if (uiService != null)
	                    {
	                        IWin32Window window = uiService.GetDialogOwnerWindow();
	                        if (window != null)
	                        {
	                            hWnd = window.Handle;
	                        }
	                    }
	                    var workingArea = Screen.FromHandle(hWnd).WorkingArea;
	                    int offset;
	                    // Pulls the form back inside the working area. For example, with a working
	                    // area right edge of 1920 and form Right 2000, the offset is 80 and Left
	                    // moves 80 pixels left but never past the area's left edge. The same
	                    // applies to the bottom, and a top above the area is moved down.
	                    offset = Right - workingArea.Right;
	                    if (offset > 0)
	                    {
	                        Left = Math.Max(workingArea.Left, Left - offset);
	                    }
	                    offset = Bottom - workingArea.Bottom;
	                    if (offset > 0)
	                    {
	                        Top = Math.Max(workingArea.Top, Top - offset);
	                    }
	                    if (workingArea.Top - Top > 0)
	                    {
	                        Top = workingArea.Top;
	                    }
                        // Zero toolbox width and the buttons panel height are subtracted from the
                        // screen size; the form's MaximumSize and MinimumSize still bound the
                        // final size.
                        ClientSize = GetDefaultPanelSize(0, _buttonsPanel.Height);
                        if(uiService!=null)
                        {
                            // Without a UI service the dialog is never shown, and the using
                            // block's disposal decides the transaction's fate.
                            DialogResult result = uiService.ShowDialog(this);

                            if (result == DialogResult.None)
                            {
                                // A None result means the dialog closed without a result being
                                // set, so the wizard group is cleaned up as a cancel; the
                                // transaction is then cancelled below.
                                Dismiss(DialogResult.Cancel);
                            }

                            if (result == DialogResult.OK)
                            {
                                transaction.CommitTransaction();
                                return;
                            }
                            transaction.CancelTransaction();
                        }
	                }
	                return;
	            case DesignerActionUIStateChangeType.Hide:
	                // Hide falls through to the Dismiss after the switch; Refresh and unknown
	                // change types leave the dialog as it is.
	                break;
	            case DesignerActionUIStateChangeType.Refresh:
	                return;
	            default:
	                return;
	        }

	        // Setting DialogResult closes a modally shown form, so this ends a visible dialog and
	        // disposes its wizard group.
	        Dismiss(DialogResult.Cancel);
	    }

	    /// <summary>
		/// Raises the Paint event.
		/// </summary>
		/// <param name="e">A PaintEventArgs that contains the event data.</param>
		protected override void OnPaint(PaintEventArgs e)
		{
			base.OnPaint(e);

			// The border is drawn after the base paint so it sits on top of the form's background.
			ControlRendering.DrawBorder(this, e, EdgeStyle.Default, Edges.All);
		}

		/// <summary>
		/// Gets the service provider used by this instance.
		/// </summary>
		private IServiceProvider ServiceProvider
		{
			get { return _serviceProvider; }
		}

        /// <summary>
        /// Gets the designer host.
        /// </summary>
        private IDesignerHost DesignHost
        {
            // Resolved on each access rather than cached, so it may be null when no designer host
            // is registered.
            get { return _serviceProvider.GetService(typeof(IDesignerHost)) as IDesignerHost; }
        }

        /// <summary>
        /// Gets the control rendering to use for rendering and measurement.
        /// </summary>
        private ControlRendering ControlRendering
        {
            get
            {
                // Created lazily on first use, which happens in InitializeComponent for DPI
                // scaling.
                return _controlRendering ?? (_controlRendering = new ControlRendering(ServiceProvider, null));
            }
        }

        /// <summary>
		/// Dismiss the ui dialog.
		/// </summary>
		/// <param name="result">The dialog result to set.</param>
		private void Dismiss(DialogResult result)
		{
		    // The result is stored in GlobalSingletonHackingDialogResult as well as in the form's
		    // DialogResult.
		    GlobalSingletonHackingDialogResult = DialogResult = result;
            if (_smartPanelControl.WizardGroup != null)
			{
                if (result == DialogResult.OK)
                {
                    // Only an OK result lets the wizard apply its changes; either way the group is
                    // disposed afterwards.
                    _smartPanelControl.WizardGroup.Accept();
                }
                _smartPanelControl.WizardGroup.Dispose();
			}
		}

        private void ShowF1Help()
        {
            // Help is shown only when both the help service and the context provider are
            // registered and the current page's context has attributes. The keyword is the
            // attribute selected by the help service's HelpEntity.
            var factory = ServiceProvider.GetService(typeof(HelpService)) as HelpService;
            if(factory == null)
            {
                return;
            }
            var provider = ServiceProvider.GetService(typeof(HelpContextProvider)) as HelpContextProvider;
            if(provider == null)
            {
                return;
            }
            var page = _smartPanelControl.WizardGroup.CurrentStep.Page;
            var help = provider.GetContext(page.UserContext);
            if(help == null || help.Attributes.Count == 0)
            {
                return;
            }
            factory.DisplayTopicFromF1Keyword(help.Attributes[factory.HelpEntity].Value);
        }

        private Size InchesToPixels(float xInches, float yInches)
        {
            // Used for the 5-by-5 inch starting and minimum size and the 7-by-7 inch maximum size,
            // converted per axis at the current DPI.
            return new Size(ControlRendering.InchesToPixelsX(xInches), ControlRendering.InchesToPixelsY(yInches));
        }

        private IWizardNavigator CreateWizardNavigator(IComponent component, IDesigner designer, object[] ps){
            // The extended provider wins, and it is looked up on the designer before the
            // component; only it receives the state change parameters.
            IWizardProviderEx advancedWizardProvider =
                designer as IWizardProviderEx ?? component as IWizardProviderEx;
            var parameters = ps;
            if (advancedWizardProvider != null)
            {
                return CreateWizardNavigator(() => advancedWizardProvider.CreateWizard(parameters));
            }
            var wizardProvider = designer as IWizardProvider;
            if (wizardProvider == null)
            {
                wizardProvider = component as IWizardProvider;
                if (wizardProvider == null)
                {
                    // Neither designer nor component can produce a wizard, so the caller commits
                    // the transaction and shows nothing.
                    return  null;
                }
            }
            return CreateWizardNavigator(() => wizardProvider.CreateWizard());
        }

        private IWizardNavigator CreateWizardNavigator(Func<IWizardNavigator> creator)
	    {
            IWizardNavigator wizardNavigator = null;
	        // The wizard is created inside a system-aware DPI scope when a package service is
	        // found under IPackageService, or failing that under ICodeDomPackageService; otherwise
	        // it is created directly.
	        if(_serviceProvider.GetService(typeof(IPackageService)) is ICodeDomPackageService service)
	        {
	            service.RunInSystemAwareDpiScope(() => wizardNavigator = creator());
	        }
	        else
	        {
                var package = _serviceProvider.GetService(typeof(ICodeDomPackageService)) as ICodeDomPackageService;
	            if (package != null)
	            {
                    package.RunInSystemAwareDpiScope(() => wizardNavigator = creator());
                }
                else
	            {
	                wizardNavigator = creator();
                }
	        }

	        return wizardNavigator;
        }

        private Size GetDefaultPanelSize(int toolboxWidth, int errorListHeight)
        {
            // Uses the primary screen, not the screen the dialog was placed on.
            var area = Screen.PrimaryScreen.WorkingArea;
            var defaultSize = new Size(MinimumSize.Width, MinimumSize.Height);
            var width = area.Width - toolboxWidth;

            if (width > defaultSize.Width)
            {
                defaultSize.Width = Math.Min(width, MaximumSize.Width);
            }

            var height = area.Height - errorListHeight;

            if (height > defaultSize.Height)
            {
                defaultSize.Height = Math.Min(height, MaximumSize.Height);
            }

            // The returned size is the working area less the two reductions; for example, a
            // 1920x1040 area with 0 and 40 gives 1920x1000. The form's size limits then bound it
            // when it is assigned to ClientSize.
            var documentSize = new Size(width, height);


            return documentSize;
        }
        /// <summary>
        /// Gets the smart panel control hosted by the dialog.
        /// </summary>
        internal SmartPanelControl SmartPanelControl
        {
            get { return _smartPanelControl; }
        }
        #region TransactionManager

        private sealed partial class SimpleTransactionManager : IDisposable, ITransactionManager
        {
            /// <summary>
            /// With no designer host the transaction stays null, and every method then does
            /// nothing.
            /// </summary>
            public SimpleTransactionManager(IServiceProvider serviceProvider)
            {
                var host =
                    serviceProvider.GetService(typeof(IDesignerHost)) as IDesignerHost;
                _transaction = host?.CreateTransaction();
            }

            public void Dispose()
            {
                if (_transaction != null)
                {
                    // Disposal commits any changes that were neither committed nor cancelled, so
                    // leaving the using block keeps edits by default.
                    CommitTransaction();
                    _transaction = null;
                }
            }

            public void CommitTransaction()
            {
                if (_transaction != null)
                {
                    // Committing or cancelling an already finished transaction is skipped, so
                    // repeated calls are harmless.
                    if (!_transaction.Committed)
                    {
                        if (!_transaction.Canceled)
                        {
                            _transaction.Commit();
                        }
                    }
                }
            }

            public void CancelTransaction()
            {
                if (_transaction != null)
                {
                    if (!_transaction.Committed)
                    {
                        if (!_transaction.Canceled)
                        {
                            // Has the same guard as commit, so a later Dispose does not commit
                            // after a cancel.
                            _transaction.Cancel();
                        }
                    }
                }
            }
        }

        private sealed partial class TransactionManager : IDisposable, ITransactionManager
        {
            public TransactionManager(IServiceProvider serviceProvider)
            {
                _serviceProvider = serviceProvider;
                // This constructor derives the transaction from the selection; the ComponentUpdate
                // constructor uses the given update and never creates a designer transaction.
                EnsureTransaction();
            }

            public TransactionManager(ComponentUpdate componentUpdate)
            {
                _componentUpdate = componentUpdate;
            }

            public void Dispose()
            {
                Dispose(true);
            }

            #region Private methods

            private PageReportModel.ReportItem GetSelectedComponent()
		{
			var selSrv = _serviceProvider.GetService(typeof (ISelectionService)) as ISelectionService;
			if(selSrv == null)
				return null;
			// A selected child item stands for its parent report item, so edits are tracked on the
			// owning item.
			var component = selSrv.PrimarySelection as PageReportModel.ReportItem;
			if(component == null)
			{
			    var child = selSrv.PrimarySelection as IReportItemChild;
			    if (child != null)
			    {
			        component = child.Parent;
			    }
			}
			return component;
		}

		private ComponentUpdate GetComponentUpdate()
		{
			var  selectedComponent = GetSelectedComponent();
		    return selectedComponent == null ? null : new  ComponentUpdate(selectedComponent);
        }

		private void EnsureTransaction()
		{
            // Returns early once either mechanism exists, so at most one of the two is ever
            // created.
            if(_componentUpdate != null || _designerTransaction != null)
            {
                return;
            }
			_componentUpdate = GetComponentUpdate();
			if (_componentUpdate == null)
			{
				var serviceContainer =
					_serviceProvider.GetService(typeof(DesignerTransactionService)) as DesignerTransactionService;
				if (serviceContainer == null)
				{
					var host =
						_serviceProvider.GetService(typeof(IDesignerHost)) as IDesignerHost;
					if (host != null)
					{
						_designerTransaction = host.CreateTransaction();
					}
					return;
				}
				// The transaction service is given a fresh GUID string as the transaction name;
				// the host's own transaction is used only when that service is missing.
				_designerTransaction = serviceContainer.CreateTransaction(Guid.NewGuid().ToString());
			}
		}

		private  void EnsureTransactionEnded()
		{
            if (_designerTransaction == null)
                return;
			// A transaction already finished is left alone; only one still open at disposal is
			// cancelled.
			if(_designerTransaction.Canceled || _designerTransaction.Committed )
				return;
			_designerTransaction.Cancel();
		}
        #endregion Private methods

        #region Public Methods Used by Composite Smart Panels

        /// <summary>
        /// When composite smart panels are used, and the panel is accepted, we need to Commit
        /// the transaction (because the composite smart panel is closed/disposed BEFORE this occurs).
        /// </summary>
        public void CommitTransaction()
        {
            // Only one of _componentUpdate/_designerTransaction can be non-null (but we need to track
            // BOTH of them so there is now non-null check...only check componentUypdate in this case).
            if (_componentUpdate != null || _designerTransaction != null)
            {
                // The designer transaction takes precedence; the component update is committed
                // only when no designer transaction exists.
                if (_designerTransaction != null)
                {
                    _designerTransaction.Commit();
                }
                else
                {
                    _componentUpdate.Commit();
                }
            }
        }

        public void CancelTransaction()
        {
            if (_componentUpdate != null || _designerTransaction != null)
            {
                if (_designerTransaction != null)
                {
                    _designerTransaction.Cancel();
                }
                else
                {
                    // Changes recorded in the component update are rolled back instead of being
                    // cancelled through a designer transaction.
                    _componentUpdate.Rollback();
                }
            }
        }
        #endregion Public Methods Used by Composite Smart Panels
        
        private void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Any transaction left open at disposal is cancelled rather than committed, unlike
                // SimpleTransactionManager.
                EnsureTransactionEnded();
                _designerTransaction = null;
                if (_componentUpdate != null)
                {
                    // The component update is disposed whether it was committed, rolled back or
                    // left untouched.
                    _componentUpdate.Dispose();
                }
            }
        }
	    }
        #endregion TransactionManager
    }
    
}
