/*
 * Hosts a wizard-style smart panel in a modal dialog form and wraps the wizard's changes in an
 * undo transaction. When the designer action UI raises a Show change for a component,
 * OnDesignerActionUiStateChange chooses a transaction manager and asks the designer or component
 * for a wizard. It installs that wizard as the panel's WizardGroup, places the form beside the
 * component on screen and shows it through the UI service. OK, Cancel, Escape, closing the form
 * and the panel's Completed event all lead to Dismiss, which records the dialog result, accepts
 * the wizard on OK and disposes it. The returned result then decides between commit and cancel.
 * While the form is alive, its panel is registered as IUserMessageProvider and the form as
 * IDesignerActionStateControl in the service container, and both are removed again on dispose.
 */
using System;
using System.Linq;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using System.Drawing;
using GrapeCity.ActiveReports.Design.DdrDesigner.Behavior;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools.ComponentUpdate;
using GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI;
using GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI.Controls;
using GrapeCity.ActiveReports.Design.ArDesigner;
using GrapeCity.ActiveReports.Design.ArDesigner.Designers;
using GrapeCity.ActiveReports.Design.ArDesigner.ReportDesigner;
using GrapeCity.ActiveReports.Design.ArDesigner.SurfaceItems;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Viewer.Win;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI
{
    /// <summary>
    /// One instance is reused for successive wizards. Implementing IDesignerActionStateControl lets
    /// panel pages enable or disable the OK button through the service container.
    /// </summary>
    internal class DesignerActionPanelHost : Form, IDesignerActionStateControl
    {
        /// <summary>
        /// Guards Dispose so that event detaching, service removal and child disposal run only
        /// once, even if Dispose(true) is called repeatedly.
        /// </summary>
        private bool _disposed;
        private readonly System.ComponentModel.Container _components;
        private readonly IServiceProvider _serviceProvider;
        private ButtonEx _acceptButton;
        private ButtonEx _cancelButton;
        private FlowLayoutPanel _buttonsPanel;
        private SmartPanelControl _smartPanelControl;
        /// <summary>
        /// Created lazily by the ControlRendering property and used for DPI scaling, fonts and
        /// border painting.
        /// </summary>
        private ControlRendering _controlRendering;

        public DesignerActionPanelHost(IServiceProvider serviceProvider)
        {
            KeyPreview = true;
            if (serviceProvider == null)
            {
                throw new ArgumentNullException(nameof(serviceProvider));
            }

            _serviceProvider = serviceProvider;

            // Must run before the service registration below, because _smartPanelControl is only
            // created here and is registered as the message provider. AttachEvents also needs the
            // buttons created here.
            InitializeComponent();

            // Without an IServiceContainer neither service is registered, but the form still
            // builds and attaches its events.
            var container = serviceProvider.GetService(typeof(IServiceContainer)) as IServiceContainer;
            if (container != null)
            {
                container.AddService(typeof(IUserMessageProvider), _smartPanelControl);
            }

            if (container != null)
            {
                container.AddService(typeof(IDesignerActionStateControl), this);
            }

            AttachEvents();
        }

        /// <summary>
        /// Teardown order mirrors construction: events are detached first, then the services are
        /// unregistered, then the child controls are disposed. Base disposal always runs last.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (!_disposed)
                {
                    DetachEvents();
                    if (_serviceProvider.GetService(typeof(IServiceContainer)) is IServiceContainer container)
                    {
                        container.RemoveService(typeof(IUserMessageProvider));
                        container.RemoveService(typeof(IDesignerActionStateControl));
                    }

                    _smartPanelControl?.Dispose();
                    _smartPanelControl = null;
                    _acceptButton?.Dispose();
                    _acceptButton = null;
                    _cancelButton?.Dispose();
                    _cancelButton = null;
                    _buttonsPanel?.Dispose();
                    _buttonsPanel = null;
                    _components?.Dispose();

                    _disposed = true;
                }
            }

            base.Dispose(disposing);
        }

        /// <summary>
        /// The panel fills the form, and a right-to-left flow panel docked at the bottom holds
        /// Cancel and then OK, so OK appears to the left of Cancel. Buttons are 80x24 scaled to
        /// DPI, and the form starts at 5x5 inches and can grow to at most 7x7. Only Cancel carries
        /// a DialogResult, so OK never closes the form on its own and has to pass through
        /// AcceptButtonClick.
        /// </summary>
        private void InitializeComponent()
        {
            _smartPanelControl = new SmartPanelControl(_serviceProvider) { Parent = this };
            this.SuspendLayout();
            _smartPanelControl.Dock = DockStyle.Fill;
            Controls.Add(_smartPanelControl);
            Size buttonsize = new(ControlRendering.ScaleToCurrentDpiX(80), ControlRendering.ScaleToCurrentDpiY(24));
            _buttonsPanel = new FlowLayoutPanel
            {
                AutoSize = true,
                Dock = DockStyle.Bottom,
                FlowDirection = FlowDirection.RightToLeft,
                Padding = new Padding(8),
                AccessibleName = "buttonsPanel"
            };

            _cancelButton = new ButtonEx(ServiceProvider)
            {
                Text = Resources.SmartPanels.Common.CancelButtonCaption,
                Width = buttonsize.Width,
                Height = buttonsize.Height,
                Location = new Point(ClientSize.Width - buttonsize.Width - 8, 8),
                DialogResult = DialogResult.Cancel,
                TabIndex = 1,
                Font = DefaultFontFactory.ApplicationDefaultFont
            };

            _acceptButton = new ButtonEx(ServiceProvider)
            {
                Text = Resources.SmartPanels.Common.OKButtonCaption,
                Width = buttonsize.Width,
                Height = buttonsize.Height,
                Location = new Point(_cancelButton.Left - 8 - buttonsize.Width, 8),
                TabIndex = 0,
                Font = DefaultFontFactory.ApplicationDefaultFont
            };

            _buttonsPanel.Controls.Add(_cancelButton);
            _buttonsPanel.Controls.Add(_acceptButton);
            Controls.Add(_buttonsPanel);

            ClientSize = InchesToPixels(5, 5);
            DockPadding.All = 1;
            MinimizeBox = false;
            MinimumSize = InchesToPixels(5, 5);
            MaximizeBox = false;
            MaximumSize = InchesToPixels(7, 7);

            Font = ControlRendering.Fonts.Dialog;
            StartPosition = FormStartPosition.Manual;

            ShowInTaskbar = false;
            this.ResumeLayout(false);
        }

        /// <summary>
        /// Each subscription here has a matching removal in DetachEvents, which runs once from
        /// Dispose.
        /// </summary>
        private void AttachEvents()
        {
            _smartPanelControl.Completed += OnSmartPanelCompleted;
            _smartPanelControl.ErrorStateChanged += SmartPanelControlErrorStateChanged;

            _acceptButton.Click += AcceptButtonClick;
            _cancelButton.Click += CancelButtonClick;
        }

        private void AcceptButtonClick(object sender, EventArgs e)
        {
            // First perform any outstanding validation
            var cea = new CancelEventArgs();
            // Any validating handler that sets Cancel keeps the panel open and skips completion,
            // so invalid input never reaches Accepted.
            _smartPanelControl.Validate(cea);
            if (!cea.Cancel)
            {
                _smartPanelControl.OnCompleted(SmartPanelResult.Accepted);
            }
        }

        private void CancelButtonClick(object sender, EventArgs e)
        {
            // Note: the outer caller into the panel host is responsible for setting the dialog result
            _smartPanelControl.OnCompleted(SmartPanelResult.Canceled);
        }

        private void DetachEvents()
        {
            _smartPanelControl.Completed -= OnSmartPanelCompleted;
            _smartPanelControl.ErrorStateChanged -= SmartPanelControlErrorStateChanged;

            _acceptButton.Click -= AcceptButtonClick;
            _cancelButton.Click -= AcceptButtonClick;
        }

        /// <summary>
        /// Reached through the registered IDesignerActionStateControl service. It writes the same
        /// Enabled flag as SmartPanelControlErrorStateChanged, so whichever of the two runs last
        /// decides the button state.
        /// </summary>
        void IDesignerActionStateControl.SetAcceptButtonState(bool enabled)
        {
            _acceptButton.Enabled = enabled;
        }

        /// <summary>
        /// Close() and the title-bar close both produce UserClosing, so Escape and the close box
        /// report Canceled to the panel. Other close reasons report nothing here.
        /// </summary>
        protected override void OnFormClosed(FormClosedEventArgs e)
        {
            base.OnFormClosed(e);
            if (e.CloseReason == CloseReason.UserClosing)
            {
                _smartPanelControl.OnCompleted(SmartPanelResult.Canceled);
            }
        }

        /// <summary>
        /// Escape is handled here before any child control sees it. Returning true marks the key as
        /// consumed.
        /// </summary>
        protected override bool ProcessDialogKey(Keys keyData)
        {
            if (keyData == Keys.Escape)
            {
                Close();
                return true;
            }

            return base.ProcessDialogKey(keyData);
        }

        private void SmartPanelControlErrorStateChanged(object sender, SmartPanelControl.ErrorStateEventArgs args)
        {
            // The OK button stays disabled for as long as the panel reports an error state.
            _acceptButton.Enabled = !args.ErrorState;
        }

        private void OnSmartPanelCompleted(object sender, SmartPanelCompletedEventArgs e)
        {
            // Only Accepted maps to OK. Every other result, including Canceled, maps to Cancel.
            Dismiss(e.Result == SmartPanelResult.Accepted ? DialogResult.OK : DialogResult.Cancel);
        }

        /// <summary>
        /// The base method is not called, so HelpRequested subscribers on this form are not raised
        /// for F1.
        /// </summary>
        protected override void OnHelpRequested(HelpEventArgs hevent)
        {
            ShowF1Help();
        }

        /// <summary>
        /// Hide dismisses the current wizard as canceled. Show runs a whole wizard session
        /// synchronously inside the transaction. Refresh and any other change type are ignored.
        /// </summary>
        internal void OnDesignerActionUiStateChange(object sender, DesignerActionUIStateChangeEventArgs e)
        {
            DesignerActionUIStateChangeType action = e.ChangeType;
            object relatedObject = e.RelatedObject;
            switch (action)
            {
                case DesignerActionUIStateChangeType.Hide:
                    Dismiss(DialogResult.Cancel);
                    return;
                case DesignerActionUIStateChangeType.Show:
                    // Show only applies to components. Any other related object, or a null one,
                    // does nothing.
                    if (!(relatedObject is IComponent theObjectThatNeedsToBeChanged))
                    {
                        return;
                    }

                    var target = DesignHost.GetDesigner(theObjectThatNeedsToBeChanged);
                    var componentDesigner = target as ReportComponentDesigner;
                    var autoRow = componentDesigner as IComponentUpdateProvider;
                    var designerSupport = (autoRow? .ComponentUpdate) != null;
                    // IComponentInternal objects get a plain designer-host transaction. Designers
                    // that expose a ComponentUpdate get a manager wrapping that update. Everything
                    // else gets a manager that builds its own update from the current selection,
                    // or falls back to a designer transaction.
                    ITransactionManager transactionManager = theObjectThatNeedsToBeChanged is IComponentInternal ? new SimpleTransactionManager(ServiceProvider) : designerSupport
                        ? new TransactionManager(autoRow.ComponentUpdate)
                        : new TransactionManager(ServiceProvider);
                    // If neither commit nor cancel was called, disposal decides the outcome.
                    // SimpleTransactionManager commits an open transaction, while
                    // TransactionManager cancels an open designer transaction and disposes its
                    // update.
                    using (transactionManager)
                    {
                        var wizard = CreateWizardNavigator(theObjectThatNeedsToBeChanged, target, e.Parameters);
                        if (wizard == null)
                        {
                            // With no wizard there is nothing to show, so the transaction is
                            // closed as committed straight away.
                            transactionManager.CommitTransaction();
                        }
                        else
                        {
                            // The previous wizard group is detached from the panel before it is
                            // disposed.
                            var panel = _smartPanelControl;
                            if (panel.WizardGroup != null)
                            {
                                var wizardGroup = panel.WizardGroup;
                                panel.WizardGroup = null;        // Setting property outside dispose ensures it is nulled
                                wizardGroup.Dispose();
                            }

                            // The navigator must be a WizardGroup, otherwise this cast throws
                            // before anything is shown.
                            panel.WizardGroup = (WizardGroup)wizard;
                            var behaviorService = ServiceProvider.GetService(typeof(BehaviorService)) as BehaviorService;
                            // For report component designers, the form's top-left is placed at the
                            // top-right corner of the component's glyph outline, converted to
                            // screen coordinates.
                            if (componentDesigner != null)
                            {
                                if (behaviorService != null)
                                {
                                    var allGlyphsOutline = behaviorService.GetAllGlyphsOutline(componentDesigner);
                                    var point = behaviorService.AdornerWindowPointToScreen(new Point(allGlyphsOutline.Right, allGlyphsOutline.Top));
                                    Location = point;
                                }
                            }
                            else if (DesignHost.GetDesigner(DesignHost.RootComponent) is ReportDesigner reportDesigner)
                            {
                                DesignSurfaceView designSurfaceView = reportDesigner.DesignerSurfaceView;
                                // X is the right edge of the control's bounds converted to
                                // designer coordinates, or 0 when the designer is not a
                                // ReportControlDesigner. Y is always 0, so the form aligns with
                                // the top of the designer view.
                                PointF pointF = !(target is ReportControlDesigner reportControlDesigner) ? PointF.Empty : new PointF((float)designSurfaceView.ReportToDesignerX(reportControlDesigner.Control.Bounds.Right), 0f);
                                var p = new Point((int)designSurfaceView.DesignerToScreen(pointF).X, 0);
                                Location = designSurfaceView.DesignerView.PointToScreen(p);
                            }
                            else if (behaviorService != null)
                            {
                                // Pass outside of report designing
                                Location = behaviorService.AdornerWindowPointToScreen(Point.Empty);
                            }

                            // The service registered under CoreUIService is preferred, and the
                            // plain IUIService registration is the fallback.
                            var service = ServiceProvider.GetService(typeof(CoreUIService)) as IUIService ?? ServiceProvider.GetService(typeof(IUIService)) as IUIService;
                            // Reading Handle creates this form's window if needed. The owner
                            // window's handle replaces it when the UI service supplies one, so
                            // clamping uses the monitor the owner is on.
                            nint ownerHandle = this.Handle;
                            IWin32Window hostOwner = service?.GetDialogOwnerWindow();

                            if (hostOwner != null)
                            {
                                ownerHandle = hostOwner.Handle;
                            }

                            var screen = System.Windows.Forms.Screen.FromHandle(ownerHandle);
                            // Example: working-area right edge 1920 and form Right 2100 give an
                            // overflow of 180, so Left moves 180 pixels left, but never past the
                            // working area's Left.
                            var overflow = Right - screen.WorkingArea.Right;
                            if (overflow > 0)
                            {
                                Left = Math.Max(screen.WorkingArea.Left, Left - overflow);
                            }

                            overflow = Bottom - screen.WorkingArea.Bottom;
                            if (overflow > 0)
                            {
                                Top = Math.Max(screen.WorkingArea.Top, Top - overflow);
                            }

                            // This check runs after the bottom shift, so a form taller than the
                            // working area ends up aligned to its top.
                            if (screen.WorkingArea.Top - Top > 0)
                            {        // If the smart panel's top is off of the visible area, the user can't drag it back
                                Top = screen.WorkingArea.Top;
                            }

                            // The buttons panel height is passed as the height offset when sizing
                            // against the primary screen's working area.
                            ClientSize = GetDefaultPanelSize(0, _buttonsPanel.Height);
                            if (service != null)
                            {
                                // Without a UI service the dialog is never shown, and the using
                                // block's disposal alone decides the transaction's outcome.
                                DialogResult dialogResult = service.ShowDialog(this);
                                // None means the dialog returned without any result set, so
                                // Dismiss still runs to clean up the wizard group. The transaction
                                // is then canceled by the branch below.
                                if (dialogResult == DialogResult.None)
                                {
                                    Dismiss(DialogResult.Cancel);
                                }

                                if (dialogResult == DialogResult.OK)
                                {
                                    transactionManager.CommitTransaction();
                                }
                                else
                                {
                                    transactionManager.CancelTransaction();
                                }
                            }
                        }
                    }

                    return;
                case DesignerActionUIStateChangeType.Refresh:
                default:
                    return;
            }
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            // Draws a border on all four edges after normal painting. The 1-pixel dock padding
            // keeps children from covering it.
            ControlRendering.DrawBorder(this, e, EdgeStyle.Default, Edges.All);
        }

        private IServiceProvider ServiceProvider => _serviceProvider;

        private IDesignerHost DesignHost => _serviceProvider.GetService(typeof(IDesignerHost)) as IDesignerHost;


        private ControlRendering ControlRendering
        {
            get
            {
                // Built on first access and then reused for the lifetime of the form.
                return _controlRendering ??= new ControlRendering(ServiceProvider);
            }
        }

        /// <summary>
        /// Static, so it is shared by every host. It holds the result of whichever host was
        /// dismissed most recently.
        /// </summary>
        public static DialogResult GlobalSingletonHackingDialogResult { get; set; }

        /// <summary>
        /// On a modal form, setting DialogResult ends ShowDialog. The wizard group is accepted only
        /// on OK, but it is disposed for every result, while the panel keeps its reference until
        /// the next Show replaces it.
        /// </summary>
        private void Dismiss(DialogResult dialogResult)
        {
            GlobalSingletonHackingDialogResult = DialogResult = dialogResult;

            if (_smartPanelControl.WizardGroup != null)
            {
                if (dialogResult == DialogResult.OK)
                {
                    _smartPanelControl.WizardGroup.Accept();
                }

                // Dispose of the wizard group
                _smartPanelControl.WizardGroup.Dispose();
            }
        }

        /// <summary>
        /// Both help services are required, and the method returns quietly if either is missing.
        /// The F1 keyword comes from the current step page's UserContext, looked up through the
        /// help context service.
        /// </summary>
        private void ShowF1Help()
        {
            GrapeCity.ActiveReports.Design.Win.Internal.HelpTopicService helpSvc =
                ServiceProvider.GetService(typeof(GrapeCity.ActiveReports.Design.Win.Internal.HelpTopicService)) as
                    GrapeCity.ActiveReports.Design.Win.Internal.HelpTopicService;
            if (helpSvc == null)
            {
                return;
            }

            GrapeCity.ActiveReports.Design.Win.Internal.HelpContextProvider helpCtxSvc =
                ServiceProvider.GetService(typeof(GrapeCity.ActiveReports.Design.Win.Internal.HelpContextProvider)) as
                    GrapeCity.ActiveReports.Design.Win.Internal.HelpContextProvider;
            if (helpCtxSvc == null)
            {
                return;
            }

            // This reads WizardGroup.CurrentStep, so it relies on a wizard being installed in the
            // panel.
            DesignerActionPage page = _smartPanelControl.WizardGroup.CurrentStep.Page;

            GrapeCity.ActiveReports.Design.Win.Internal.HelpContext helpCtx = helpCtxSvc.GetContext(page.UserContext);
            // A context with no attributes has no keyword to show, so no help is displayed.
            if ((helpCtx == null) || (helpCtx.Attributes.Count == 0))
            {
                return;
            }

            helpSvc.DisplayTopicFromF1Keyword(helpCtx.Attributes[helpSvc.HelpEntity].Value);
        }

        private Size InchesToPixels(float width, float height)
        {
            // Converts using the DPI known to ControlRendering. At 96 DPI, 5 inches is 480 pixels.
            return new Size(ControlRendering.InchesToPixelsX(width), ControlRendering.InchesToPixelsY(height));
        }

        private IWizardNavigator CreateWizardNavigator(IComponent component, IDesigner designer, object[] parameters)
        {
            // The extended provider wins, and the designer is checked before the component. Only
            // the extended provider receives the Show parameters.
            if ((designer as IWizardProviderEx ?? component as IWizardProviderEx) is { } advancedWizardProvider)
            {
                return CreateWizardNavigator(() => advancedWizardProvider.CreateWizard(parameters));
            }

            // With neither provider type available this returns null, and the caller commits the
            // transaction without showing anything.
            var wizardProvider = (designer as IWizardProvider) ?? (component as IWizardProvider);
            return wizardProvider == null
                ? null
                : CreateWizardNavigator(() => wizardProvider.CreateWizard());
        }

        /// <summary>
        /// The creator runs inside a system-aware DPI scope whenever a package service offers one.
        /// The IPackageService registration is tried first, then ICodeDomPackageService, and
        /// otherwise the creator runs directly. The result stays null if the scope never invokes
        /// the callback.
        /// </summary>
        private IWizardNavigator CreateWizardNavigator(Func<IWizardNavigator> creator)
        {
            IWizardNavigator wizardNavigator = null;
            var svc = _serviceProvider.GetService(typeof(IPackageService)) as ICodeDomPackageService;
            if (svc != null)
            {
                svc.RunInSystemAwareDpiScope(() => { wizardNavigator = creator(); });
            }
            else if (_serviceProvider.GetService(typeof(ICodeDomPackageService)) is ICodeDomPackageService codeDomService)
            {
                codeDomService.RunInSystemAwareDpiScope(() => { wizardNavigator = creator(); });
            }
            else
            {
                wizardNavigator = creator();
            }

            return wizardNavigator;
        }

        /// <summary>
        /// Example: a primary working area of 1920x1040, a heightOffset of 40, and minimum and
        /// maximum sizes of 480 and 672 pixels give a width of min(1920, 672) = 672 and a height of
        /// min(1000, 672) = 672. If the available space is at or below the minimum, the minimum is
        /// kept.
        /// </summary>
        private Size GetDefaultPanelSize(int widthOffset, int heightOffset)
        {
            Rectangle workingArea = Screen.PrimaryScreen.WorkingArea;
            Size size = new(MinimumSize.Width, MinimumSize.Height);

            int availableWidth = workingArea.Width - widthOffset;
            if (availableWidth > size.Width)
            {
                size.Width = Math.Min(availableWidth, MaximumSize.Width);
            }

            int availableHeight = workingArea.Height - heightOffset;
            if (availableHeight > size.Height)
            {
                size.Height = Math.Min(availableHeight, MaximumSize.Height);
            }

            return size;
        }

        /// <summary>
        /// Exposes the hosted panel to other designer code in the assembly.
        /// </summary>
        internal SmartPanelControl SmartPanelControl => _smartPanelControl;

        #region TransactionManagers
        /// <summary>
        /// Implements a transactional mechanism
        /// </summary>
        private interface ITransactionManager : IDisposable
        {
            /// <summary>
            /// Finalizes the transaction
            /// </summary>
            void CommitTransaction();
            /// <summary>
            /// Rolls back the changes made during the transaction.
            /// </summary>
            void CancelTransaction();
        }

        /// <summary>
        /// Implements a basic transactional mechanism for component model operations.
        /// </summary>
        private sealed class SimpleTransactionManager : ITransactionManager
        {
            /// <summary>
            /// Null when there is no designer host. In that case every member below does nothing.
            /// </summary>
            private DesignerTransaction _transaction;
            public SimpleTransactionManager(IServiceProvider serviceProvider)
            {
                _transaction = (serviceProvider.GetService(typeof(IDesignerHost)) is IDesignerHost iterator)
                    ? iterator.CreateTransaction()
                    : null;
            }

            /// <summary>
            /// Leaving the using block without an explicit cancel keeps the changes, because an
            /// open transaction is committed here.
            /// </summary>
            public void Dispose()
            {
                if (_transaction != null)
                {
                    CommitTransaction();
                    _transaction = null;
                }
            }

            public void CommitTransaction()
            {
                // Skipping already finished transactions makes repeated commit or cancel calls,
                // and the commit in Dispose, harmless.
                if ((_transaction != null) && !_transaction.Committed && !_transaction.Canceled)
                {
                    _transaction.Commit();
                }
            }

            public void CancelTransaction()
            {
                if ((_transaction != null) && !_transaction.Committed && !_transaction.Canceled)
                {
                    _transaction.Cancel();
                }
            }
        }

        /// <summary>
        /// Implements a smart object's ability to manage the transacted mechanism for undo/redo
        /// </summary>
        private sealed class TransactionManager : ITransactionManager
        {
            private readonly IServiceProvider _serviceProvider;
            private ComponentUpdate _componentUpdate;
            private DesignerTransaction _designerTransaction;

            /// <summary>
            /// Constructs with a service provider
            /// </summary>
            /// <param name="serviceProvider">The provider used to create the transaction</param>
            public TransactionManager(IServiceProvider serviceProvider)
            {
                // The transaction or update is created eagerly here, so it exists before the
                // wizard makes any changes.
                _serviceProvider = serviceProvider;
                EnsureTransaction();
            }

            /// <summary>
            /// Constructs with a component update
            /// </summary>
            /// <param name="componentUpdate">The component update affording the transaction</param>
            public TransactionManager(ComponentUpdate componentUpdate)
            {
                // This path never sets _serviceProvider, so EnsureTransaction and the selection
                // lookup never run. Commit and cancel go straight to the supplied update.
                _componentUpdate = componentUpdate;
            }

            public void Dispose()
            {
                Dispose(true);
            }

            /// <summary>
            /// Returns the primary selection if it is a ReportItem, or the parent of an
            /// IReportItemChild selection. Otherwise, or without a selection service, it returns
            /// null.
            /// </summary>
            private ReportItem GetSelectedComponent()
            {
                if (!(_serviceProvider.GetService(typeof(ISelectionService)) is ISelectionService selectionService))
                {
                    return null;
                }

                var reportItem = selectionService.PrimarySelection as ReportItem;
                if (reportItem == null)
                {
                    reportItem = (selectionService.PrimarySelection as IReportItemChild)?.Parent;
                }

                return reportItem;
            }

            private ComponentUpdate GetComponentUpdate()
            {
                ReportItem selectedComponent = GetSelectedComponent();
                return selectedComponent == null ? null : new ComponentUpdate(selectedComponent);
            }

            /// <summary>
            /// Priority order: an existing update or transaction is kept as is; a selected report
            /// item gets a ComponentUpdate; otherwise a DesignerTransactionService transaction with
            /// a fresh GUID name is used; and failing that, a designer host transaction. If all of
            /// these are missing, commit and cancel do nothing.
            /// </summary>
            private void EnsureTransaction()
            {
                if (_componentUpdate != null)
                {
                    return;
                }

                if (_designerTransaction != null)
                {
                    return;
                }

                _componentUpdate = GetComponentUpdate();
                if (_componentUpdate == null)
                {
                    if (!(_serviceProvider.GetService(typeof(GrapeCity.ActiveReports.Design.Win.Internal.DesignerTransactionService)) is GrapeCity.ActiveReports.Design.Win.Internal.DesignerTransactionService transactionService))
                    {
                        if (_serviceProvider.GetService(typeof(IDesignerHost)) is IDesignerHost designerHost)
                        {
                            _designerTransaction = designerHost.CreateTransaction();
                        }

                        return;
                    }

                    _designerTransaction = transactionService.CreateTransaction(Guid.NewGuid().ToString());
                }
            }

            /// <summary>
            /// Only an open transaction is canceled, so disposing after a commit does not undo the
            /// changes.
            /// </summary>
            private void EnsureTransactionEnded()
            {
                if ((_designerTransaction != null) && (!_designerTransaction.Canceled) && (!_designerTransaction.Committed))
                {
                    _designerTransaction.Cancel();
                }
            }

            /// <summary>
            /// A designer transaction takes precedence over the update. When neither exists there
            /// is nothing to finish.
            /// </summary>
            public void CommitTransaction()
            {
                if ((_componentUpdate == null) && (_designerTransaction == null))
                {
                    return;
                }

                if (_designerTransaction != null)
                {
                    _designerTransaction.Commit();
                    return;
                }

                _componentUpdate.Commit();
            }

            public void CancelTransaction()
            {
                if ((_componentUpdate == null) && (_designerTransaction == null))
                {
                    return;
                }

                if (_designerTransaction != null)
                {
                    _designerTransaction.Cancel();
                    return;
                }

                _componentUpdate.Rollback();
            }

            /// <summary>
            /// An open designer transaction is canceled and dropped, and the ComponentUpdate, if
            /// any, is disposed whether or not it was committed.
            /// </summary>
            private void Dispose(bool disposing)
            {
                if (disposing)
                {
                    EnsureTransactionEnded();
                    _designerTransaction = null;
                    _componentUpdate?.Dispose();
                }
            }
        }
        #endregion
    }
}
